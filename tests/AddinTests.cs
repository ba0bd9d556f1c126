/*
 * Drives the add-in through the entry points EA calls (connect, menu building, menu state and menu
 * clicks) against the sample model from Host.Open, then checks the windows it shows and the files
 * it writes. AnswerSaveDialogs is called before the click that raises the save dialogs, so an
 * export runs without a person answering them. CloseAll is called before a test reads the written
 * files.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using yasmine_ea_addin;

/// <summary>
/// The add-in as EA calls it.
/// </summary>
public class AddinTests
{
    /// <summary>
    /// The leading "-" marks the header as a submenu in EA's menu convention, and the same text
    /// comes back as the parent name for the sub-items.
    /// </summary>
    const string header = "-&yasmine";
    static readonly string[] items = { "&Export...", "&Export As...", "&Help", "&About..." };

    [Fact]
    public void Connect_answers_and_disconnect_returns()
    {
        yasmine_ea_addin_class addin = new yasmine_ea_addin_class();
        Assert.NotEmpty(addin.EA_Connect(Host.Open()));
        addin.EA_Disconnect();
    }

    [Fact]
    public void Menu_has_the_header_then_the_four_items()
    {
        yasmine_ea_addin_class addin = new yasmine_ea_addin_class();
        EA.Repository repository = Host.Open();
        Assert.Equal(header, addin.EA_GetMenuItems(repository, "MainMenu", ""));
        Assert.Equal(items, addin.EA_GetMenuItems(repository, "MainMenu", header));
        // A leaf item given as the parent yields an empty string, meaning no further submenu.
        Assert.Equal("", addin.EA_GetMenuItems(repository, "MainMenu", "&Export..."));
    }

    [Fact]
    public void Menu_items_are_enabled_only_while_a_model_is_open()
    {
        yasmine_ea_addin_class addin = new yasmine_ea_addin_class();
        foreach (bool open in new[] { true, false })
        {
            // A Repository that was never opened stands for EA with no model loaded.
            EA.Repository repository = open ? Host.Open() : new EA.Repository();
            foreach (string item in items)
            {
                // enabled starts at the opposite of the expected value, so the assertion passes
                // only if EA_GetMenuState writes it.
                bool enabled = !open, isChecked = false;
                addin.EA_GetMenuState(repository, "MainMenu", header, item, ref enabled, ref isChecked);
                Assert.Equal(open, enabled);
            }
        }
    }

    [Fact]
    public void Export_writes_each_checked_diagram_to_the_folder_asked_for()
    {
        EA.Repository repository = Host.Open();
        string folder = Host.NewFolder();
        new yasmine_ea_addin_class().EA_MenuClick(repository, "MainMenu", header, "&Export...");
        CheckedListBox list = Host.Controls(Host.Shown<chooseDiagram>()).OfType<CheckedListBox>().Single();
        // Only statechart diagrams are listed, each followed by its owner's name in parentheses.
        Assert.Equal(new[] { "Traffic light (Lights)", "Device behavior (DeviceSM)" }, list.Items.Cast<string>());
        list.SetItemChecked(1, true);
        // Plain Export asks once for a folder: only the directory of the answered path is used, so
        // the file lands as folder/<diagram name>.ym and "any" is ignored.
        Host.AnswerSaveDialogs("Save in this directory", Path.Combine(folder, "any"));
        Host.Controls(Host.Shown<chooseDiagram>()).OfType<Button>().Single(b => b.Text == "Export").PerformClick();

        // Clicking Export has closed the chooser.
        Assert.Empty(Application.OpenForms.OfType<chooseDiagram>());
        FeedbackBox box = Host.Shown<FeedbackBox>();
        Assert.Equal("Device behavior was exported." + System.Environment.NewLine, Host.Messages(box));
        Assert.EndsWith("finished", box.Text);
        Host.CloseAll();
        Assert.Equal(new[] { "Device behavior.ym" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        string written = File.ReadAllText(Path.Combine(folder, "Device behavior.ym"));
        // Transition ends are written as slash-separated paths from root down through regions and
        // states.
        Assert.Contains("\"source\": \"root/main_region/DeviceSM/region_DeviceSM/Off\"", written);
    }

    [Fact]
    public void Export_as_asks_for_each_file_and_stops_when_cancelled()
    {
        EA.Repository repository = Host.Open();
        string folder = Host.NewFolder();
        new yasmine_ea_addin_class().EA_MenuClick(repository, "MainMenu", header, "&Export As...");
        chooseDiagram chooser = Host.Shown<chooseDiagram>();
        CheckedListBox list = Host.Controls(chooser).OfType<CheckedListBox>().Single();
        list.SetItemChecked(0, true);
        list.SetItemChecked(1, true);
        // Export As asks once per diagram: Traffic light is saved under the new name lights.ym,
        // and the null answer cancels Device behavior, which is reported as "Generation canceled."
        Host.AnswerSaveDialogs("Traffic light.ym", Path.Combine(folder, "lights.ym"), "Device behavior.ym", null);
        Host.Controls(chooser).OfType<Button>().Single(b => b.Text == "Export").PerformClick();

        FeedbackBox box = Host.Shown<FeedbackBox>();
        // Splitting on the newline leaves a trailing empty entry because every message ends with
        // one.
        Assert.Equal(new[] { "Traffic light was exported.", "Generation canceled.", "" }, Host.Messages(box).Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None));
        Assert.EndsWith("finished", box.Text);
        Host.CloseAll();
        Assert.Equal(new[] { "lights.ym" }, Directory.GetFiles(folder).Select(Path.GetFileName));
    }

    [Fact]
    public void About_shows_the_add_in_and_its_version()
    {
        new yasmine_ea_addin_class().EA_MenuClick(Host.Open(), "MainMenu", header, "&About...");
        About about = Host.Shown<About>();
        // This is the same name-and-version text that About builds from the assembly.
        Assert.Contains("yasmine_ea_addin " + typeof(About).Assembly.GetName().Version, Host.Controls(about).Select(c => c.Text));
        Host.CloseAll();
    }

    [Fact]
    public void Search_finds_a_nested_element_by_ID()
    {
        EA.Repository repository = Host.Open();
        // 43 is an element nested in the sample model; an unknown ID gives an empty string rather
        // than an error.
        Assert.Equal("Off", search_element.search(43, repository));
        Assert.Equal("", search_element.search(999, repository));
    }
}
