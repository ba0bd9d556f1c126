using System.Collections.Generic;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Transition of the exported state machine: its ends are vertex URIs, and kind is 0 for
    /// external, 1 for local and 2 for internal.
    /// </summary>
    class SM_Transition
    {
        public string name;
        public string source;
        public string target;
        public List<SM_transition_event> events;
        public string guard;
        public string behavior;
        public int kind;

        public SM_Transition(string name, ref List<string> _names)
        {
            this.events = new List<SM_transition_event> { };
            this.name = SM_composite_state.add_name(name, ref _names);
        }

        public void add_event(SM_transition_event _event)
        {
            this.events.Add(_event);
        }
    }
}
