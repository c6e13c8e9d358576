/*
 * Key for the account map in C7RegistrationReasonGroup, compared on Ftg, Avtal and Konto; "*" is
 * used there as a wildcard value for the first two.
 */
using System;

namespace LanvoTo.CasaWin.Import
{
    public class KeyRegistrationReason
    {
        public string Ftg
        {
            get;
            set;
        }

        public string Avtal
        {
            get;
            set;
        }

        public string Konto
        {
            get;
            set;
        }

        public KeyRegistrationReason(string ftg, string avtal, string konto)
        {
            Ftg = ftg;
            Avtal = avtal;
            // Trimming and upper-casing make " ab12 " and "AB12" the same key; a null konto
            // throws.
            Konto = konto.Trim().ToUpper();
        }

        public override bool Equals(object obj)
        {
            KeyRegistrationReason rOther = (KeyRegistrationReason)obj;

            if (Ftg.Equals(rOther.Ftg) && Avtal.Equals(rOther.Avtal) && Konto.Equals(rOther.Konto))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Sum of the three hashes, which stays consistent with Equals because equal keys have
            // equal parts.
            return Ftg.GetHashCode() + Avtal.GetHashCode() + Konto.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}: {2}", Ftg, Avtal, Konto);
        }
    }
}
