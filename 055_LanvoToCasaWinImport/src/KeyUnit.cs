/*
 * Holds the case-insensitive key of one company (Ftg), agreement (Avtal) and area (Attomr)
 * combination. Inputs are trimmed, and equality, hashing and ordering all compare lower-cased
 * parts, so the key can be used in both Dictionary and SortedDictionary.
 */
using System;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class KeyUnit : IComparable<KeyUnit>
    {
        private string ftg;


        /// <summary>
        /// Every argument must be non-null, because each is trimmed here; a blank ftg trims to
        /// empty and is then reported as "no-name".
        /// </summary>
        public KeyUnit(string ftg, string avtal, string attomr)
        {
            Ftg = ftg.Trim();
            Avtal = avtal.Trim();
            Attomr = attomr.Trim();
        }

        public string Ftg
        {
            set
            {
                ftg = value;
            }
            get
            {
                // A key created with a blank ftg therefore equals, and sorts with, any other
                // blank-ftg key.
                if (ftg == null || ftg.Length == 0)
                {
                    return "no-name";
                }
                else
                {
                    return ftg;
                }
            }
        }

        public string FtgLower
        {
            get
            {
                return Ftg.ToLowerInvariant();
            }
        }

        public string Avtal
        {
            get;
            set;
        }

        public string AvtalLower
        {
            get { return Avtal.ToLower(); }
        }

        public string Attomr
        {
            get;
            set;
        }

        public string AttomrLower
        {
            get { return Attomr.ToLower(); }
        }

        public override string ToString()
        {
            return string.Format("<{0}, {1}, {2}>", Ftg, Avtal, Attomr);
        }

        public override int GetHashCode()
        {
            // The three part hashes are summed, so keys that Equals treats as equal always get the
            // same hash.
            return FtgLower.GetHashCode() + AvtalLower.GetHashCode() + AttomrLower.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            KeyUnit keyUnit;
            keyUnit = (KeyUnit)obj;

            // The comparison ignores case: <F1, a1, Z9> equals <f1, A1, z9>.
            if (keyUnit.AttomrLower == AttomrLower && keyUnit.AvtalLower == AvtalLower && keyUnit.FtgLower == FtgLower)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders by company, then agreement, then area, each compared in lower case. For example,
        /// &lt;F1, A2, Z1&gt; sorts before &lt;F2, A1, Z1&gt; because the companies differ.
        /// </summary>
        public int CompareTo(KeyUnit other)
        {
            if (FtgLower.CompareTo(other.FtgLower) == 0)
            {
                    //kolla avtal
                if (AvtalLower.CompareTo(other.AvtalLower) == 0)
                {
                    return AttomrLower.CompareTo(other.AttomrLower);
                }
                else
                {
                    return AvtalLower.CompareTo(other.AvtalLower);
                }
            }
            else
            {
                return FtgLower.CompareTo(other.FtgLower);
            }
        }  
    }
}
