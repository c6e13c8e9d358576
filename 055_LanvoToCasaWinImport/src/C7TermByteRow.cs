/*
 * Wraps one terminal code row. C7TYP marks the row as a group ("99"), a label ("98") or an account
 * mapping ("00"), and C7GRPTYP maps to a CodeType; every other column is returned as trimmed text.
 */
using System;
using System.Data;

namespace LanvoTo.CasaWin.Import
{
    public class C7TermByteRow
    {
        private DataRow dr;

        public C7TermByteRow(DataRow dr)
        {
            this.dr = dr;
        }

        public Boolean IsGroup
        {
            // Typ is trimmed first, so padded values still match. Any C7TYP other than "99", "98"
            // or "00" leaves all three flags false.
            get { return this.Typ.Equals("99"); }
        }

        public Boolean IsLabel
        {
            get { return this.Typ.Equals("98"); }
        }

        public Boolean IsGroupOrLabel
        {
            get { return this.IsLabel || this.IsGroup; }
        }

        public Boolean IsAccountMap
        {
            get { return this.Typ.Equals("00"); }
        }

        public String Grp
        {
            get
            {
                return ((String)dr["C7GRP"]).Trim();
            }
        }

        public String Pos
        {
            get
            {
                return ((String)dr["C7POS"]).Trim();
            }
        }

        public String Ftg
        {
            get
            {
                return ((String)dr["C7FTG"]).Trim();
            }
        }

        public String Avtal
        {
            get
            {
                return ((String)dr["C7AVTAL"]).Trim();
            }
        }

        public String Typ
        {
            get
            {
                return ((String)dr["C7TYP"]).Trim();
            }
        }

        /// <summary>
        /// Reads C7GRPTYP, not C7TYP, so IsAccountMap and CodeType depend on different columns.
        /// Only "00" to "03" are mapped; any other value, empty included, throws.
        /// </summary>
        public CodeType CodeType
        {
            get
            {
                if ( this.GrpTyp.Equals("00") )
                    return CodeType.Absence_PartDay; // Hour

                if ( this.GrpTyp.Equals("01") )
                    return CodeType.Absence_Day;

                if ( this.GrpTyp.Equals("02") )
                    return CodeType.Change_DayPlan;

                if ( this.GrpTyp.Equals("03") )
                    return CodeType.OverTime;

                throw new Exception("Unknown CodeType (GroupType).");
            }
        }

        public String GrpTyp
        {
            get
            {
                return ((String)dr["C7GRPTYP"]).Trim();
            }
        }

        public String Fron
        {
            get
            {
                return ((String)dr["C7FRON"]).Trim();
            }
        }

        public String Till
        {
            get
            {
                return ((String)dr["C7TILL"]).Trim();
            }
        }

        /// <summary>
        /// Returned as text; no conversion to a numeric or byte value is done here.
        /// </summary>
        public String Byte
        {
            get
            {
                return ((String)dr["C7BYTE"]).Trim();
            }
        }

        public String Text
        {
            get
            {
                return ((String)dr["C7TEXT"]).Trim();
            }
        }
    }
}
