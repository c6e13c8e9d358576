namespace LanvoTo.Client.Advanced.Pivot
{
    using System.Collections.Generic;
    using LanvoTo.WebTime.Bocif;

    /// <summary>
    /// Dieses Interface repräsentiert einen Akkumulator für vorhandene Fakten.
    /// </summary>
    public interface IAccountFactAccumulator
    {
        /// <summary>
        /// Aggregiert die übergebenen Fakten.
        /// </summary>
        /// <param name="facts">Eine List Fakten.</param>
        IAccountFact Accumulate(IEnumerable<IAccountFact> facts);
    }

    /// <summary>
    /// A single account fact, optionally reducible to a number.
    /// </summary>
    public interface IAccountFact
    {
        /// <summary>
        /// Null when the fact has no numeric value.
        /// </summary>
        double? GetNumericValue();
    }
}
