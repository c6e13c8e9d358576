/*
 * Pairs one IAccountFact with the row and column points of its pivot cell; DataText shows the
 * fact's ToString text for display.
 */
namespace LanvoTo.Client.Advanced.Pivot
{
    public class Fact
    {
        private IAccountFact data;
        private DimensionPoint row;
        private DimensionPoint column;

        public Fact(IAccountFact data, DimensionPoint row, DimensionPoint column)
        {
            this.data = data;
            this.row = row;
            this.column = column;
        }

        public IAccountFact Data
        {
            get { return data; }
        }

        public string DataText
        {
            get { return data.ToString(); }
        }
    }
}
