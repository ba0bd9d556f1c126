using System.Collections.Generic;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Final state of the exported state machine. Its name, place and ancestors are kept as for a
    /// composite state; it writes only its name and type.
    /// </summary>
    class SM_final_state : SM_composite_state
    {
        public SM_final_state(int ID, string name, SM_region parent, ref List<string> _names)
            : base(ID, name, parent, ref _names)
        {
            this.type = "final_state";
        }

        public override string serialize()
        {
            return "{\n\"name\": \"" + this.name + "\",\"type\": \"" + this.type + "\"\n}\n";
        }
    }
}
