// Stand-in for Enterprise Architect's interop (EA.Collection). GetAt returns dynamic, as EA's
// embedded interop types do, so the add-in assigns its items to typed variables without a cast.
using System.Collections.Generic;

namespace EA
{
    public class Collection
    {
        private readonly List<object> items;

        internal Collection(IEnumerable<object> items)
        {
            this.items = new List<object>(items);
        }

        public short Count
        {
            get { return (short)items.Count; }
        }

        public dynamic GetAt(short index)
        {
            return items[index];
        }
    }
}
