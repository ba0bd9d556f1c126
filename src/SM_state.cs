using System.Collections.Generic;

namespace yasmine_ea_addin
{
    /// <summary>
    /// A state of the exported state machine: composite, simple or final.
    /// </summary>
    interface SM_state : SM_vertex
    {
        SM_region get_parent();

        List<SM_region> get_ancestors_as_regions();

        SM_region get_LCA_region(SM_state _state);

        string get_name();

        int get_ID();

        string serialize();
    }
}
