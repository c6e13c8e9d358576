using System;
using System.Linq;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Rule.Break {
   /// <summary>
   /// Settings for the break rule: one header with the break and pause settings, plus intervals
   /// that decide on which weekdays the rule applies.
   /// </summary>
   public class BreakRuleConfiguration {
      public int dummyId;
      /// <summary>
      /// Rule that defines time for breaks and what events that should involved in a schedule. 
      /// </summary>
      public BreakRuleConfigurationHeader Header;

      /// <summary>
      /// Updated interval for breaks. 
      /// </summary>
      public BreakRuleInterval[] Intervals;

   } // public partial class BreakRuleConfiguration 

   /// <summary>
   /// Rule that defines time for breaks and what events that should involved in a schedule. 
   /// </summary>
   public class BreakRuleConfigurationHeader {
      /// <summary>
      /// First display as a name in UI. 
      /// </summary>
      public string Description;

      /// <summary>
      /// Nullable, so each sub-type id can be left unset in the configuration.
      /// </summary>
      public Nullable<Int32> IntervalSubTypeIdPlannedAttendance;

      public Nullable<Int32> IntervalSubTypeIdPlannedFlex;

      public Nullable<Int32> IntervalSubTypeIdBreakFiller;

      /// <summary>
      /// Read together with hasToRegisterPause below, these two flags switch registration of breaks
      /// and of pauses separately.
      /// </summary>
      public bool hasToRegisterBreak;

      public bool hasToRegisterPause;

      /// <summary>
      /// It to be exact time for a Break (E.g. lunch, dinner) than account for these hours. 
      /// </summary>
      public bool planBreakIfNotPlanned;

      /// <summary>
      /// A Break is taken after following time from the start of planned attendance.(hh:mm)
      /// </summary>
      public string breakAfter;

      /// <summary>
      /// How long is an active Break (hh:mm)
      /// </summary>
      public string breakLength;

      /// <summary>
      /// Minimum legth of break to be considered as valid.(hh:mm).
      /// </summary>
      public string minimumBreakLength;

      /// <summary>
      /// Interval sub-type used for the break itself, next to the attendance, flex and filler
      /// sub-types above.
      /// </summary>
      public Nullable<Int32> IntervalSubTypeIdBreak;

      /// <summary>
      /// If an specific period for first pause should be days as Break.
      /// </summary>
      public bool planFirstPauseIfNotPlanned;


      /// <summary>
      /// A Break is taken after following time from the start of planned attendance.(hh:mm)
      /// </summary>
      public string firstPauseAfter;

      /// <summary>
      /// How long is an active Break (hh:mm)
      /// </summary>
      public string firstPauseLength;
      /// <summary>
      /// Each pause has its own plan flag, "hh:mm" offset and length strings and sub-type id, set
      /// apart from the break's own.
      /// </summary>
      public Nullable<Int32> IntervalSubTypeIdFirstPause;

      /// <summary>
      /// If an specific period for second pause should be accounted as Break.
      /// </summary>
      public bool planSecondPauseIfNotPlanned;

      /// <summary>
      /// A Break is taken after following time from the start of planned attendance.(hh:mm)
      /// </summary>
      public string secondPauseAfter;

      /// <summary>
      /// How long is an active Break (hh:mm)
      /// </summary>
      public string secondPauseLength;

      public Nullable<Int32> IntervalSubTypeIdSecondPause;

   } // public class BreakRuleConfigurationHeader 

   /// <summary>
   /// One entry of Intervals, pairing a weekday condition with its own planned-attendance sub-type.
   /// </summary>
   public class BreakRuleInterval {
      public int dummyId;
      /// <summary>
      /// Condition of days for week the rule have effect. 
      /// </summary>
      public DateSet condition;

      public Nullable<Int32> IntervalSubTypeIdPlannedAttendance;
   } // public class BreakRuleInterval {

} // namespace LanvoTo.Rule.Break 
