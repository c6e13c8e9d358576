/*
 * Loads every row of c7behor through C7Base.Select and keeps each one as a C7BehorRow, keyed by
 * its ID.
 */
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using System.Data.SqlClient;

namespace LanvoTo.CasaWin.Import
{
    public class C7Behor : C7Base
    {
        Dictionary<string, C7BehorRow> behorList;

        public C7Behor(IMaster master, string connectionString) :
            base(master, connectionString)
        {
            behorList = new Dictionary<string, C7BehorRow>();
            this.CommandText = "select * from c7behor";
            this.DateSetName = "C7BEHOR";
        }

        public override void Add(System.Data.DataRow row)
        {
            C7BehorRow r = new C7BehorRow(row);
            Add(r);
        }

        public void Add(C7BehorRow row)
        {
            // Dictionary.Add throws ArgumentException on a repeated ID, so one duplicate row stops
            // the whole Select.
            this.behorList.Add(row.ID, row);
        }

        public Dictionary<string, C7BehorRow> BehorList
        {
            get
            {
                return behorList;
            }
        }
    }
}
