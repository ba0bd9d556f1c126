/*
 * Models a composite state of a state machine that owns regions and pseudostates, holds enter and
 * exit behaviors and deferred events, and links upward to the region that contains it. The upward
 * links drive the ancestor lists, the lowest common region of two states and the slash-separated
 * URI. The owned lists drive vertex lookup and serialization. The constructor registers the name
 * in a shared list, so names given out through it stay distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace yasmine_ea_addin
{
    class SM_composite_state : SM_state, SM_vertex
    {
        public string type = "composite_state";
        public string name;
        private SM_region parent;
        private int ID;

        public List<SM_region> regions;
        public List<SM_pseudostate> pseudostates;
        public string enter_behavior;
        public string exit_behavior;
        public List<SM_transition_event> deferred_event_name;

        public SM_composite_state(int ID, string name, SM_region parent, ref List<string> _names)
        {
            this.ID = ID;
            this.parent = parent;
            this.regions = new List<SM_region> { };
            this.pseudostates = new List<SM_pseudostate> { };
            this.enter_behavior = "";
            this.exit_behavior = "";
            this.deferred_event_name = new List<SM_transition_event> { };

            // Spaces become underscores before the uniqueness check, so "Wait state" is registered
            // as "Wait_state", and a second one becomes "Wait_state_1".
            this.name = add_name(name.Replace(' ', '_'), ref _names);
        }

        public SM_region get_parent()
        {
            return this.parent;
        }

        /// <summary>
        /// Returns the deepest region containing both this state and _state, or null when either
        /// has no parent region or their outermost regions differ.
        /// </summary>
        public SM_region get_LCA_region(SM_state _state)
        {
            SM_region result = null;

            List<SM_region> this_ancestors = this.get_ancestors_as_regions();
            List<SM_region> state_ancestors = _state.get_ancestors_as_regions();


            if (this_ancestors.Count != 0 && state_ancestors.Count != 0)
            {
                // Both lists run nearest-first, so the walk starts at their outermost ends and
                // moves inward while they match; with [R2, R1] here and [R3, R1] for _state it
                // records R1, then stops at R2 versus R3.
                for (int j = state_ancestors.Count - 1, i = this_ancestors.Count - 1; state_ancestors[j] == this_ancestors[i]; j--, i--)
                {
                    result = this_ancestors[i];
                    if (i == 0 || j == 0)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists enclosing regions from nearest outward, stepping from each region to the state
        /// that owns it until a state has no parent region.
        /// </summary>
        public List<SM_region> get_ancestors_as_regions()
        {
            List<SM_region> result = new List<SM_region> { };
            SM_state this_state = this;

            while (true)
            {
                SM_region parent = this_state.get_parent();
                if (parent == null)
                {
                    break;
                }
                result.Add(parent);
                this_state = parent.get_parent();
            }
            return result;
        }

        public int get_ID()
        {
            return ID;
        }

        public List<SM_region> get_regions()
        {
            return regions;
        }

        public string get_name()
        {
            return name;
        }

        public void add_region(SM_region _region, ref string _log)
        {
            this.regions.Add(_region);
            _log += "Region " + _region.name + " was added to the state " + name + ".\n";
        }

        public void add_pseudostate(SM_pseudostate _pseudostate, ref string _log)
        {
            this.pseudostates.Add(_pseudostate);
            _log += "Pseudostate " + _pseudostate.name + " was added to the state " + name + ".\n";
        }

        public List<SM_pseudostate> get_pseudostates()
        {
            return pseudostates;
        }

        /// <summary>
        /// The vertex with the given ID among this state's entry and exit points or, at any depth,
        /// in its regions; null when there is none.
        /// </summary>
        public SM_vertex get_vertex(int _ID)
        {
            SM_vertex result = pseudostates.FirstOrDefault(p => p.get_ID() == _ID);
            // Pseudostates are checked first, and the loop ends at the first region that yields a
            // match.
            for (int i = 0; i < regions.Count && result == null; i++)
            {
                result = regions[i].get_vertex(_ID);
            }
            return result;
        }

        /// <summary>
        /// Builds a path of names joined by '/', prefixed by the parent region's URI when there is
        /// one.
        /// </summary>
        public string get_uri()
        {
            string result = "";
            if (this.parent != null)
            {
                result = this.parent.get_uri() + "/";
            }

            result += this.name;
            return result;
        }

        /// <summary>
        /// Writes the scalar fields and regions as JSON by hand, each region serializing itself
        /// with commas only between entries, while pseudostates and deferred events go through
        /// JsonConvert.
        /// </summary>
        public virtual string serialize()
        {
            string result = "{\n";

            result += "\"name\": \"" + this.name + "\",";
            result += "\"type\": \"" + this.type + "\",";

            result += "\"regions\":[";
            for (int i = 0; i < regions.Count; i++)
            {
                result += regions[i].serialize();
                if (i != regions.Count - 1)
                {
                    result += ",";
                }
            }
            result += "],";
            result += "\"pseudostates\":";
            result += JsonConvert.SerializeObject(pseudostates, Formatting.Indented) + ",";
            result += "\"enter_behavior\": \"" + this.enter_behavior + "\",";
            result += "\"exit_behavior\": \"" + this.exit_behavior + "\",";
            result += "\"deferred_event_name\":";
            result += JsonConvert.SerializeObject(this.deferred_event_name, Formatting.Indented);

            result += "\n" + "}\n";

            return result;
        }


        /// <summary>
        /// Returns _name, or, when it is taken, appends "_1" as often as needed: with "a" and "a_1"
        /// taken it yields "a_1_1". The result is added to _names so later calls see it.
        /// </summary>
        public static string add_name(string _name, ref List<string> _names)
        {
            string copy = _name;

            if (_names.Contains(_name))
            {
                copy += "_1";
                copy = add_name(copy, ref _names);
            }
            else
            {
                _names.Add(copy);
            }

            return copy;
        }
    }
}
