// Stand-in for Enterprise Architect's interop (EA.Diagram): a row of t_diagram.
using System;
using Microsoft.Data.Sqlite;

namespace EA
{
    public class Diagram
    {
        internal Diagram(SqliteDataReader row)
        {
            DiagramID = Convert.ToInt32(row["Diagram_ID"]);
            Name = row["Name"] as string;
            PackageID = Convert.ToInt32(row["Package_ID"]);
            ParentID = Convert.ToInt32(row["ParentID"]);
            Type = row["Diagram_Type"] as string;
        }

        public int DiagramID { get; private set; }

        public string Name { get; private set; }

        public int PackageID { get; private set; }

        /// <summary>
        /// The element that owns the diagram, or 0 when the package owns it.
        /// </summary>
        public int ParentID { get; private set; }

        public string Type { get; private set; }
    }
}
