/*
 * Wraps one planned-time row and returns its columns as trimmed strings.
 */
using System;
using System.Data;

namespace LanvoTo.CasaWin.Import
{
    public class C7PlantidRow
    {
        private Boolean isDefined;
        private DataRow dr;

        public C7PlantidRow(DataRow dr)
        {
            this.isDefined = false;
            this.dr = dr;
        }

        public Boolean IsDefined
        {
            get { return this.isDefined; }
        }

        /// <summary>
        /// Each getter casts its column to String and trims it, throwing InvalidCastException on
        /// DBNull. Datum, Start and Slut stay raw text with no date or time parsing.
        /// </summary>
        public String ID
        {
            get
            {
                return ((String)dr["C7ID"]).Trim();
            }
        }

        public String Datum
        {
            get
            {
                return ((String)dr["C7DATUM"]).Trim();
            }
        }

        public String Start
        {
            get
            {
                return ((String)dr["C7START"]).Trim();
            }
        }

        public String Slut
        {
            get
            {
                return ((String)dr["C7SLUT"]).Trim();
            }
        }

        public String Plantid
        {
            get
            {
                return ((String)dr["C7PLANTID"]).Trim();
            }
        }

        public String Action
        {
            get
            {
                return ((String)dr["C7ACTION"]).Trim();
            }
        }

        public String Exporttyp
        {
            get
            {
                return ((String)dr["C7EXPORTTYP"]).Trim();
            }
        }
    }
}
