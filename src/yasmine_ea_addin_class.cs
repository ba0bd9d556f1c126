/*
 * Exports state-machine diagrams from an Enterprise Architect model to indented JSON files with
 * the .ym extension, working as an add-in that EA drives through the EA_ methods. Export and
 * Export As open a chooseDiagram form, which receives this instance. exportPackages builds a fresh
 * state_machine tree for each selected diagram. readElementsFromPackage, readElementsFromElement
 * and add_vertex_to_region walk the model's elements into regions. Forks and joins are then placed
 * in the lowest common region of their neighbours, and transitions are read last, because both
 * look vertices up by element ID in that tree. Nearly all model data comes from
 * Repository.SQLQuery, whose XML result text is cut apart with IndexOf and Substring; Repository_,
 * sms_, location_, feedback and the ever-growing log are shared across these calls.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace yasmine_ea_addin
{
    public class yasmine_ea_addin_class
    { 
        /// <summary>
        /// Set by exportPackages before any reading starts; every SQL helper below queries through
        /// it, so none of them can run before an export has begun.
        /// </summary>
        private EA.Repository Repository_;
        /// <summary>
        /// The machine being built for the current diagram. readPackages replaces it for each
        /// diagram, so vertex lookups during fork/join placement and transition reading only see
        /// that diagram's vertices.
        /// </summary>
        private state_machine sms_;
        /// <summary>
        /// Gathers one "was exported" line per written file. exportPackages calls feedback.finished
        /// only when this is non-empty, then clears it for the next export.
        /// </summary>
        private string processMessage_ = "";
        /// <summary>
        /// Chooses between a save dialog for every diagram (true) and a single folder for all files
        /// (false).
        /// </summary>
        private bool save_as_;
        /// <summary>
        /// Folder the files go to. exportPackages resets it to "" so a plain export asks for a
        /// folder once; in save-as mode it is set to the folder of the last chosen file.
        /// </summary>
        private string location_ = "";
        /// <summary>
        /// Never cleared in this class, so it grows across every export made with the same
        /// instance, and the whole text is written out each time.
        /// </summary>
        private string log = "";
        /// <summary>
        /// A new box is created for each export; the reading methods post warnings to it while they
        /// run.
        /// </summary>
        private FeedbackBox feedback;
    /// Defines the Menu Header string that appears as "yasmine" on the MDG Add-Ins sub menu in the context explorer.
        private const string menuHeader = "-&yasmine";

        // define menu options
        const string menuExport = "&Export...";
        /// <summary>
        /// These menu texts also serve as the keys matched against ItemName in EA_GetMenuState and
        /// EA_MenuClick, so changing a label changes both the menu and the matching.
        /// </summary>
        const string menuExportAs = "&Export As...";
        const string menuHelp = "&Help";
        const string menuAbout = "&About...";
    
        // Called when an Add-In is first created
        // Returns a string - any non-empty return signifies to EA that the Add-In is initialised
        // and its interface is accessible. Otherwise it will treat the Add-In as invalid.
        public String EA_Connect(EA.Repository Repository)
        {
            return "a string";
        }
        
        // Called by Enterprise Architect when the user selects an Add-In menu option
        // The main menu should always be present; submenus and menu options vary depending
        // on whether an add-in model is open and/or specific items in the browser are selected
        // Returns configuration illustrating the menu structure for the Add-In
        public object EA_GetMenuItems(EA.Repository Repository, string Location, string MenuName)
        {
            // EA first asks with an empty MenuName and gets the header string. It asks again with
            // the header's name and gets the submenu array. Any other menu name gets an empty
            // string.
            switch (MenuName)
            {
                case ("")  : return menuHeader;
                // The order of this array is the order in which the submenu items appear.
                case (menuHeader) : string[] saSubMenus = { menuExport, menuExportAs, menuHelp, menuAbout };
                return saSubMenus;
                default   : return "";
            }
        }

        /// Checks if this is a project opened (XMI text file or EAP/EAPX binary file)
        /// property "Project Type".
        private bool IsProjectOpen(EA.Repository Repository)
        {
            // Only whether reading Repository.Models throws is tested. Any exception, whatever its
            // cause, is taken to mean that no project is open.
            try
            {
                EA.Collection c = Repository.Models;
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Called by Enterprise Architect to determine whether an Add-In menu option is enabled.
        public void EA_GetMenuState(EA.Repository Repository, string Location, string MenuName, string ItemName, ref bool IsEnabled, ref bool IsChecked)
        {
            // Every case, including default, sets IsEnabled to true. So with a project open all
            // items are enabled, and without one all are disabled. IsChecked is never touched.
            if (IsProjectOpen(Repository))
            {
                switch (ItemName)
                {
                    case menuExport       : IsEnabled = true; break;
                    case menuExportAs       : IsEnabled = true; break;
                    case menuHelp     : IsEnabled = true; break;
                    case menuAbout    : IsEnabled = true; break;
                    default           : IsEnabled = true; break;
                }
            }
            else
            {
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Dispatches on ItemName alone; MenuName and Location are not consulted. The third
        /// chooseDiagram argument is true only for Export As. Unknown item names do nothing.
        /// </summary>
        public void EA_MenuClick(EA.Repository Repository, string Location, string MenuName, string ItemName)
        {
            switch (ItemName)
            {
                case menuExport    :  new chooseDiagram(Repository, this, false).Show(); break;
                case menuExportAs  :  new chooseDiagram(Repository, this, true).Show(); break;
                // Opens the help page through the shell's default handler for the address,
                // normally the web browser.
                case menuHelp      :  System.Diagnostics.Process.Start("http://yasmine.obrefen.de/EA_plugin_help.html");break;
                case menuAbout     :  new About().Show(); break;
            }
        }

/// Generates the output (YAML) files.
        public void exportPackages(EA.Repository Repository, System.Collections.Generic.Dictionary<string, int> _packages, bool _save_as)
        { 
            // _packages maps a name, which becomes the default file name, to an ID that
            // readPackages passes to GetDiagramByID. The mode flag and the folder are reset on
            // every export.
            save_as_ = _save_as;
            location_ = "";
            log += "Selected packages: \n";
            foreach(var c in _packages)
            {
                log += "Package '" + c.Key + "' with id=" + c.Value + ".\n";
            }

            // The box is shown before reading starts, so messages posted during reading appear
            // while the export runs.
            this.feedback = new FeedbackBox();
            this.feedback.Show();
            this.Repository_ = Repository;
            // An exception anywhere in readPackages stops the loop there. Diagrams after the
            // failing one are not exported, and files already written stay on disk.
            try
            {
                this.readPackages( Repository_, _packages);
            }
            catch(Exception x)
            {
                MessageBox.Show("An error occurred when exporting the model! See the log for more infos.");
                log += "\n\n\nError on exporting the model:\n"+x.Message;
            }
            // The log is written even when the export threw, so the error text above reaches the
            // file.
            // A log that cannot be written (no D: drive, say) is reported, and the export still
            // finishes.
            try
            {
                // WriteAllText replaces any log file left by a previous export.
                System.IO.File.WriteAllText("D:\\EA_export_log.txt", log);
            }
            catch(Exception x)
            {
                this.feedback.add_message("The log could not be written!\n" + x.Message);
            }
            // finished is called here only when at least one file was written. The cancel paths in
            // readPackages call it themselves before returning.
            if(processMessage_!="")
            {
                processMessage_ = "";
                this.feedback.finished();
            }
        }

/// Iterates the given packages and calls the readElementsFromPackage(...) method on 
/// the ones that have a diagram and were selected. If Saved_As_ is true, a filename is 
/// proposed for each package that is chosen different from this package.
        private void readPackages(EA.Repository Repository, System.Collections.Generic.Dictionary<string, int> _packages)
        {
            // One pass turns one dictionary entry into one file. The diagram's PackageID gives the
            // package whose elements are read, and belongs_to_diagram filters out elements not
            // shown on that diagram.
            foreach(var p in _packages)
            {
                EA.Diagram diagram = Repository.GetDiagramByID(p.Value);
                int d_id = p.Value;
                EA.Package package = Repository.GetPackageByID(diagram.PackageID);
            
                // A fresh machine gets a root composite state with ID 0 and no parent, plus one
                // "main_region" that receives the top-level vertices. Every vertex constructor is
                // handed sms_.names_ by reference.
                this.sms_         = new state_machine();
                this.sms_.root = new SM_composite_state(0, "root", null, ref this.sms_.names_);
                SM_region r = new SM_region("main_region", this.sms_.root, ref this.sms_.names_);
                this.sms_.root.add_region(r, ref log);
        
                // Vertices must be read first. Fork/join placement and transition reading look
                // vertices up by element ID in sms_.
                readElementsFromPackage( package, ref r, d_id);
                try
                {  
                    // A failure here is shown in a message box, but the export goes on to read
                    // transitions without the forks and joins.
                    read_forks_and_joins_from_package(package.PackageID); //read forks and joins from package
                }
                catch(Exception x)
                {
                    MessageBox.Show( x.Message);
                }
                try
                { 
                    this.readAllTransitions(d_id);
                }
                catch(Exception x)
                {
                    MessageBox.Show( x.Message);
                }  
                // serialize's text is parsed and re-emitted with indentation. If it is not valid
                // JSON, Parse throws and the exception ends up in exportPackages' handler.
                string f_ser = Newtonsoft.Json.Linq.JToken.Parse(sms_.serialize()).ToString(Newtonsoft.Json.Formatting.Indented);
                // The key is the default file name. It is overridden below when the package holds
                // a diagram whose name is a key in _packages.
                string file_name = p.Key;
                // package_has_diagram returns -1 when nothing is found, and only a positive ID
                // counts here. Example: a package with a diagram "LampSM" and _packages {"LampSM":
                // 12} returns 12, and the file is named after the first key whose value is 12. An
                // ID of 0 falls through to the package-name test.
                if(package_has_diagram(package, _packages)>0)
                {
                    int id_ = package_has_diagram(package, _packages);
                    file_name = _packages.FirstOrDefault(x => x.Value == id_).Key;  
                }
                else if(_packages.ContainsKey(package.Name))
                    file_name = package.Name;
                // savePath stays "" when the save-as dialog is cancelled. The canceled flag, not
                // the path, decides whether the file is written.
                string savePath="";
                bool canceled = false;
                // In save-as mode a dialog opens for each diagram, pre-filled with file_name plus
                // ".ym".
                if(save_as_)
                {
                    savePath = getLocationToSaveFile(file_name, ref canceled);
                    // The folder is cut at the last backslash. For example, "C:\out\Lamp.ym"
                    // leaves location_ as "C:\out". A cancelled dialog leaves location_ unchanged.
                    int last_sep = savePath.LastIndexOf("\\");
                    if(savePath!="" && last_sep >= 0)
                        this.location_ = savePath.Substring(0, last_sep);
                  
                }
                else
                {
                    // In plain mode the folder dialog appears only for the first diagram of an
                    // export, because exportPackages reset location_ to "".
                    if(location_ == "")
                    {
                        location_ = getFolderToSaveFiles(ref canceled);
                        // A cancelled folder dialog ends the whole export at once. Remaining
                        // diagrams are skipped, and feedback is finished here.
                        if(location_ == "")
                        {
                            this.feedback.add_message("Generation canceled.");
                            this.feedback.finished();
                            return;
                        }
                        // A forward slash is joined to a Windows folder, which the file API
                        // accepts. For example, "C:\out" and "Lamp" give "C:\out/Lamp.ym".
                        savePath = location_ + "/" + file_name + ".ym"; 
                    }
                    else
                    {
                        savePath = location_ + "/" + file_name + ".ym"; 
                    }
                }
            
                // Only a cancelled save-as dialog can reach this test with canceled set, since a
                // cancelled folder dialog already returned. Cancelling one file's dialog also
                // stops all later diagrams.
                if(!canceled)
                {
                    // Overwrites an existing file of the same name. Write errors propagate to
                    // exportPackages.
                    System.IO.File.WriteAllText(savePath, f_ser);
                    string message = file_name + " was exported.\n";
                    this.processMessage_ += message;
                    this.feedback.add_message(message);
                }
                else
                {
                    this.feedback.add_message("Generation canceled.");
                    this.feedback.finished();
                    return;
                }
            }
        }
/// Reads all elements (states) from the given package and adds them to the given region.
/// Here I assume that a package has a region if it contains states.
        private void readElementsFromPackage(EA.Package _package, ref SM_region _region, int _diagram_id)
        {
            // Elements of type "Class" are treated as containers and searched for nested states.
            // Any other element is added only when it is shown on the diagram and its object type
            // passes belongs_to_uml_state_machine.
            if(_package.Elements.Count > 0)
            {
                for(short i = 0; i < _package.Elements.Count; i++)
                {
                    EA.Element element = _package.Elements.GetAt(i);
                    if(element.Type == "Class")
                    {
                        readElementsFromElement(element, ref _region, _diagram_id);
                    }
                    else
                    {
                        if(belongs_to_diagram(_diagram_id, element.ElementID) && belongs_to_uml_state_machine(element.ElementID))
                            add_vertex_to_region(element, ref _region, _diagram_id);
                    }
                }
            }
        }
/// Reads all elements contained by the iven element. The given element is assumed to be of type composite state.
/// Therefore, apartir from the elements it contains, partitions are also read. 
        private void readElementsFromElement(EA.Element _element, ref SM_region _region, int _diagram_id)
        {
            // Elements with children or partitions are containers. A Class goes on only if the
            // selected diagram lies somewhere below it, and the Class itself is never added as a
            // vertex. A StateMachine is not added here either. Any other container type is added
            // through add_vertex_to_region before its children are scanned.
            if(_element.Elements.Count > 0 || _element.Partitions.Count > 0)
            {
                if(_element.Type == "Class") // this is a special case for Enterprise Architect.        
                {                           // A class is seen as a composite state
                    if(!element_contains_selected_diagram(_element, _diagram_id))
                        return;
                }
                else if(_element.Type != "StateMachine")
                    add_vertex_to_region(_element, ref _region, _diagram_id);
                for(short i = 0; i < _element.Elements.Count; i++)
                {
                    EA.Element element = _element.Elements.GetAt(i);
                    log += "Check element " + element.Name + "(ID:" + element.ElementID + ").\n";
                    // A child must have a state-machine object type. A StateMachine child must
                    // also contain the selected diagram, and any other child must be shown on that
                    // diagram, or it is skipped.
                    if(this.belongs_to_uml_state_machine(element.ElementID))
                    {
                        if(element.Type == "StateMachine")
                        {
                            if(!element_contains_selected_diagram(element, _diagram_id))
                                continue;
                        }
                        else
                        {
                            if(!belongs_to_diagram(_diagram_id, element.ElementID))
                                continue;
                        }
                        add_vertex_to_region(element, ref _region, _diagram_id);
                    }
                }
            }
            else if(belongs_to_diagram(_diagram_id, _element.ElementID) && belongs_to_uml_state_machine(_element.ElementID))
            {
                // A leaf element is added only if it appears on the diagram and has a
                // state-machine object type.
                add_vertex_to_region(_element, ref _region, _diagram_id);
            }
        }

        /// <summary>
        /// Searches for the diagram ID among the element's own diagrams. Only when the element has
        /// no diagrams at all does it recurse, and then only into children that have children of
        /// their own. A leaf child's diagrams are never looked at.
        /// </summary>
        private bool element_contains_selected_diagram(EA.Element _element, int _diagram_id)
        {
            bool contains = false;
      
            if(_element.Diagrams.Count > 0)
            {
                for(short i = 0; i < _element.Diagrams.Count && !contains; i++)
                {   
                    if(_element.Diagrams.GetAt(i).DiagramID == _diagram_id)
                    {
                        contains = true;
                        break;
                    }
                }
            }
            else
            {
                // The search is depth-first and stops at the first child subtree that contains the
                // diagram.
                for(short i = 0; i < _element.Elements.Count && !contains; i++)
                {
                    EA.Element element = _element.Elements.GetAt(i) ;
                    if(element.Elements.Count > 0)
                    {
                        contains = element_contains_selected_diagram(element, _diagram_id);
                        if(contains)
                           break;
                    }
                }
            }
            return contains;
        }
        private void readPartitions(EA.Element _element, ref SM_composite_state _composite_state, int _diagram_id)
        {
            log += "Searching regions for state " + _composite_state.get_name()+ ". It has " + _element.Partitions.Count + "regions.\n"; 
            if(_element.Partitions.Count > 0)
            {
                log += "Reading regions of element " + _element.Name + " of type " + _element.Type + "\n";
                // The '*' characters are the wildcard used by SQLQuery's LIKE on these
                // repositories. sql_escape keeps a quote in the GUID from ending the literal.
                string theSQL = "SELECT Description FROM t_xref where client like '*" + sql_escape(_element.ElementGUID) + "*' ";
                string r_guids = Repository_.SQLQuery(theSQL);
                System.Collections.Generic.List<string> r_guids_list = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> r_names_list = new System.Collections.Generic.List<string>();
                getRegionsGuid(r_guids, ref r_guids_list, ref r_names_list);
                // count walks the name list in step with the GUID list. Both lists are filled in
                // the same loop, so they have the same length.
                short count=0;
                foreach(string r_guid in r_guids_list)
                {
                    log += "Working on region with guid: " + r_guid + "\n";
                    SM_region region = new SM_region(r_names_list[count++], _composite_state, ref this.sms_.names_);
                    foreach(EA.Element e in search_element_contained_by_region(r_guid))
                    {
                        // Null entries are skipped. A region with no contained elements is still
                        // added, empty.
                        if(e != null)
                        {
                            log+= "Found " + e.Name + " of type " + e.Type + " \nin region with guid: "+r_guid+"\n";
                            add_vertex_to_region(e, ref region, _diagram_id);
                        }
                    }
                    // The region is attached to the composite state only after all its vertices
                    // have been added.
                    _composite_state.add_region(region, ref log);
                }
            }
        }

        /// <summary>
        /// Depth-first: nested packages are read before the package's own elements, and every
        /// vertex found goes into the same region.
        /// </summary>
        private void readPackageFromPackage(EA.Package _package, ref SM_region _region, int _diagram_id)
        {
            if(_package.Packages.Count > 0)
            {
                log += "In the package " + _package.Name + " there are packages.\n";
                for(short i = 0; i < _package.Packages.Count; i++) 
                {
                    EA.Package p = _package.Packages.GetAt(i);
                    readPackageFromPackage(p, ref _region, _diagram_id);
                }
            }
            if(_package.Elements.Count > 0)
            {
                log += "In the package " + _package.Name + " there are elements.\n";
                readElementsFromPackage(_package, ref _region, _diagram_id);
            }
        }

/// Reads all transitions of a state machine
        private void readAllTransitions(int _diagram_ID)
        {
            // Selects the connectors placed on the diagram that have at least one end on that
            // diagram. The column aliases become the XML tag names that the loop below searches
            // for.
            string query= 
@"select c.name as _transition_name_, 
c.start_object_id as _transition_source_,
c.end_object_id as _transition_target_, 
PDATA2 as _transition_guard_, 
PDATA1 as _transition_events_, 
PDATA3 as _transition_behavior_, 
ea_guid as _transition_guid_
from t_connector as c, t_diagramlinks as d 
where c.Connector_ID=d.ConnectorID
and 
(
c.start_object_id in (select OBJECT_ID from t_diagramobjects o where o.diagram_ID=d.diagramID)
or
c.end_object_id in (select OBJECT_ID from t_diagramobjects o where o.diagram_ID=d.diagramID)
)
and d.diagramID=" + _diagram_ID;
            // The result is XML text with one <Row> element per connector.
            string transitions = Repository_.SQLQuery(query);
            // SQLQuery returns XML, so a "->" in a guard or behaviour arrives as "-&gt;", and "<"
            // and "&" as "&lt;" and "&amp;"; they are unescaped first, "&amp;" last.
            transitions = transitions.Replace("&gt;",">").Replace("&lt;","<").Replace("&amp;","&");
            // The full, unescaped result is logged before parsing.
            log+="Transition query results:\n" + transitions+"\n";
            // One pass handles one <Row>; the loop ends when no row remains in the text.
            while(transitions.IndexOf("<Row>")>=0) 
            {
                string start_tag = "<Row>";
                string end_tag = "</Row>";
                // start_tag.IndexOf(start_tag) is 0, so the row starts at "<Row>" and runs up to,
                // but not including, "</Row>". The tag searches below therefore find only this
                // row's fields.
                string row =  transitions.Substring(transitions.IndexOf(start_tag) + start_tag.IndexOf(start_tag), transitions.IndexOf(end_tag)-transitions.IndexOf(start_tag));
                log += "Searching in the row: " + row + "\n";
                string t_name = "";
                try
                {
                    // 19 is the length of "<_transition_name_>". If the tag is missing, IndexOf
                    // returns -1, Substring throws, and the name falls back to
                    // "no_name_transition".
                    t_name = row.Substring(row.IndexOf("<_transition_name_>") + 19, row.IndexOf("</_transition_name_>")-row.IndexOf("<_transition_name_>") - 19);
                }
                catch
                {
                    t_name = "no_name_transition";
                }
                // 21 is the length of "<_transition_source_>". This extraction is not guarded. A
                // row without the tag throws out of the whole method, and readPackages reports it
                // in a message box, losing the rows that follow.
                string t_source = row.Substring(row.IndexOf("<_transition_source_>") + 21, row.IndexOf("</_transition_source_>")-row.IndexOf("<_transition_source_>") - 21);
                string t_source_name="";
                try
                {
                    // get_vertex_with_ID finds the vertex by the element ID read from the
                    // connector. If it cannot be resolved, the message is logged and shown, and
                    // the transition is still added with an empty source.
                    t_source_name = sms_.get_vertex_with_ID(Convert.ToInt32(t_source), ref log).get_uri();
                }
                catch(Exception x )
                {
                    string m = "Transition " + t_name + " has no valid source!\n" + x.Message;
                    log +=  "ERROR:\n" + m;
                    feedback.add_message(m);
                }
                // Same extraction as the source, with 21 being the length of
                // "<_transition_target_>".
                string t_target = row.Substring(row.IndexOf("<_transition_target_>") + 21, row.IndexOf("</_transition_target_>")-row.IndexOf("<_transition_target_>") - 21);
                string t_target_name="";
                try
                {
                    t_target_name =  sms_.get_vertex_with_ID(Convert.ToInt32(t_target), ref log).get_uri();
                }
                catch(Exception x)
                {
                    string m = "Transition " + t_name + " has no valid target!\n" + x.Message;
                    log +=  "ERROR:\n" + m;
                    feedback.add_message(m);
                }
                // Unnamed transitions are named after their ends. For example, source URI "A" and
                // target URI "B" give "A->B", and an unresolved end leaves its side empty.
                if(t_name == "no_name_transition")
                    t_name = t_source_name + "->" + t_target_name;
                SM_Transition t = new SM_Transition(t_name, ref sms_.names_);
                t.source = t_source_name;
                t.target = t_target_name;
                // A guard that fails check_behavior_format is dropped to "". The warning goes both
                // to the log and to the feedback box.
                if(row.IndexOf("<_transition_guard_>") >= 0)
                { 
                    // 20 is the length of "<_transition_guard_>". Surrounding whitespace is
                    // trimmed before the format check.
                    string t_guard = row.Substring(row.IndexOf("<_transition_guard_>") + 20, row.IndexOf("</_transition_guard_>")-row.IndexOf("<_transition_guard_>") - 20).Trim();
                    if(check_behavior_format(t_guard))
                        t.guard = t_guard;
                    else
                    {
                        string m = "WARNING: guard is not in a good format. It is not one of 'foo.bar', 'this->foo', 'bar->foo', 'bar::foo', 'foo' formats!\n";
                        log += m;
                        t.guard = "";
                        feedback.add_message(m);
                    }
                }
                else
                    t.guard = "";
                // 21 is the length of "<_transition_events_>". A row with no events tag gets a
                // single COMPLETION_EVENT instead.
                if(row.IndexOf("<_transition_events_>") >= 0)
                { 
                    string t_events = row.Substring(row.IndexOf("<_transition_events_>") + 21, row.IndexOf("</_transition_events_>")-row.IndexOf("<_transition_events_>") - 21).Trim();
                    add_events(t_events, ref t);
                }
                else
                { 
                    // A struct local used without new. It becomes usable once its name field is
                    // assigned.
                    SM_transition_event event_;
                    event_.name = "COMPLETION_EVENT";
                    t.add_event(event_);
                }

                // 23 is the length of "<_transition_behavior_>". An invalid behaviour is cleared
                // like an invalid guard, but its warning is only logged, not shown.
                if(row.IndexOf("<_transition_behavior_>") >= 0)
                {  
                    string t_behv = row.Substring(row.IndexOf("<_transition_behavior_>") + 23, row.IndexOf("</_transition_behavior_>")-row.IndexOf("<_transition_behavior_>") - 23).Trim();
                    if(check_behavior_format(t_behv))
                        t.behavior = t_behv;
                    else
                    {
                        log +=  "WARNING: behavior is not in a good format. It is not one of 'foo.bar', 'this->foo', 'bar->foo', 'bar::foo', 'foo' formats!\n";
                        t.behavior = "";
                    }
                }
                else
                    t.behavior = "";

                string guid = "unknown";
                try
                {
                    // The tag is 19 characters long, so starting at +20 also skips the opening
                    // brace, and the length of -21 drops the closing one. Example:
                    // "<_transition_guid_>{AB}</_transition_guid_>" gives Substring(20, 23-0-21=2)
                    // = "AB".
                    guid = row.Substring(row.IndexOf("<_transition_guid_>") + 20, row.IndexOf("</_transition_guid_>")-row.IndexOf("<_transition_guid_>") - 21);
                }
                catch(Exception x) 
                {
                    string m = "GUID for transition not found!\n" + x.Message;
                    log +=  "ERROR:\n" + m;
                    feedback.add_message(m);
                }
                // Looks up the connector's TransitionKind property through the brace-less GUID,
                // matched anywhere in t_xref's client column.
                query = 
"select description as _DESCRIPTION_ from t_xref where type like 'connector property' and client like '*" + sql_escape(guid) + "*' and description like '*Transitionkind*'";
                string def = Repository_.SQLQuery(query);
                int transition_kind = 0;
                if(def.IndexOf("@TYPE=TransitionKind@ENDTYPE;")>=0)
                { 
                    // 35 is the length of "@TYPE=TransitionKind@ENDTYPE;@VALU=". The value ends at
                    // the next "@". Example: "@VALU=local@ENDVALU;" yields "local", so kind 1.
                    // "internal" gives 2, and anything else, or no property at all, gives 0.
                    string kind = def.Substring(def.IndexOf("@TYPE=TransitionKind@ENDTYPE;@VALU=") + 35, def.Length-def.IndexOf("@TYPE=TransitionKind@ENDTYPE;@VALU=")-35);
                    kind = kind.Substring(0, kind.IndexOf("@"));
                    if(kind == "local")  
                        transition_kind = 1;
                    else if(kind == "internal")  
                        transition_kind = 2;
                }
                t.kind = transition_kind;
                log+="transition name: "+t.name+" | source: "+t.source+" | target: "+t.target+" | guard: "+t.guard+" | behavior: "+t.behavior+" | guid: " + guid +" | kind: "+transition_kind+"\n";
                // Cutting three characters into "</Row>" leaves "ow>", which cannot match "<Row>".
                // The next IndexOf therefore lands on the following row, and the loop ends after
                // the last one.
                transitions = transitions.Substring(transitions.IndexOf(end_tag) + 3, transitions.Length-transitions.IndexOf(end_tag) - 3);
                // The transition is added after all its fields are set, even when source or target
                // could not be resolved.
                sms_.AddTransition(t);
            }
        }

/// Parses the given input string and adds the result as events to the given SM_Transition.
        private void add_events(string _events_string, ref SM_Transition _transition)
        {
            // Spaces are removed and the text is split on commas. For example, "on, off" yields
            // "on" and "off". Each name is added both to the transition and to the machine's event
            // list, and a trailing comma yields an empty event name.
            log += _transition.name + " have events: " + _events_string + ".\n";
            if(!_events_string.Equals(""))
            {
                _events_string = _events_string.Replace(" ", "");
                string[] tok;
                try
                {
                    tok = _events_string.Split(',');
                    foreach(string s in tok)
                    {
                        SM_transition_event event_;
                        event_.name = s;
                        _transition.add_event(event_);
                        this.sms_.add_event(s);
                      }       
                }
                catch(Exception x)
                {
                    MessageBox.Show(x.Message + "\n");
                }
            }
        }
    
/// EA global method that is called when Enterprise Architect disconnects the Add-In.
        public void EA_Disconnect()
        {
            // Runs a full collection and waits for finalizers before disconnect returns, so
            // wrappers around EA COM objects that are no longer referenced are finalized by then.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
/// The query results are strings where regions are represented  with the pattern Name="name";Size="size";GUID="GUID";
/// In this method a parsing is performed to extract the GUIDs.
        private void getRegionsGuid(string _queryResult, ref System.Collections.Generic.List<string> _regionGuidList, ref System.Collections.Generic.List<string> _regionNameList)
        {
            // Names must consist of letters, digits and underscores. A partition whose name
            // contains other characters, such as a space, is never matched, so its region is not
            // created at all.
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"@PAR;Name=[a-zA-Z0-9_]+;Size=[\d]+;GUID={[0-9A-Z-a-z]+};"); 
            System.Text.RegularExpressions.Match m = rx.Match(_queryResult);
            if(m.Success)
            {
                // NextMatch yields an empty Value once no further entry matches, which ends the
                // loop. Both lists get one item per match, in document order.
                do
                {
                    string guid = get_region_guid(m.Value);
                    _regionGuidList.Add(guid);
                    string name = get_region_name(m.Value);
                    _regionNameList.Add(name);
                    m = m.NextMatch();
                }while (m.Value != "");
            }
        }

        private string get_region_guid(string _value)
        {
            string result = "";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"GUID={[0-9A-Z-a-z]+};"); 
            System.Text.RegularExpressions.Match m = r.Match(_value);
            if(m.Success)
            {
                // Cuts away "GUID={" (6 characters) and the trailing ";", then the closing brace.
                // Example: "GUID={AB-1};" becomes "AB-1}" and then "AB-1".
                result = m.Value.Substring(6, m.Value.Length -7);
                result = result.Substring(0, result.Length -1);
            }
            return result;
        }

        private string get_region_name(string _value)
        {
            string result = "";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"Name=[0-9A-Z-a-z_-]+;"); 
            System.Text.RegularExpressions.Match m = r.Match(_value);
            if(m.Success)
            {
                log += "Matched value (region name): " + m.Value + "\n";
                if(m.Value.Length>5)
                {
                    // Cuts away "Name=" and the trailing ";". Example: "Name=r1;" has length 8, so
                    // Substring(5, 2) = "r1".
                    result = m.Value.Substring(5, m.Value.Length -6);
                    log += "region name: " + result + "\n";
                }
            }
            return result;
        }
/// Search for elements with the id 'osb_guid'. Therefore, this method will search fot the ea_guid
/// of the elements at first. ea_guid is stored in the xref table from EA.
        private System.Collections.Generic.List<EA.Element> search_element_contained_by_region(string _guid)
        {
            // Finds objects whose GUID is a client of a t_xref row whose description holds
            // "@VALU={guid}". The braces removed by get_region_guid are put back here.
            string query = 
@"select o.Object_ID as _ELEMENT_ID_ from t_object o left join t_xref r on r.Client = o.ea_guid
where r.Client in (select client from t_xref where description like '*@VALU={" + sql_escape(_guid) + "}*')";
            log += "SQL Query: "+ query + "\n";
            string result = Repository_.SQLQuery(query);
            log += "SQL Query result: "+ result + "\n";
            System.Collections.Generic.List<EA.Element> elements = new System.Collections.Generic.List<EA.Element>();
            log +="Searching elements for the region.\n";
            while(result.IndexOf("<_ELEMENT_ID_>") >= 0)
            {
                EA.Element _element = null;
                // Each pass drops the text up to and including the next opening tag. The ID is
                // read up to the closing tag, and the loop ends when no opening tag remains.
                result = result.Substring(result.IndexOf("<_ELEMENT_ID_>") + 14, result.Length - result.IndexOf("<_ELEMENT_ID_>") - 14);
                string os_id = result.Substring(0, result.IndexOf("</_ELEMENT_ID_>"));
                log+="Element_id from result: " + os_id + "\n";
                log+="result:\n "+result+"\n";
                try
                {
                    // An ID that does not convert or resolve is reported in a message box, and the
                    // region simply lacks that element.
                    _element = Repository_.GetElementByID(Convert.ToInt32(os_id));
                    elements.Add(_element);
                }
                catch(Exception x)
                {
                    MessageBox.Show("Exception:\nobject_id:"+os_id+"\n\n"+x.Message);
                }
            }
            return elements;
        }

/// Doubles single quotes so that a value can be placed inside a quoted SQL literal.
        private static string sql_escape(string _value)
        {
            return _value == null ? "" : _value.Replace("'", "''");
        }

/// Returns true if the element is of type state, pseudostate or state machine.
        private bool belongs_to_uml_state_machine(int _object_id)
        {
            // Only the object types State, StateNode and StateMachine pass. Synchronization
            // objects, used for forks and joins, fail here and are added separately by
            // read_forks_and_joins_from_package.
            bool is_state_machine_type = false;
            string query = "select Object_Type from t_object where Object_ID=" + _object_id;
            string result = Repository_.SQLQuery(query);
            if(result.IndexOf("<Object_Type>State</Object_Type>") >= 0 
               || result.IndexOf("<Object_Type>StateNode</Object_Type>") >= 0 
               || result.IndexOf("<Object_Type>StateMachine</Object_Type>") >= 0)
            {
                is_state_machine_type = true;
            }
            return is_state_machine_type;
        } 

/// Returns true, if the given object belongs to the diagram with the given diagram_id.
        private bool belongs_to_diagram(int _diagram_id, int _element_id)
        {
            bool belongs = false;
            // The result contains an <exists> tag only when a matching t_diagramobjects row was
            // returned.
            string query = "select 1 as exists from t_diagramobjects where Diagram_ID = " + _diagram_id.ToString() + " and Object_ID=" + _element_id.ToString();
            if(Repository_.SQLQuery(query).IndexOf("<exists>") >= 0)
            {
                belongs = true;
            }
            return belongs;
        }
/// This function looks for the type of an element.
/// Available types are: 0-Initial, 1-Choice, 2-Deep_History, 4-End, 5-EntryPoint, 6-ExitPoint, 7-Fork, 8-Junction,
/// 9-Join, 10-Merge, 11-ShallowHistory, 12-StateAction, 13-StateNode, 14-Terminate
/// See: http://www.sparxsystems.com/enterprise_architect_user_guide/13.0/software_development/getneteltypeofpseudostate.html
        private int get_pseudostate_type(int _element_id)
        {
            int type_id = 0;
            string query = "select NType from t_object where Object_ID=" + _element_id;
            string result = Repository_.SQLQuery(query);
            log +="Searching type for element with id " + _element_id + ": \n" + result + "\n";
            // NType is cut out from between its tags. A non-numeric value is reported and leaves
            // 0, which is Initial in the list above.
            string ntype = result.Substring(result.IndexOf("<NType>") + 7, result.Length-result.IndexOf("<NType>") - 7);
            ntype = ntype.Substring(0, ntype.IndexOf("</NType>"));
            log +="Type of element with id " + _element_id + ": " + ntype + "\n";
            try
            {
                type_id = Convert.ToInt32(ntype);
            } 
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return type_id;
        }

/// Adds the instance of the given element to _region. 
/// We search here for states that can be composite, simple or final and for pseudostates, forks and joins.
        private void add_vertex_to_region(EA.Element _element, ref SM_region _region, int _diagram_id)
        {
            log += "Working on element " + _element.Name + " of type: " + _element.Type + "\n";

            // Only State and StateMachine elements with children or partitions become composite
            // states. A container of any other type is not added here.
            if(_element.Elements.Count > 0 || _element.Partitions.Count > 0)
            { 
                if(_element.Type == "State" || _element.Type == "StateMachine")
                {
                    // The composite state keeps the EA element ID, which is what fork/join
                    // placement and transition reading look up later.
                    SM_composite_state c_state = new SM_composite_state(_element.ElementID, _element.Name, _region, ref this.sms_.names_);
                    get_behaviors_of_composite_state(ref c_state);
//In EA a state machine is modeled as a state. That's why we proof it here:
                    if(_element.Type=="StateMachine" && _element.Partitions.Count == 0)
                    {  
                        log+=_element.Name + " is a state machine.\n";
                        // A StateMachine without partitions gets one region named "region_"
                        // followed by its name, filled by readElementsFromElement under the same
                        // diagram filters.
                        SM_region r = new SM_region("region_" + _element.Name, c_state, ref this.sms_.names_);
                        readElementsFromElement(_element, ref r, _diagram_id);
                        c_state.add_region(r, ref log);
                    }    
                    else if(_element.Type=="State" && _element.Partitions.Count == 0 && _element.Elements.Count > 0)
                    {
// Here we proof if the containing elements belong to the the state machine.    
                        if(!belongs_to_diagram(_diagram_id, _element.ElementID))
                            return;
                        // A partitionless State with children gets one implicit region. Its
                        // children are filtered only by object type, not by the diagram, and each
                        // is added recursively.
                        SM_region r = new SM_region("region_" + _element.Name, c_state, ref this.sms_.names_);
                        for(short i = 0; i < _element.Elements.Count; i++)
                        {
                            EA.Element element = _element.Elements.GetAt(i);
                            if(belongs_to_uml_state_machine(element.ElementID))
                            {
                                add_vertex_to_region(element, ref r, _diagram_id);
                            }
                        }
                        c_state.add_region(r, ref log);
                    }
                    else
                    {
                        // Explicit partitions each become a region through readPartitions.
                        readPartitions(_element, ref c_state, _diagram_id);
                    }
                    // The composite state is added to its region only after all its sub-regions
                    // are filled.
                    _region.add_state(c_state, c_state.get_ID());
                }//Composite state.
            }
            else
            {
                log += "element " + _element.Name + " is of type " + _element.Type + " and is not composite!\n";
                // A leaf State becomes a simple state with entry, do and exit behaviours read from
                // t_operation.
                if(_element.Type == "State")
                {
                    log += "Found a state\n";
                    SM_simple_state s = new SM_simple_state(_element.ElementID, _element.Name, _region, ref this.sms_.names_);
                    get_behaviors_of_simple_state(ref s);
                    _region.add_state(s, s.get_ID());
                }
                else
                {
// In EA there is no dedicated type for final and initial states.
// Instead of this EA has a general element 'Pseudostate' with a internal .
// type id. This id is read and the if final will be found.
                    int pseudostate_type = get_pseudostate_type(_element.ElementID);
                    // Type 4 is a final state. Types 5, 6, 13 and 14 (entry point, exit point,
                    // state node, terminate in the list above) belong to the state that owns the
                    // region. Every other type is added to the region itself, keyed by element ID.
                    if(pseudostate_type == 4) //final state
                    {
                        log += "Found a final state.\n";
                        SM_final_state f = new SM_final_state(_element.ElementID, _element.Name, _region, ref this.sms_.names_);
                        _region.add_state(f, f.get_ID()); 
                    }
                    else if(pseudostate_type == 5 || pseudostate_type == 6 || pseudostate_type == 13 || pseudostate_type == 14) //state pseudostate
                    {
                        log += "Found a state pseudostate.\n";
                        SM_pseudostate s_p = new SM_pseudostate(pseudostate_type, _element.Name, _region, _element.ElementID, ref this.sms_.names_);
                        // get_parent gives the composite state owning the region. For top-level
                        // vertices this is the root state created in readPackages.
                        _region.get_parent().add_pseudostate(s_p, ref log);
                    }
                    else //transition pseudostate. Also fork and join are contained here.
                    {
                        log += "Found a pseudostate.\n";
                        SM_pseudostate p = new SM_pseudostate(pseudostate_type, _element.Name, _region, _element.ElementID, ref this.sms_.names_);
                        _region.add_pseudostate(p, _element.ElementID); 
                    }
                }
            }
        }

/// Reads the Forks and Joins of a package. 
        private void read_forks_and_joins_from_package(int _package_ID)
        {
            // Selects Synchronization objects in this package whose t_xref property marks them as
            // forks. Joins are selected by the same query with the value "join".
            string query = 
"select object_id as _FORK_ID_, name as _FORK_NAME_ from t_object where object_type like 'Synchronization*' and ea_guid in (select client from t_xref where description like '*@TYPE=ForkJoinKind@ENDTYPE;@VALU=fork@ENDVALU*') and package_ID="+_package_ID;
            string result = Repository_.SQLQuery(query);
            log+= "SQL Query result (fork ids): " + result + "\n";
            string f_id_start_tag = "<_FORK_ID_>";
            string f_id_end_tag = "</_FORK_ID_>";
            string f_name_start_tag = "<_FORK_NAME_>";
            string f_name_end_tag = "</_FORK_NAME_>";
            while(result.IndexOf(f_id_start_tag) >= 0)
            {
                // The ID is taken from between its tags. A missing name tag leaves the default
                // name.
                string f_id = result.Substring(result.IndexOf(f_id_start_tag) + f_id_start_tag.Length, result.IndexOf(f_id_end_tag) - result.IndexOf(f_id_start_tag)-f_id_start_tag.Length);
                string f_name = "no_name_fork";
                if(result.IndexOf(f_name_start_tag) >= 0)
                    f_name = result.Substring(result.IndexOf(f_name_start_tag) + f_name_start_tag.Length, result.IndexOf(f_name_end_tag) - result.IndexOf(f_name_start_tag)-f_name_start_tag.Length);
                log +="fork_id: " + f_id + "\n";
                // EA's pseudostate types are used: 7 marks a fork and 9 a join.
                add_join_or_fork_to_region(f_id, f_name, 7);
                // Drops the text up to the end of this row's name tag, so the next pass finds the
                // next ID.
                result =  result.Substring(result.IndexOf(f_name_end_tag) + f_name_end_tag.Length, result.Length - result.IndexOf(f_name_end_tag) - f_name_end_tag.Length);
            }

            query =
"select object_id as _JOIN_ID_, name as _JOIN_NAME_ from t_object where object_type like 'Synchronization*' and ea_guid in (select client from t_xref where description like '*@TYPE=ForkJoinKind@ENDTYPE;@VALU=join@ENDVALU*') and package_ID="+_package_ID;
            result = Repository_.SQLQuery(query);
            log+= "SQL Query result (join ids): " + result + "\n";
            string j_id_start_tag = "<_JOIN_ID_>";
            string j_id_end_tag = "</_JOIN_ID_>";
            string j_name_start_tag = "<_JOIN_NAME_>";
            string j_name_end_tag = "</_JOIN_NAME_>";
            while(result.IndexOf(j_id_start_tag) >= 0)
            {
                string j_id = result.Substring(result.IndexOf(j_id_start_tag) + j_id_start_tag.Length, result.IndexOf(j_id_end_tag) - result.IndexOf(j_id_start_tag)-j_id_start_tag.Length);

                string j_name = "no_name_join";
                if(result.IndexOf(j_name_start_tag) >= 0)
                    j_name = result.Substring(result.IndexOf(j_name_start_tag) + j_name_start_tag.Length, result.IndexOf(j_name_end_tag) - result.IndexOf(j_name_start_tag)-j_name_start_tag.Length);
 
                // Joins are placed exactly like forks, only with type 9.
                add_join_or_fork_to_region(j_id, j_name, 9);
                result =  result.Substring(result.IndexOf(j_name_end_tag) + j_name_end_tag.Length, result.Length - result.IndexOf(j_name_end_tag) - j_name_end_tag.Length);
            }
        }
/// The starting and ending point of transitions are considered as states in Enterprise Architect.
/// There exists no special type, like in yasmine.
/// To determine the correct region of a join (or fork) we first read all vertices that are connected to this 
/// join. Then in the statemachine a search for the LCA region is performed. 
/// This LCA region is the correct region where the join should be placed.
        private void add_join_or_fork_to_region(string _ID, string _name, int _type_id)
        {
            log += "add join/fork " + _name + " to region.\n";
            // Collects the fork or join's neighbours: targets of its outgoing connectors and
            // sources of its incoming ones. UNION returns each neighbour once.
            string query = 
@"select distinct c.end_object_id as _object_id_
from t_connector c, t_object o
where((c.Start_object_ID = o.object_id))
and object_type like 'Synchronization*'
and object_id = " + _ID + @"
union
select c.start_object_id as _object_id_
from t_connector c, t_object o
where((c.End_object_ID = o.object_id))
and object_type like 'Synchronization*'
and object_id = " + _ID;
            string result = Repository_.SQLQuery(query);
            log+= "___________________join/fork_____________\n";
            System.Collections.Generic.List<int> vertices = new System.Collections.Generic.List<int>();
            string start_tag = "<_object_id_>";
            string end_tag = "</_object_id_>";
            while(result.IndexOf(start_tag) >= 0)
            { 
                // The text between tags must be an integer. Otherwise the error is logged and that
                // neighbour is ignored.
                string o_id = result.Substring(result.IndexOf(start_tag) + start_tag.Length, result.IndexOf(end_tag) - result.IndexOf(start_tag)-start_tag.Length);
                try
                {
                    vertices.Add(Convert.ToInt32(o_id));
                }
                catch(Exception x)
                {
                    log += "Error adding id to list.\n" + x.Message + "\n\n";
                }
                result = result.Substring(result.IndexOf(end_tag) + end_tag.Length, result.Length - result.IndexOf(end_tag) - end_tag.Length);
                log+= "vertex id:" + o_id + "\n";
            }
            log+= "Searching region for join/fork with ID=" + _ID + ".\n";
            SM_region lca_region = null;
            try
            {
                // Returns null for fewer than two neighbours. In that case, or when the search
                // throws, the fork or join is not added to the machine.
                lca_region = find_LCA_region_for_vertices(vertices);
            }
            catch(Exception x)
            {
                feedback.add_message("LCA region for join/fork not found:\n" + x.Message);
            }
            if(lca_region != null)
            {
                log += "LCA region found for " + _name + ":" + lca_region.name +".\n";
                // The pseudostate keeps the EA object ID, so transitions that start or end at it
                // resolve by that ID.
                SM_pseudostate state_p = new SM_pseudostate(_type_id, _name, lca_region, Convert.ToInt32(_ID), ref this.sms_.names_);
                lca_region.add_pseudostate(state_p, Convert.ToInt32(_ID));
            }
            log+= "___________________join/fork_____________\n";
        }

/// With the given ids (the ids is represented by the 'md_guids' attribute of an SM_state) 
/// the LCA region for the state with this ids is returned.
        private SM_region find_LCA_region_for_vertices(System.Collections.Generic.List<int> _ids)
        {
            // The first ID that resolves to a state is the reference point. Each later resolvable
            // state yields its LCA region with that state, and the results are merged into lca. If
            // no ID resolves, the machine's first root region is returned; if only one does, lca
            // stays null.
            SM_region lca = null;
            if(_ids.Count < 2)
            {
                log += "Too few ids of states: " +  _ids.Count + ".\n";
                return null;
            }
            log += "Searching for the states with ids:";
            for(int i_ = 0; i_ < _ids.Count; i_++)
            {
                log += " " + _ids[i_] + "; ";
            }
            log += "\n";
            SM_state first_state=null;  
            int index = 0;
            while(first_state == null && index < _ids.Count)
            {
                first_state = this.sms_.get_state_with_ID(_ids[index++], ref log);
            }
            if(first_state == null)
            {
                if(sms_.root.regions.Count > 0)
                    return sms_.root.regions[0];
                else
                    return null;
            }

            log += "First state in list: " + first_state.get_name()+".\n";
            for(; index < _ids.Count; index++)
            {
                SM_state s = this.sms_.get_state_with_ID(_ids[index], ref log);
                if(s != null)
                {
                    log += "Other state in list: " + s.get_name()+".\n";
                    SM_region temp_lca = first_state.get_LCA_region(s);
                    log += "========LCA found: " + temp_lca.name + "\n";
                    // Climbs until one region contains the other's owning state. While neither
                    // contains the other, the LCA of the two owning states is computed and
                    // compared again.
                    while(temp_lca != null)
                    {
                        if(lca  == null)
                        {
                            lca = temp_lca;
                            break;
                        }
                        // If the current lca is the new region or already contains its owner, lca
                        // stays; if the new region contains lca's owner, the new region becomes lca.
                        if(lca == temp_lca || lca.is_parent_of_vertex(temp_lca.get_parent().get_ID()))
                            break;
                        else if(temp_lca.is_parent_of_vertex(lca.get_parent().get_ID()))
                        {
                            lca = temp_lca;
                            break; 
                        }
                        else 
                            temp_lca = lca.get_parent().get_LCA_region(temp_lca.get_parent());
                    }
                }
            }
            return lca;
        }

/// Opens a dialog to choose a folder where the given _default_file_name will be saved at.
        private string getLocationToSaveFile(string _default_file_name, ref bool _canceled)
        {
            string location = "";
            SaveFileDialog f = new SaveFileDialog();
            // The dialog is pre-filled with the proposed name plus ".ym". Cancelling sets
            // _canceled and returns "".
            f.FileName = _default_file_name + ".ym";
            f.Filter = "yasmine JSON files (*.ym)|*.ym|All files (*.*)|*.*";
            if (f.ShowDialog() == DialogResult.OK)
            {
                location = f.FileName;
            }
            else
                _canceled = true;
            return location;
        }

/// Opens a dialog to select a folder. The parent folder of the selected folder will be returned.
        private string getFolderToSaveFiles(ref bool _canceled)
        {
            // The file name is only a placeholder, and the folder the user browsed into is
            // returned. For example, "C:\out\Save in this directory" gives "C:\out". Cancelling
            // sets _canceled and returns "".
            string location = "";
            SaveFileDialog f = new SaveFileDialog();
            f.CheckFileExists = false;
            f.FileName = "Save in this directory";
            f.Filter = "All files (*.*)|*.*";
            if (f.ShowDialog() == DialogResult.OK)
            {
                location = System.IO.Path.GetDirectoryName(f.FileName);
            }
            else
                _canceled = true;
            return location;
        }

/// This method looks for the ID of a diagram. This diagram belongs to the state machine package.
/// If no diagram can be found, then -1 is returned. The code would never go one here, but it is 
/// good to have a check in the code. In this code I assume that the package has a special diagram that serves as state machine. 
/// (Enterprise Architect has this kind of diagram)
        private int package_has_diagram(EA.Package _package, System.Collections.Generic.Dictionary<string, int> _packages)
        {
            // Returns the ID stored under the first diagram name of this package that is a key in
            // _packages with a value of at least 0, or -1 when no name matches.
            int diagram_id = -1;
            for(short i = 0; i < _package.Diagrams.Count; i++)
            {
                EA.Diagram diagram = _package.Diagrams.GetAt(i);
                if(_packages.ContainsKey(diagram.Name) 
                    && _packages[diagram.Name] >= 0)
                {
                    diagram_id = _packages[diagram.Name];
                    return diagram_id;
                }
            }
            return diagram_id;
        }

        /// <summary>
        /// Regex.IsMatch looks for a pattern anywhere in the text, not across the whole string, so
        /// "x.y z" passes through the first pattern. Text matching none of the four shapes passes
        /// only if it contains none of the characters in the last class. For example, "on" passes,
        /// while "a b" fails because of the space.
        /// </summary>
        private bool check_behavior_format(string _behavior)
        {
            bool good_format = false;
            string regexp = @"[a-z0-9A-Z_]+[.][a-z0-9A-Z_]+";
            if(!System.Text.RegularExpressions.Regex.IsMatch(_behavior, regexp))
            {
                regexp = @"this->[a-z0-9A-Z_]+";
                if(!System.Text.RegularExpressions.Regex.IsMatch(_behavior, regexp))
                {
                    regexp = @"[a-z0-9A-Z_]+->[a-z0-9A-Z_]+";
                    if(!System.Text.RegularExpressions.Regex.IsMatch(_behavior, regexp))
                    {
                        regexp = @"[a-z0-9A-Z_]+::[a-z0-9A-Z_]+";
                        if(!System.Text.RegularExpressions.Regex.IsMatch(_behavior, regexp))
                        {
                            regexp = @"[!""$% &/ ()\[\]={}?´`~#-+\.,>|<:;*-]";
                            if(!System.Text.RegularExpressions.Regex.IsMatch(_behavior, regexp))
                            {
                                good_format = true;
                            }
                        }
                        else
                            good_format = true;
                    }
                    else
                        good_format = true;
                }
                else
                    good_format = true;
            }
            else
                good_format = true;
            return good_format;
        }

        private void get_behaviors_of_simple_state(ref SM_simple_state _state)
        {
            // Simple states get entry, do and exit behaviours, each read by a separate query.
            _state.enter_behavior = get_behavior(_state.get_ID(), "entry");  
            _state.do_behavior =  get_behavior(_state.get_ID(), "do");  
            _state.exit_behavior =  get_behavior(_state.get_ID(), "exit"); 
        }

        private void get_behaviors_of_composite_state(ref SM_composite_state _state)
        {
            // Composite states get entry and exit behaviours only, with no do behaviour.
            _state.enter_behavior = get_behavior(_state.get_ID(), "entry");  
            _state.exit_behavior =  get_behavior(_state.get_ID(), "exit"); 
        }

        private string get_behavior(int _element_ID, string _behavior_type)
        {
            string result = "";
            // Operations on the element whose type equals the requested kind are returned as XML.
            // Only the first <Name> is used, and no match leaves the result "".
            string query = "select Name from t_operation where object_id = " + _element_ID.ToString() + " and type = '" + _behavior_type + "'";
            string operations = this.Repository_.SQLQuery(query);
            log += "Get entry behavior for state with ID '" + _element_ID.ToString() + "' \n";
            if(operations.IndexOf("<Name>") >= 0)
            {
                try
                { 
                    result = operations.Substring(operations.IndexOf("<Name>") + 6, operations.Length - operations.IndexOf("<Name>") - 6);
                    result = result.Substring(0, result.IndexOf("</Name>")); 
                    log += "Entry behavior for state with ID '" + _element_ID + "' is: '" + result + "'.\n";
                }
                catch
                { 
                    log += "There is no entry behavior for state with ID '" + _element_ID + "'.\n";
                }
            }
            return result;
        }
    }
}
