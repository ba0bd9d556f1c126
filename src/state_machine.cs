using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace yasmine_ea_addin
{
    /// <summary>
    /// The state machine of one diagram: its events, the root state and the transitions. names_ is
    /// shared by everything named in it, so that every name is unique.
    /// </summary>
    class state_machine
    {
        public SM_composite_state root;
        public List<string> names_;
        public List<SM_event> events;
        public List<SM_Transition> transitions;

        public state_machine()
        {
            this.names_ = new List<string> { };
            this.events = new List<SM_event> { };
            this.transitions = new List<SM_Transition> { };
        }

        /// <summary>
        /// The state with the given EA element ID at any depth, or null.
        /// </summary>
        public SM_state get_state_with_ID(int _ID, ref string _log)
        {
            _log += "Searching state with ID " + _ID + ".\n";
            return root.get_vertex(_ID) as SM_state;
        }

        /// <summary>
        /// The state or pseudostate with the given EA element ID; throws when none was read.
        /// </summary>
        public SM_vertex get_vertex_with_ID(int _ID, ref string _log)
        {
            _log += "Searching vertex with ID " + _ID + ".\n";
            SM_vertex result = root.get_vertex(_ID);
            if (result == null)
            {
                throw new Exception("No vertex with ID " + _ID + " was read from the diagram.");
            }
            return result;
        }

        public void AddTransition(SM_Transition _transition)
        {
            this.transitions.Add(_transition);
        }

        /// <summary>
        /// Adds an event once per name; IDs count from 1 in the order of first use.
        /// </summary>
        public void add_event(string _name)
        {
            if (!this.events.Any(e => e.name == _name))
            {
                this.events.Add(new SM_event { name = _name, ID = this.events.Count + 1, priority = 0 });
            }
        }

        public string serialize()
        {
            string result = "{\n";

            result += "\"events\":";
            result += JsonConvert.SerializeObject(this.events, Formatting.Indented) + ",";
            result += "\"root\":" + this.root.serialize() + ",";
            result += "\"transitions\":";
            result += JsonConvert.SerializeObject(this.transitions, Formatting.Indented);

            result += "\n" + "}\n";

            return result;
        }
    }
}
