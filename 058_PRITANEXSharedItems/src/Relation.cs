/*
 * Holds a pair of strings, Here and There, which ConstructionRelation collects. The parameterless
 * constructor sets both to empty strings rather than leaving them null.
 */
using System;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public class Relation
    {
        private string here;
        private string there;

        public Relation()
            : this(String.Empty, String.Empty) { }

        public Relation(string here, string there)
        {
            this.here = here;
            this.there = there;
        }

        public string Here
        {
            get { return here; }
            set { here = value; }
        }


        public string There
        {
            get { return there; }
            set { there = value; }
        }
    }
}
