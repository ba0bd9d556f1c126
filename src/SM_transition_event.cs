namespace yasmine_ea_addin
{
    /// <summary>
    /// An event that triggers a transition or is deferred by a state, written by its name.
    /// </summary>
    struct SM_transition_event
    {
        public string name;
    }
}
