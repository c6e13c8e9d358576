/*
 * Loads rights rows from the CasaWin database and groups them by unit. The query pairs each
 * distinct Ftg, Avtal and Attomr combination found in c7pers_behor with every c7rights row that
 * matches it or holds '*' in that column. Each returned row goes through Add, which drops
 * incomplete rows and files the rest under a KeyUnit built from the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.CasaWin.Import
{
    /// <summary>
    /// Joined on C7RIGTHS, C7PERS_BEHOR - "71"
    /// </summary>
    public class C7Rights : C7Base
    {
        public C7Rights(Zalnebex.LanvoTo.Component.IMaster master, string connectionString)
            : base(master, connectionString)
        {
            sortedList = new SortedDictionary<KeyUnit, List<C7RightsRow>>();

            this.CommandText = "select distinct behor.c7ftg, behor.c7avtal, behor.c7attomr, c7rights.c7pid, c7rights.c7attest, c7rights.c7behor, C7RIGHTS.C7FTG, C7RIGHTS.C7AVTAL, C7RIGHTS.C7ATTOMR from c7rights, ( select distinct c7pers_behor.c7ftg, c7pers_behor.c7avtal, c7pers_behor.c7attomr from c7pers_behor "
                + " ) as behor "
                + "where (behor.c7ftg = c7rights.c7ftg or '*' = c7rights.c7ftg) and (behor.c7avtal = c7rights.c7avtal or '*' = c7rights.c7avtal) and (behor.c7attomr = c7rights.c7attomr or '*' = c7rights.c7attomr) " // Filter on ftg - avtal - omr
                + "order by behor.c7ftg, behor.c7avtal, behor.c7attomr "; // This order is important - early merger of '*' then done by hashKey exist etc.
            this.DateSetName = "C7Rights";
        }

        /// <summary>
        /// Populates the internal datastructures 
        /// </summary>
        public override void Add(System.Data.DataRow row)
        {
            C7RightsRow right = new C7RightsRow(row);

            // Rows without a Pid, and rows with Ftg, Avtal and Attomr all empty, are skipped.
            if (right.Pid.Equals("") || (right.Ftg.Equals("") && right.Avtal.Equals("") && right.Attomr.Equals("")))
                return;

            Add(right);
        }

        private void Add(C7RightsRow row)
        {
            KeyUnit key = new KeyUnit(row.Ftg, row.Avtal, row.Attomr);

            // The SortedDictionary keeps keys in KeyUnit order, and each key's list keeps rows in
            // the order they arrive.
            if (!sortedList.ContainsKey(key))
            {
                sortedList.Add(key, new List<C7RightsRow>());
            }

            List<C7RightsRow> rows = sortedList[key];
            rows.Add(row);

            
        }

        SortedDictionary<KeyUnit, List<C7RightsRow>> sortedList;

        public SortedDictionary<KeyUnit, List<C7RightsRow>> List
        {
            get
            {
                return sortedList;
            }
        }
    }
}
