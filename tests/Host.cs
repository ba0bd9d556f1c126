using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using Xunit;

// The forms share one UI, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does EA's part for the tests: opens a fresh copy of the sample model and answers the dialogs.
/// </summary>
static class Host
{
    /// <summary>
    /// Builds the sample model in a new file, runs the given SQL on it and opens it.
    /// </summary>
    public static EA.Repository Open(string changes = "")
    {
        EA.Repository repository = new EA.Repository();
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".qea");
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample_model.sql")) + changes;
            command.ExecuteNonQuery();
        }
        repository.OpenFile(path);
        return repository;
    }

    public static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    }

    public static IEnumerable<Control> Controls(Control control)
    {
        foreach (Control child in control.Controls)
        {
            yield return child;
            foreach (Control grandchild in Controls(child))
                yield return grandchild;
        }
    }

    public static T Shown<T>() where T : Form
    {
        return Application.OpenForms.OfType<T>().Last();
    }

    public static void CloseAll()
    {
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            form.Close();
    }

    /// <summary>
    /// Answers the coming save dialogs in turn, given as pairs of the file name that the dialog
    /// must propose and the path to type and save, or null to cancel.
    /// </summary>
    public static void AnswerSaveDialogs(params string[] answers)
    {
        Queue<string> queue = new Queue<string>(answers);
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            ComboBox name = Application.OpenForms.Cast<Form>().ToList().Where(f => f.Text == "Save As")
                .SelectMany(Controls).OfType<ComboBox>().FirstOrDefault(c => c.Text == queue.Peek());
            if (name == null)
                return;
            queue.Dequeue();
            string path = queue.Dequeue();
            if (path != null)
                name.Text = path;
            Controls(name.FindForm()).OfType<Button>().First(b => b.Text == (path != null ? "Save" : "Cancel")).PerformClick();
            if (queue.Count == 0)
                timer.Stop();
        };
        timer.Start();
    }

    public static string Messages(yasmine_ea_addin.FeedbackBox box)
    {
        return Controls(box).OfType<TextBox>().Single().Text;
    }
}
