using LanvoTo.WebTime.Bocif;

/*----------------------------------------------------------------------------------------------
 * 903_Regel för koppling av resultatkonto till resulterande schemaintervall
 * ---------------------------------------------------------------------------------------------
 * Regel som associerar ett resultatkonto med ett schemaintervall.
 * 
 * Regeln kan ses som en karta, varför namnet.
 * --------------------------------------------------------------------------------------------*/

namespace LanvoTo.Rule.AccountToResultingInterval
{
  /// <summary>
  /// One link from a result account to a schedule interval type; the rule skips it unless both ids
  /// have values.
  /// </summary>
  public class AccountToResultingIntervalMap
  {
    public int dummyId;
    /// <summary>
    /// Rewritten through the reference map when the rule is built, so at run time it holds the
    /// mapped key, not the stored one.
    /// </summary>
    public int? accountId;
    public int? IntervalSubTypeId;
    /// <summary>
    /// Looked up in the standard interval map; a value missing there yields a null standard type
    /// id.
    /// </summary>
    public ScheduleStandardIntervalType standardIntervalType;
  }
}
