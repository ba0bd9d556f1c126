// Stand-in for Enterprise Architect's interop (EA.Repository): a model in an SQLite file with EA's
// table and column names, read with the members that the add-in calls.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace EA
{
    public class Repository
    {
        private SqliteConnection connection;

        static Repository()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
        }

        public bool OpenFile(string FilePath)
        {
            connection = new SqliteConnection("Data Source=" + FilePath + ";Mode=ReadWrite");
            connection.Open();
            return true;
        }

        /// <summary>
        /// The root packages; throws while no model is open, as EA does.
        /// </summary>
        public Collection Models
        {
            get
            {
                if (connection == null)
                    throw new InvalidOperationException("No model is open.");
                return new Collection(Load("select * from t_package where Parent_ID = 0 order by Package_ID", r => new Package(this, r)));
            }
        }

        public Diagram GetDiagramByID(int DiagramID)
        {
            return Load("select * from t_diagram where Diagram_ID = $0", r => new Diagram(r), DiagramID)[0];
        }

        public Package GetPackageByID(int PackageID)
        {
            return Load("select * from t_package where Package_ID = $0", r => new Package(this, r), PackageID)[0];
        }

        public Element GetElementByID(int ElementID)
        {
            return Load("select * from t_object where Object_ID = $0", r => new Element(this, r), ElementID)[0];
        }

        /// <summary>
        /// Runs the add-in's SQL, written for EA's Jet files: "*" becomes "%" inside LIKE patterns
        /// and the name after AS is quoted. Answers with EA's XML, one tag per column; a NULL value
        /// leaves its tag out.
        /// </summary>
        public string SQLQuery(string SQL)
        {
            SQL = Regex.Replace(SQL, @"\blike\s+'(?:[^']|'')*'", m => m.Value.Replace('*', '%'), RegexOptions.IgnoreCase);
            SQL = Regex.Replace(SQL, @"\bas\s+(\w+)", "as \"$1\"", RegexOptions.IgnoreCase);
            StringBuilder xml = new StringBuilder("<EADATA><Dataset_0><Data>");
            Load(SQL, r =>
            {
                xml.Append("<Row>");
                for (int i = 0; i < r.FieldCount; i++)
                {
                    if (!r.IsDBNull(i))
                    {
                        string value = r.GetValue(i).ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                        xml.Append("<" + r.GetName(i) + ">" + value + "</" + r.GetName(i) + ">");
                    }
                }
                return xml.Append("</Row>");
            });
            return xml.Append("</Data></Dataset_0></EADATA>").ToString();
        }

        /// <summary>
        /// Runs a query with its values bound as $0, $1, ... and makes one object per row.
        /// </summary>
        internal List<T> Load<T>(string sql, Func<SqliteDataReader, T> make, params object[] values)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("$" + i, values[i]);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    List<T> result = new List<T>();
                    while (reader.Read())
                        result.Add(make(reader));
                    return result;
                }
            }
        }
    }
}
