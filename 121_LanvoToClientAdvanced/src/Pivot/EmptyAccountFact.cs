/*
 * Null-object fact with empty text and no numeric value, shared through the static Instance.
 */
using LanvoTo.Client.Advanced.Pivot;

namespace LanvoTo.Client.Advanced.Pivot
{
    public class EmptyAccountFact : IAccountFact
    {
        public override string ToString()
        {
            return string.Empty;
        }

        public double? GetNumericValue()
        {
            return null;
        }

        public static readonly EmptyAccountFact Instance = new EmptyAccountFact();
    }
}
