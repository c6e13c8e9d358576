using System.Linq;
using PRITANEX.Localization;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;


namespace LanvoTo.Rule.CalledIn
{
  /// <summary>
  /// This is the root of the serialized rule configuration. All arrays may be null, and each one is
  /// checked before use.
  /// </summary>
  public class CalledInRuleConfiguration
  {
    public int? dummyId;
    public CalledInRuleConfigurationHeader Header;
    public CalledInRuleRegistrationReason[] registrationReasons;
    public CalledInRuleMap[] intervalMap;
    public CalledInUnitCompensationMap[] unitCompensationMap;
  }
  /// <summary>
  /// The two duration strings are in XML Schema duration format.
  /// </summary>
  public class CalledInRuleConfigurationHeader
  {
    public int? dummyId;
    public string Description;
    /// <summary>
    /// minimum compensation for overtime given when only called in
    /// </summary>
    public string minimumCompensationXmlCoded;
    /// <summary>
    /// minimum distance from overtime to plannedAttendance for minimum compensation to be given when only called in
    /// </summary>
    public string minimumDistanceToPlannedAttendanceXmlCoded;
    /// <summary>
    /// This holds a referenced id and is replaced by the local id when the rule is constructed.
    /// </summary>
    public int? IntervalSubTypeIdPlannedAttendance;
  }
  public class CalledInRuleRegistrationReason
  {
    public int? dummyId;
    public int? reasonId;
  }
  public class CalledInRuleMap
  {
    public int? dummyId;
    public int? intervalSubTypeIdOvertime;
    public int? intervalSubtypeIdExtra;
  }
  /// <summary>
  /// Both subtype ids are required for the map to be used in evaluation. The account and reason
  /// only feed the extra interval configuration.
  /// </summary>
  public class CalledInUnitCompensationMap
  {
    public int? dummyId;
    public int? intervalSubTypeIdOvertime;
    public int? intervalSubtypeIdExtra;
    public ScheduleStandardIntervalType ScheduleStandardInterval;
    public int? accountIdUnit;
    public int? reasonId;
  }
}
