namespace yasmine_ea_addin
{
    /// <summary>
    /// What a transition can start or end at: a state or a pseudostate.
    /// </summary>
    interface SM_vertex
    {
        string get_uri();
    }
}
