using System.Collections.Generic;

using Newtonsoft.Json;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Simple state of the exported state machine: a state without regions. Its name, place and
    /// ancestors are kept as for a composite state; it writes only its behaviors and deferred events.
    /// </summary>
    class SM_simple_state : SM_composite_state
    {
        public string do_behavior;

        public SM_simple_state(int ID, string name, SM_region parent, ref List<string> _names)
            : base(ID, name, parent, ref _names)
        {
            this.type = "simple_state";
            this.do_behavior = "";
        }

        public override string serialize()
        {
            string result = "{\n";

            result += "\"name\": \"" + this.name + "\",";
            result += "\"type\": \"" + this.type + "\",";
            result += "\"enter_behavior\": \"" + this.enter_behavior + "\",";
            result += "\"do_behavior\": \"" + this.do_behavior + "\",";
            result += "\"exit_behavior\": \"" + this.exit_behavior + "\",";
            result += "\"deferred_event_name\":";
            result += JsonConvert.SerializeObject(this.deferred_event_name, Formatting.Indented);

            result += "\n" + "}\n";

            return result;
        }
    }
}
