// Example host: does Enterprise Architect's part for the add-in and no more. It opens the model
// file named on the command line (with none, no model is open), connects the add-in, shows its
// menu and calls it when an item is clicked.
using System;
using System.Windows.Forms;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        EA.Repository repository = new EA.Repository();
        if (args.Length > 0)
            repository.OpenFile(args[0]);
        yasmine_ea_addin.yasmine_ea_addin_class addin = new yasmine_ea_addin.yasmine_ea_addin_class();
        addin.EA_Connect(repository);

        Form window = new Form { Text = "Example host: " + (args.Length > 0 ? args[0] : "no model open"), Width = 600, Height = 400 };
        MenuStrip menu = new MenuStrip();
        string header = (string)addin.EA_GetMenuItems(repository, "MainMenu", "");
        ToolStripMenuItem addins = new ToolStripMenuItem(header.TrimStart('-'));
        foreach (string item in (string[])addin.EA_GetMenuItems(repository, "MainMenu", header))
        {
            bool enabled = false, isChecked = false;
            addin.EA_GetMenuState(repository, "MainMenu", header, item, ref enabled, ref isChecked);
            string name = item;
            // As EA does, an exception from the add-in is reported and the host goes on.
            EventHandler click = (sender, e) =>
            {
                try { addin.EA_MenuClick(repository, "MainMenu", header, name); }
                catch (Exception x) { MessageBox.Show(x.Message, name); }
            };
            addins.DropDownItems.Add(new ToolStripMenuItem(item, null, click) { Enabled = enabled });
        }
        menu.Items.Add(addins);
        window.Controls.Add(menu);
        window.MainMenuStrip = menu;
        window.FormClosed += (sender, e) => addin.EA_Disconnect();
        Application.Run(window);
    }
}
