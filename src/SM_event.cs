/*
 * Holds an event's name, numeric ID and priority as properties backed by private fields.
 */
namespace yasmine_ea_addin
{
    struct SM_event
    {
        public string name { get { return name_; } set { this.name_ = value; } }

        public long ID { get { return id_; } set { this.id_ = value; } }

        public int priority { get { return priority_; } set { this.priority_ = value; } }

        private string name_;
        private long id_;
        private int priority_;
    }
}
