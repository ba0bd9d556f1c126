/*
 * Each region keeps its states and pseudostates twice: in lists, which serialize() writes in order
 * of adding, and in a dictionary keyed by EA element ID, which get_vertex reads. add_state and
 * add_pseudostate fill both at once. Lookup checks this region's own entries first, then goes down
 * through each state. A URI is built by putting the parent state's URI in front of the region
 * name.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

namespace yasmine_ea_addin
{
    /// <summary>
    /// Region of a composite state, holding its states and pseudostates by their EA element IDs.
    /// </summary>
    class SM_region
    {
        public string name;
        private SM_composite_state parent;
        private List<SM_state> states;
        private List<SM_pseudostate> pseudostates;
        private Dictionary<int, SM_vertex> vertices;

        public SM_region(string name, SM_composite_state parent, ref List<string> _names)
        {
            this.parent = parent;
            this.states = new List<SM_state> { };
            this.pseudostates = new List<SM_pseudostate> { };
            this.vertices = new Dictionary<int, SM_vertex> { };
            // The name goes through add_name with the list that is passed in, and that result is
            // the name used in the URI.
            this.name = SM_composite_state.add_name(name, ref _names);
        }

        public SM_composite_state get_parent()
        {
            return this.parent;
        }

        public string get_uri()
        {
            // For example, a parent URI of "root" and a region named "r1" give "root/r1".
            return this.parent.get_uri() + "/" + this.name;
        }

        public void add_state(SM_state _state, int _ID)
        {
            this.states.Add(_state);
            // A repeated ID replaces the dictionary entry, but the list keeps both states.
            this.vertices[_ID] = _state;
        }

        public void add_pseudostate(SM_pseudostate _pseudostate, int _ID)
        {
            this.pseudostates.Add(_pseudostate);
            this.vertices[_ID] = _pseudostate;
        }

        /// <summary>
        /// The vertex with the given ID in this region or, at any depth, in its states; null when
        /// there is none.
        /// </summary>
        public SM_vertex get_vertex(int _ID)
        {
            SM_vertex result;
            // A vertex found directly in this region is returned before any nested state is
            // searched.
            if (this.vertices.TryGetValue(_ID, out result))
            {
                return result;
            }
            // Simple and final states are composite states without regions.
            foreach (SM_composite_state state in this.states)
            {
                result = state.get_vertex(_ID);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public bool is_parent_of_vertex(int _ID)
        {
            return get_vertex(_ID) != null;
        }

        public string serialize()
        {
            string result = "{\n";

            result += "\"name\": \"" + this.name + "\",";
            result += "\"states\":[" + string.Join(",", this.states.Select(s => s.serialize())) + "],";
            result += "\"pseudostates\":";
            // Json.NET writes only the public name and kind of each pseudostate.
            result += JsonConvert.SerializeObject(this.pseudostates, Formatting.Indented);

            result += "\n" + "}\n";

            return result;
        }
    }
}
