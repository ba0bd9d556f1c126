// Stand-in for Enterprise Architect's interop (EA.Package): a row of t_package.
using System;
using Microsoft.Data.Sqlite;

namespace EA
{
    public class Package
    {
        private readonly Repository repository;

        internal Package(Repository repository, SqliteDataReader row)
        {
            this.repository = repository;
            PackageID = Convert.ToInt32(row["Package_ID"]);
            Name = row["Name"] as string;
        }

        public int PackageID { get; private set; }

        public string Name { get; private set; }

        public Collection Packages
        {
            get { return new Collection(repository.Load("select * from t_package where Parent_ID = $0 order by Package_ID", r => new Package(repository, r), PackageID)); }
        }

        /// <summary>
        /// The package's own elements; elements nested in them are reached through Element.Elements.
        /// </summary>
        public Collection Elements
        {
            get { return new Collection(repository.Load("select * from t_object where Package_ID = $0 and ParentID = 0 order by Object_ID", r => new Element(repository, r), PackageID)); }
        }

        /// <summary>
        /// The diagrams that the package owns itself, not those of its elements.
        /// </summary>
        public Collection Diagrams
        {
            get { return new Collection(repository.Load("select * from t_diagram where Package_ID = $0 and ParentID = 0 order by Diagram_ID", r => new Diagram(r), PackageID)); }
        }
    }
}
