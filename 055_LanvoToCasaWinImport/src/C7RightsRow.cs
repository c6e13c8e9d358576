/*
 * Wraps one rights row that pairs the scope an entry belongs to (c7ftg, c7avtal, c7attomr) with
 * the scope it grants (C7FTG1, C7AVTAL1, C7ATTOMR1), together with an attest level and c7behor.
 * IsRoot reports whether all three granted values are the wildcard "*", and ToString renders the
 * whole row on one line.
 */
using System;
using System.Data;

namespace LanvoTo.CasaWin.Import
{
    public class C7RightsRow
    {
        /// <summary>
        /// Read on every property access; values are trimmed per read and never cached.
        /// </summary>
        DataRow dr;

        public C7RightsRow(DataRow dr)
        {
            this.dr = dr;
        }

        public String Pid
        {
            get
            {
                return ((String)dr["c7pid"]).Trim();
            }
        }

        public String Ftg
        {
            get
            {
                return ((String)dr["c7ftg"]).Trim();
            }
        }

        public String Avtal
        {
            get
            {
                return ((String)dr["c7avtal"]).Trim();
            }
        }

        public String Attomr
        {
            get
            {
                return ((String)dr["c7attomr"]).Trim();
            }
        }

        public Boolean IsRoot
        {
            get
            {
                // All three granted columns must be exactly "*" after trimming; "*" in only two of
                // them gives false.
                if (   this.Rights_Ftg.Equals("*")
                    && this.Rights_Avtal.Equals("*")
                    && this.Rights_Attomr.Equals("*") )
                    return true;

                return false;
            }
        }

        public String Rights_Ftg
        {
            get
            {
                return ((String)dr["C7FTG1"]).Trim();
            }
        }

        public String Rights_Avtal
        {
            get
            {
                return ((String)dr["C7AVTAL1"]).Trim();
            }
        }

        public String Rights_Attomr
        {
            get
            {
                return ((String)dr["C7ATTOMR1"]).Trim();
            }
        }

        public String AttestLevel
        {
            get
            {
                return ((String)dr["c7attest"]).Trim();
            }
        }

        public String Behor
        {
            get
            {
                return ((String)dr["c7behor"]).Trim();
            }
        }

        public override string ToString()
        {
            // Reads every column, so any DBNull value makes ToString throw. For example, Pid "7",
            // source 1, 2, 3, granted *, *, *, level "A" and behor "X" print as "#7-<1,2,3> ->
            // <*,*,*>-L:A, X (True)".
            return String.Format("#{0}-<{1},{2},{3}> -> <{4},{5},{6}>-L:{7}, {8} ({9})",
                                 this.Pid,
                                 this.Ftg,
                                 this.Avtal,
                                 this.Attomr,
                                 this.Rights_Ftg,
                                 this.Rights_Avtal,
                                 this.Rights_Attomr,
                                 this.AttestLevel, 
                                 this.Behor,
                                 this.IsRoot);
        }
    }
}
