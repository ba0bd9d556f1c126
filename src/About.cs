/*
 * Builds a small window that shows the name and version read from the assembly holding About,
 * centred, with an OK button that closes it.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Shows the add-in's assembly name and version.
    /// </summary>
    class About : Form
    {
        public About()
        {
            AssemblyName assembly = typeof(About).Assembly.GetName();
            this.Text = "About";
            Label label = new Label { Text = assembly.Name + " " + assembly.Version, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) => this.Close();
            // The label goes in before the button so the bottom-docked button takes its strip
            // first and the filling label gets the rest.
            this.Controls.Add(label);
            this.Controls.Add(ok);
        }
    }
}
