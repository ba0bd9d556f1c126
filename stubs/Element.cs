// Stand-in for Enterprise Architect's interop (EA.Element): a row of t_object.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace EA
{
    public class Element
    {
        private readonly Repository repository;

        internal Element(Repository repository, SqliteDataReader row)
        {
            this.repository = repository;
            ElementID = Convert.ToInt32(row["Object_ID"]);
            ElementGUID = row["ea_guid"] as string;
            Name = row["Name"] as string;
            Type = row["Object_Type"] as string;
        }

        public int ElementID { get; private set; }

        public string ElementGUID { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public Collection Elements
        {
            get { return new Collection(repository.Load("select * from t_object where ParentID = $0 order by Object_ID", r => new Element(repository, r), ElementID)); }
        }

        /// <summary>
        /// One item per "@PAR;" entry in the element's t_xref descriptions.
        /// </summary>
        public Collection Partitions
        {
            get
            {
                // Items here are the raw "@PAR;" text matches, whereas EA's Element.Partitions
                // holds Partition objects.
                return new Collection(repository.Load("select Description from t_xref where Client = $0", r => r["Description"] as string ?? "", ElementGUID)
                    .SelectMany(d => Regex.Matches(d, "@PAR;[^@]*").Cast<Match>().Select(m => m.Value)));
            }
        }

        public Collection Diagrams
        {
            get { return new Collection(repository.Load("select * from t_diagram where ParentID = $0 order by Diagram_ID", r => new Diagram(r), ElementID)); }
        }
    }
}
