using System.Collections.Generic;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Pseudostate of the exported state machine. Json.NET writes it inside lists, so its region and
    /// ID stay private.
    /// </summary>
    class SM_pseudostate : SM_vertex
    {
        // EA's pseudostate types by number, as listed over get_pseudostate_type; 3 is not used and 4
        // is read as a final state.
        private static readonly string[] kinds = { "initial", "choice", "deep_history", "", "end", "entry_point", "exit_point",
            "fork", "junction", "join", "merge", "shallow_history", "state_action", "state_node", "terminate" };

        public string name;
        public string kind;
        private SM_region parent;
        private int ID;

        public SM_pseudostate(int type, string name, SM_region parent, int ID, ref List<string> _names)
        {
            this.kind = kinds[type];
            this.parent = parent;
            this.ID = ID;
            this.name = SM_composite_state.add_name(name, ref _names);
        }

        public int get_ID()
        {
            return ID;
        }

        public string get_uri()
        {
            return this.parent.get_uri() + "/" + this.name;
        }
    }
}
