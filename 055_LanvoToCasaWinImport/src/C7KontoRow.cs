/*
 * Wraps one account row, exposing each column as a trimmed string and classifying the account into
 * a CodeType from C7TYP and C7F16. The constructor only stores the row, so a missing column or a
 * DBNull value surfaces only when the matching property is read, as an ArgumentException or an
 * InvalidCastException. CodeType tries the classifications in a fixed order and throws when none
 * matches. All comparisons are exact and case-sensitive against trimmed values.
 */
using System;
using System.Data;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class C7KontoRow
    {
        /// <summary>
        /// Every getter reads this row anew; no value is cached.
        /// </summary>
        private DataRow dr;

        public C7KontoRow(DataRow dr)
        {
            this.dr = dr;
        }

        /// <summary>
        /// Part-day absence is tested before whole-day absence because it is a narrower case of it;
        /// reversing the two would make Absence_PartDay unreachable. For example, C7TYP "F" with
        /// C7F16 "T" gives Absence_PartDay, while C7TYP "F" with C7F16 "" gives Absence_Day.
        /// </summary>
        public CodeType CodeType
        {
            get
            {
                if ( this.IsAttendanceAccount )
                    return CodeType.Attendance;

                if ( this.IsAbsencePartDayAccount )
                    return CodeType.Absence_PartDay;

                if ( this.IsAbsenceAccount )
                    return CodeType.Absence_Day;

                if ( this.IsOverTimeAccount )
                    return CodeType.OverTime;

                if ( this.IsSupplementalAccount )
                    return CodeType.Supplemental;

                // Reached for any other C7TYP, including an empty one, so callers must expect an
                // exception for unclassified accounts.
                throw new Exception("Code type not defined.");
            }
        }

        /// <summary>
        /// The Is* flags each compare the whole trimmed C7TYP; at most one of Attendance,
        /// Supplemental, OverTime and Absence can be true for a row.
        /// </summary>
        public Boolean IsAttendanceAccount
        {
            get { return this.C7TYP.Equals("N"); }
        }

        public Boolean IsSupplementalAccount
        {
            get { return this.C7TYP.Equals("T"); }
        }

        public Boolean IsOverTimeAccount
        {
            get { return this.C7TYP.Equals("Ö"); }
        }

        public Boolean IsAbsenceAccount
        {
            get { return this.C7TYP.Equals("F"); }
        }

        /// <summary>
        /// Needs both conditions; C7F16 "T" on a non-"F" account does not make it part-day.
        /// </summary>
        public Boolean IsAbsencePartDayAccount
        {
            get { return this.IsAbsenceAccount && this.C7F16.Equals("T"); }
        }

        /// <summary>
        /// From here on every getter casts its column to String and trims it. No parsing is done,
        /// so numeric-looking columns such as C7NUMKONTO stay text.
        /// </summary>
        public String C7KONTO
        {
            get
            {
                return ((String)dr["C7KONTO"]).Trim();
            }
        }

        public String C7NUMKONTO
        {
            get
            {
                return ((String)dr["C7NUMKONTO"]).Trim();
            }
        }

        public String C7NAMN
        {
            get
            {
                return ((String)dr["C7NAMN"]).Trim();
            }
        }

        public String C7TEXTPOS
        {
            get
            {
                return ((String)dr["C7TEXTPOS"]).Trim();
            }
        }

        public String C7LONKONTO
        {
            get
            {
                return ((String)dr["C7LONKONTO"]).Trim();
            }
        }

        /// <summary>
        /// The single column that drives every Is* flag and therefore CodeType.
        /// </summary>
        public String C7TYP
        {
            get
            {
                return ((String)dr["C7TYP"]).Trim();
            }
        }

        public String C7TOTAL
        {
            get
            {
                return ((String)dr["C7TOTAL"]).Trim();
            }
        }

        public String C7FLEX
        {
            get
            {
                return ((String)dr["C7FLEX"]).Trim();
            }
        }

        public String C7ARBDAG
        {
            get
            {
                return ((String)dr["C7ARBDAG"]).Trim();
            }
        }

        public String C7FROMDAG
        {
            get
            {
                return ((String)dr["C7FROMDAG"]).Trim();
            }
        }

        public String C7FDKONTO
        {
            get
            {
                return ((String)dr["C7FDKONTO"]).Trim();
            }
        }

        /// <summary>
        /// C7F11 to C7F26 are returned unchanged apart from trimming; within this class only C7F16
        /// feeds classification.
        /// </summary>
        public String C7F11
        {
            get
            {
                return ((String)dr["C7F11"]).Trim();
            }
        }

        public String C7F12
        {
            get
            {
                return ((String)dr["C7F12"]).Trim();
            }
        }

        public String C7F13
        {
            get
            {
                return ((String)dr["C7F13"]).Trim();
            }
        }

        public String C7F14
        {
            get
            {
                return ((String)dr["C7F14"]).Trim();
            }
        }

        public String C7F15
        {
            get
            {
                return ((String)dr["C7F15"]).Trim();
            }
        }

        /// <summary>
        /// Compared with "T" by IsAbsencePartDayAccount; surrounding blanks are removed first, so "
        /// T " also matches.
        /// </summary>
        public String C7F16
        {
            get
            {
                return ((String)dr["C7F16"]).Trim();
            }
        }

        public String C7F17
        {
            get
            {
                return ((String)dr["C7F17"]).Trim();
            }
        }

        public String C7F18
        {
            get
            {
                return ((String)dr["C7F18"]).Trim();
            }
        }

        public String C7F19
        {
            get
            {
                return ((String)dr["C7F19"]).Trim();
            }
        }

        public String C7F20
        {
            get
            {
                return ((String)dr["C7F20"]).Trim();
            }
        }

        public String C7F21
        {
            get
            {
                return ((String)dr["C7F21"]).Trim();
            }
        }

        public String C7F22
        {
            get
            {
                return ((String)dr["C7F22"]).Trim();
            }
        }

        public String C7F23
        {
            get
            {
                return ((String)dr["C7F23"]).Trim();
            }
        }

        public String C7F24
        {
            get
            {
                return ((String)dr["C7F24"]).Trim();
            }
        }

        public String C7F25
        {
            get
            {
                return ((String)dr["C7F25"]).Trim();
            }
        }

        public String C7F26
        {
            get
            {
                return ((String)dr["C7F26"]).Trim();
            }
        }

        public String C7EXACK
        {
            get
            {
                return ((String)dr["C7EXACK"]).Trim();
            }
        }

        public String C7VXLPOS
        {
            get
            {
                return ((String)dr["C7VXLPOS"]).Trim();
            }
        }

        public String C7KTAB
        {
            get
            {
                return ((String)dr["C7KTAB"]).Trim();
            }
        }

        public String C7HKST
        {
            get
            {
                return ((String)dr["C7HKST"]).Trim();
            }
        }

        public String C7ATTEST
        {
            get
            {
                return ((String)dr["C7ATTEST"]).Trim();
            }
        }

        public String C7FRVRAM
        {
            get
            {
                return ((String)dr["C7FRVRAM"]).Trim();
            }
        }

        public String C7TOPLAN
        {
            get
            {
                return ((String)dr["C7TOPLAN"]).Trim();
            }
        }

        public String C7AVDKONTO
        {
            get
            {
                return ((String)dr["C7AVDKONTO"]).Trim();
            }
        }

        public String C7LONART5
        {
            get
            {
                return ((String)dr["C7LONART5"]).Trim();
            }
        }

        /// <summary>
        /// C7PROC1 to C7PROC5 are returned as text; any numeric conversion is left to the caller.
        /// </summary>
        public String C7PROC1
        {
            get
            {
                return ((String)dr["C7PROC1"]).Trim();
            }
        }

        public String C7PROC2
        {
            get
            {
                return ((String)dr["C7PROC2"]).Trim();
            }
        }

        public String C7PROC3
        {
            get
            {
                return ((String)dr["C7PROC3"]).Trim();
            }
        }

        public String C7PROC4
        {
            get
            {
                return ((String)dr["C7PROC4"]).Trim();
            }
        }
        
        public String C7PROC5
        {
            get
            {
                return ((String)dr["C7PROC5"]).Trim();
            }
        }

        public String C7TRANSTYP
        {
            get
            {
                return ((String)dr["C7TRANSTYP"]).Trim();
            }
        }

        public String C7FTG
        {
            get
            {
                return ((String)dr["C7FTG"]).Trim();
            }
        }

        public String C7AVTAL
        {
            get
            {
                return ((String)dr["C7AVTAL"]).Trim();
            }
        }

        public String C7TKOD
        {
            get
            {
                return ((String)dr["C7TKOD"]).Trim();
            }
        }

        public String C7SJFR
        {
            get
            {
                return ((String)dr["C7SJFR"]).Trim();
            }
        }
    }
}
