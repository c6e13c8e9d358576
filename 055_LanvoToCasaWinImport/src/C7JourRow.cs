/*
 * Wraps one registration row and derives typed values from its trimmed text columns. C7DATE and
 * C7TIME give a local registration time, and C7TERM, C7TYP and C7DATA give a source type and a
 * registration type. A key combines that time with C7ID. Nothing is cached, so each property
 * re-reads and re-trims the row. Unrecognised codes raise exceptions, and numeric terminal codes
 * are handled through IsTerminal and TermNum rather than RegistrationSourceType.
 */
using System;
using System.Data;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class C7JourRow
    {
        private DataRow dr;

        public C7JourRow(DataRow dr)
        {
            this.dr = dr;
        }

        /// <summary>
        /// Two rows with equal C7ID, C7DATE and C7TIME build their keys from equal inputs.
        /// </summary>
        public LanvoTo.CasaWin.Import.JourKey Key
        {
            get
            {
                return new JourKey(this.RegistrationTime, this.C7ID);
            }
        }

        public String C7ID
        {
            get
            {
                return ((String)dr["C7ID"]).Trim();
            }
        }

        public DateTime RegistrationTime
        {
            get
            {
                // The date part comes from C7DATE and the time of day from C7TIME; adding the
                // TimeSpan to the date gives the registration moment.
                DateTime date = ConvertCasaWinDate.CasaWinDate2DateTime(this.C7DATE);
                TimeSpan time = ConvertCasaWinDate.HourMinuteSeconds(this.C7TIME);
                DateTime registrationTime = date.Add(time);

                // SpecifyKind relabels the value as Local without shifting its clock time,
                // whatever Kind the conversion returned.
                registrationTime = DateTime.SpecifyKind(registrationTime, DateTimeKind.Local);

                return registrationTime;
            }
        }

        public RegistrationSource GetRegistrationSource (C7TermReg termReg)
        {
            int terminalNumber = 0;
            int serialNumber = 0;

            TimeRTerminal tt = new TimeRTerminal();
            tt.TerminalNumber = terminalNumber;
            tt.TerminalNumberSpecified = true;

            tt.SerialNumber = serialNumber;
            tt.SerialNumberSpecified = true;

            RegistrationSource registrationSource =
                new RegistrationSource();

            return registrationSource;
        }

        public String RegSource
        {
            get
            {
                return this.C7TERM;
            }
        }

        /// <summary>
        /// int.Parse throws FormatException for codes such as "AUT" or "MAN", so check IsTerminal
        /// first.
        /// </summary>
        public int TermNum
        {
            get
            {
                return int.Parse(this.C7TERM);
            }
        }
        /// <summary>
        /// Check if the terminal field contains only digits
        /// </summary>
        /// <returns>true if the field contains only digits, else false</returns>
        public bool IsTerminal
        {
            get
            {
                // An empty code is never a terminal, even though the loop below would otherwise
                // accept it.
                if ( this.C7TERM.Length == 0 )
                    return false;

                int i = 0;

                // Stops at the first non-digit. For "12", i reaches 2 == Length and the result is
                // true; for "1A", i stops at 1 and the result is false.
                for (; i < this.C7TERM.Length; i++)
                {
                    if ( !Char.IsDigit(this.C7TERM[i]) )
                        break;
                }
                
                return i == this.C7TERM.Length;
            }
        }

        public LanvoTo.WebTime.Bocif.RegistrationSourceType RegistrationSourceType
        {
            get
            {
                // Exact, case-sensitive matches on the trimmed code: only lower-case "web" maps to
                // Web, and any other value, numeric terminal numbers included, throws.
                if ( this.C7TERM.Equals("AUT") )
                    return LanvoTo.WebTime.Bocif.RegistrationSourceType.Automatic;

                if ( this.C7TERM.Equals("MAN") )
                    return LanvoTo.WebTime.Bocif.RegistrationSourceType.Manual;

                if ( this.C7TERM.Equals("REG") )
                    return LanvoTo.WebTime.Bocif.RegistrationSourceType.Terminal;
                
                if ( this.C7TERM.Equals("web") )
                    return LanvoTo.WebTime.Bocif.RegistrationSourceType.Web;

                throw new System.Exception("Unknown registration source."); 
            }
        }

        /// <summary>
        /// Get registration type.
        /// Absence, Overtime or Normal.
        /// </summary>
        public RegistrationType Type
        {
            get
            {
                // Order matters: "AUT" rows are Normal whatever C7TYP and C7DATA hold. Otherwise a
                // non-empty C7TYP wins, so a row with both C7TYP and C7DATA set is Overtime.
                if ( this.C7TERM.Equals("AUT") )
                    return RegistrationType.Normal;

                if ( this.C7TYP.Equals("") && this.C7DATA.Equals("") )
                    return RegistrationType.Normal;

                if ( !this.C7TYP.Equals("") )
                    return RegistrationType.Overtime;

                if ( !this.C7DATA.Equals("") )
                    return RegistrationType.Absence;

                throw new System.Exception("Unknown registration type.");
            }
        }

        /// <summary>
        /// Each column getter casts to String and trims; a DBNull value makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public String C7DATE
        {
            get
            {
                return ((String)dr["C7DATE"]).Trim();
            }
        }

        public String C7TIME
        {
            get
            {
                return ((String)dr["C7TIME"]).Trim();
            }
        }

        public String C7TYP
        {
            get
            {
                return ((String)dr["C7TYP"]).Trim();
            }
        }

        public String C7CALC
        {
            get
            {
                return ((String)dr["C7CALC"]).Trim();
            }
        }

        public String C7TERM
        {
            get
            {
                return ((String)dr["C7TERM"]).Trim();
            }
        }

        public String C7DATA
        {
            get
            {
                return ((String)dr["C7DATA"]).Trim();
            }
        }

        public String C7HOST
        {
            get
            {
                return ((String)dr["C7HOST"]).Trim();
            }
        }

        public Boolean IsDeleted
        {
            get
            {
                // True only when the trimmed C7HOST is exactly "BORT", case-sensitive.
                return this.C7HOST.Equals("BORT");
            }
        }

        public String C7ANSTNR
        {
            get
            {
                return ((String)dr["C7ANSTNR"]).Trim();
            }
        }
    }
}
