/*
 * Builds a checklist of every Statechart diagram in the open model and, on Export, passes the
 * checked ones to the add-in's exportPackages, then closes. The constructor queries t_diagram for
 * all IDs, loads each diagram, skips the rest and keeps diagrams_ in step with the list's items,
 * so a checked index picks its diagram directly. The save-as flag only changes the title here and
 * is passed through to exportPackages unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Lists the open model's statechart diagrams, each with the package or element that owns it;
    /// Export hands the checked ones to exportPackages as diagram name to diagram ID.
    /// </summary>
    class chooseDiagram : Form
    {
        private EA.Repository Repository_;
        private yasmine_ea_addin_class addin_;
        private bool save_as_;
        /// <summary>
        /// Entry i is the diagram shown as item i of list_; only diagrams that reach the list are
        /// added, which keeps the two aligned.
        /// </summary>
        private List<EA.Diagram> diagrams_;
        private CheckedListBox list_;

        public chooseDiagram(EA.Repository Repository, yasmine_ea_addin_class _addin, bool _save_as)
        {
            this.Repository_ = Repository;
            this.addin_ = _addin;
            this.save_as_ = _save_as;
            this.diagrams_ = new List<EA.Diagram> { };
            this.list_ = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            // The query result is parsed as XML, and each Diagram_ID element holds one ID that is
            // cast to int below.
            string ids = Repository.SQLQuery("select Diagram_ID from t_diagram");
            foreach (XElement id in XDocument.Parse(ids).Descendants("Diagram_ID"))
            {
                EA.Diagram diagram = Repository.GetDiagramByID((int)id);
                if (diagram.Type != "Statechart")
                {
                    continue;
                }
                // A diagram that an element owns is shown with that element's name.
                string owner = diagram.ParentID != 0 ? search_element.search(diagram.ParentID, Repository) : Repository.GetPackageByID(diagram.PackageID).Name;
                this.diagrams_.Add(diagram);
                this.list_.Items.Add(diagram.Name + " (" + owner + ")");
            }

            this.Text = _save_as ? "Export As..." : "Export...";
            Button export = new Button { Text = "Export" };
            Button cancel = new Button { Text = "Cancel" };
            export.Click += export_Click;
            cancel.Click += (sender, e) => this.Close();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, export });
            this.Controls.Add(this.list_);
            this.Controls.Add(buttons);
        }

        private void export_Click(object sender, EventArgs e)
        {
            Dictionary<string, int> selection = new Dictionary<string, int>();
            foreach (int i in this.list_.CheckedIndices)
            {
                // Keyed by name, so when two checked diagrams share a name only the later one's ID
                // is passed on.
                selection[this.diagrams_[i].Name] = this.diagrams_[i].DiagramID;
            }
            // The chooser closes itself only after the export call returns.
            this.addin_.exportPackages(this.Repository_, selection, this.save_as_);
            this.Close();
        }
    }
}
