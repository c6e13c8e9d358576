/*----------------------------------------------------------------------------------------------
 * 903_Regel för koppling av resultatkonto till resulterande schemaintervall
 * ---------------------------------------------------------------------------------------------
 * Regel som associerar ett resultatkonto med ett schemaintervall.
 * --------------------------------------------------------------------------------------------*/

namespace LanvoTo.Rule.AccountToResultingInterval
{
  /// <summary>
  /// Holds one rule's settings; the editor fills it with a header and an empty map array, and the
  /// rule walks map without a null check.
  /// </summary>
  public class AccountToResultingIntervalConfiguration
  {
    /// <summary>
    /// Bound to a hidden identity field in the editor, which always starts it at 1.
    /// </summary>
    public int dummyId;
    public AccountToResultingIntervalHeader Header;
    public AccountToResultingIntervalMap[] map;
  }
}
