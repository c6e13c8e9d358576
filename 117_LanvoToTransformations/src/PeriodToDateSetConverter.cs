/*
 * Turns a PeriodSet into a DateSet expression tree. Convert either deserializes a custom XML
 * expression, or converts the Periods, MustInclude and MustNotInclude arrays and joins them with
 * DateSetAnd, DateSetOr and DateSetNot nodes. The private ConvertPeriod(Object) dispatches each
 * array element on its runtime type to a typed overload. Calendar periods build their bounds from
 * the CalendarEvent and CalendarDuration overloads. NamedPeriod recurses back into Convert for its
 * nested PeriodSet.
 */
using System;
using PRITANEX.Collections;
using PRITANEX.Shared.DateSet;
using LanvoTo.WebTime.Bocif;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace LanvoTo.Transformations
{
    public static class PeriodToDateSetConverter
    {
        /// <summary>
        /// Returns null if no period set
        /// </summary>
        public static DateSet Convert( PeriodSet periodSet )
        {
            // A non-empty CustomExpression replaces all the structured fields, so combining it
            // with any of them is rejected instead of silently ignoring one side.
            if (!string.IsNullOrEmpty( periodSet.CustomExpression ))
            {
                if (periodSet.Periods != null || periodSet.MustInclude != null || periodSet.MustNotInclude != null)
                {
                    throw new ArgumentException( "Periods, MustInclude and MustNotInclude cannot be specified together with CustomExpression." );
                }
                var serializer = new XmlSerializer( typeof( DateSet ) );
                try
                {
                    return serializer.Deserialize( new StringReader( periodSet.CustomExpression ) ) as DateSet;
                }
                catch (InvalidOperationException e) when (e.InnerException is XmlException)
                {
                    // Only XML parse failures are wrapped as ArgumentException; other
                    // InvalidOperationExceptions from the serializer propagate unchanged.
                    throw new ArgumentException("Invalid custom expression specified", e);
                }
            }
            var dsPeriods = ConvertPeriods( periodSet.Periods );
            // Periods is the base set, so when it is null or empty the whole result is null and
            // any MustInclude or MustNotInclude entries are not used.
            if (dsPeriods == null) return null;
            var dsMustInclude = ConvertPeriods( periodSet.MustInclude );
            var dsMustNotInclude = ConvertPeriods( periodSet.MustNotInclude );

            // The four null combinations give four shapes; for example Periods plus MustNotInclude
            // only becomes And(periods, Not(mustNotInclude)).
            if (dsMustInclude == null && dsMustNotInclude == null)
                return dsPeriods;
            else if (dsMustInclude != null && dsMustNotInclude == null)
                return new DateSetAnd( dsPeriods, dsMustInclude );
            else if (dsMustInclude == null && dsMustNotInclude != null)
                return new DateSetAnd( dsPeriods, new DateSetNot( dsMustNotInclude ) );
            else
                return new DateSetAnd( dsPeriods, dsMustInclude, new DateSetNot( dsMustNotInclude ) );
        }

        /// <summary>
        /// Returns null if no periods
        /// </summary>
        static DateSet ConvertPeriods( Object[] periods )
        {
            // A null array and an empty array are treated alike and both yield null, which Convert
            // reads as "no constraint".
            if (periods == null || periods.Length == 0) return null;
            // A single period is returned as is rather than wrapped in a one-child DateSetOr.
            if (periods.Length == 1) return ConvertPeriod( periods[0] );
            // Several periods are combined with DateSetOr, so a date matches when it matches any
            // of them.
            return new DateSetOr( periods.Select( p => ConvertPeriod( p ) ).ToList().ToArray() );
        }

        /// <summary>
        /// Picks the typed overload by runtime type; any other element type throws
        /// NotSupportedException naming that type.
        /// </summary>
        static DateSet ConvertPeriod( Object period )
        {
            if (period is CalendarPeriod) return ConvertPeriod( period as CalendarPeriod );
            if (period is TimePeriod) return ConvertPeriod( period as TimePeriod );
            if (period is DateTimePeriod) return ConvertPeriod( period as DateTimePeriod );
            if (period is ShiftWeekPeriod) return ConvertPeriod( period as ShiftWeekPeriod );
            if (period is NamedPeriod) return ConvertPeriod( period as NamedPeriod );
            throw new NotSupportedException( String.Format( "Period type {0} not supported.", period.GetType().FullName ) );
        }

        public static DateSet ConvertPeriod( CalendarPeriod period )
        {
            // Exactly two of Start, End and Duration must be set; one alone, all three, or none
            // falls through to the ArgumentException.
            if (period.Start != null && period.End != null && period.Duration == null)
                return new DateSetDuringInclusive( ConvertPeriod( period.Start ), ConvertPeriod( period.End ) );
            if (period.Start != null && period.End == null && period.Duration != null)
                return new DateSetStarting( ConvertPeriod( period.Start ), ConvertPeriod( period.Duration ) );
            if (period.Start == null && period.End != null && period.Duration != null)
                return new DateSetFinishing( ConvertPeriod( period.End ), ConvertPeriod( period.Duration ) );
            throw new ArgumentException( "Only From->To, From->Duration and Duration->To CalendarPeriods are supported." );
        }

        /// <summary>
        /// Builds a day element counted within a month or a year, optionally fixed to one specific
        /// month or year.
        /// </summary>
        public static DateSet ConvertPeriod( CalendarEvent calendarEvent )
        {
            // Figure out if we store as (negative) indices
            var indexOrder = calendarEvent.IndexOrder == CalendarEventIndexOrder.FromStart ? calendarEvent.Index : -calendarEvent.Index;
            // The unit becomes a second numeric argument only when Unit.Item holds an int;
            // otherwise the day argument carries the index alone.
            var nullableUnit = calendarEvent.Unit.Item as int?;
            DateSet result;
            // Month and AnyMonth both produce a day-of-month element; only Month adds the
            // month-of-year restriction taken from Interval.Item, while AnyMonth matches that day
            // in every month.
            if (calendarEvent.Interval.ItemElementName == CalendarEventType.AnyMonth ||
                calendarEvent.Interval.ItemElementName == CalendarEventType.Month)
            {
                // Create event with day [of month]
                if (nullableUnit != null)
                    result = DateElement.CreateMDay( NumberNumberArgument.CreateNumberNumberArgument( indexOrder, nullableUnit.Value ) );
                else
                    result = DateElement.CreateMDay( NumberArgument.CreateNumberArgument_Arg( indexOrder ) );
                // Create interval with month [of year]
                if (calendarEvent.Interval.ItemElementName == CalendarEventType.Month)
                    result = new DateSetAnd( result, DateElement.CreateYMonth( MonthArgument.CreateMonthArgument_Arg( (int)calendarEvent.Interval.Item ) ) );
            }
            else if (calendarEvent.Interval.ItemElementName == CalendarEventType.Year ||
                     calendarEvent.Interval.ItemElementName == CalendarEventType.AnyYear)
            {
                // Create event with day [of year]
                if (nullableUnit != null)
                    result = DateElement.CreateYDay( NumberNumberArgument.CreateNumberNumberArgument( indexOrder, nullableUnit.Value ) );
                else
                    result = DateElement.CreateYDay( NumberStringArgument.CreateNumberStringArgument_NArg( indexOrder ) );
                // Create interval with year [Gregorian calendar]
                if (calendarEvent.Interval.ItemElementName == CalendarEventType.Year)
                    result = new DateSetAnd( result, DateElement.CreateDateGreg( ISODateString.DP_Y( (int)calendarEvent.Interval.Item ) ) );
            }
            else
                throw new NotSupportedException( "Unknown CalendarEvent Interval type found." );
            // An Interval type other than Month, AnyMonth, Year or AnyYear never reaches this
            // point, because the else branch throws.
            return result;
        }

        public static DateSet ConvertPeriod( CalendarDuration calendarDuration )
        {
            // The Count is passed through unchanged as the element's number argument; units
            // outside Day, Week, Month and Year throw.
            switch (calendarDuration.Unit)
            {
                case CalendarDurationUnit.Day:
                    return DateElement.CreateDay( NumberArgument.CreateNumberArgument_Arg( calendarDuration.Count ) );
                case CalendarDurationUnit.Week:
                    return DateElement.CreateWeek( NumberArgument.CreateNumberArgument_Arg( calendarDuration.Count ) );
                case CalendarDurationUnit.Month:
                    return DateElement.CreateMonth( NumberArgument.CreateNumberArgument_Arg( calendarDuration.Count ) );
                case CalendarDurationUnit.Year:
                    return DateElement.CreateYear( NumberArgument.CreateNumberArgument_Arg( calendarDuration.Count ) );
                default:
                    throw new NotSupportedException( "Unknown CalendarDuration unit." );
            }
        }

        public static DateSet ConvertPeriod( TimePeriod period )
        {
            // With a weekday, both bounds are the And of weekday, hour and minute, so seconds in
            // Start and End are ignored.
            if (period.DayOfWeekSpecified)
            {
                var start = new DateSetAnd( new DateSet[] { DateElement.CreateWDay( WeekDayArgument.CreateWeekDayArgument_Arg( period.DayOfWeek ) ), DateElement.CreateDHour( NumberArgument.CreateNumberArgument_Arg( period.Start.Hour ) ), DateElement.CreateHMin( NumberArgument.CreateNumberArgument_Arg( period.Start.Minute ) ) } );
                // When End is not after Start the span crosses midnight, so the end weekday is the
                // next one: (3 % 7) + 1 = 4, and (7 % 7) + 1 = 1 wraps back to the first day.
                var end = new DateSetAnd( new DateSet[] { DateElement.CreateWDay( WeekDayArgument.CreateWeekDayArgument_Arg( period.End <= period.Start ? (period.DayOfWeek % 7) + 1 : period.DayOfWeek ) ), DateElement.CreateDHour( NumberArgument.CreateNumberArgument_Arg( period.End.Hour ) ), DateElement.CreateHMin( NumberArgument.CreateNumberArgument_Arg( period.End.Minute ) ) } );
                // Exclusive bounds are used here, unlike the inclusive CalendarPeriod range.
                return new DateSetDuringExclusive( start, end );
            }
            // Without a weekday only hour and minute define the bounds, and no next-day adjustment
            // is made when End is at or before Start.
            return new DateSetDuringExclusive( new DateSetAnd( DateElement.CreateDHour( NumberArgument.CreateNumberArgument_Arg( period.Start.Hour ) ), DateElement.CreateHMin( NumberArgument.CreateNumberArgument_Arg( period.Start.Minute ) ) ),
                                               new DateSetAnd( DateElement.CreateDHour( NumberArgument.CreateNumberArgument_Arg( period.End.Hour ) ), DateElement.CreateHMin( NumberArgument.CreateNumberArgument_Arg( period.End.Minute ) ) ) );
        }

        public static DateSet ConvertPeriod( DateTimePeriod period )
        {
            // Both ends are reduced to year, month, day, hour and minute before building the
            // exclusive Gregorian range, so seconds are dropped.
            return DateElement.CreateDateGregExclusive( ISODateString.DP_YMDTHM( period.Start.Year, period.Start.Month, period.Start.Day,
                                                                                 period.Start.Hour, period.Start.Minute ),
                                                        ISODateString.DP_YMDTHM( period.End.Year, period.End.Month, period.End.Day,
                                                                                 period.End.Hour, period.End.Minute ) );
        }

        public static DateSet ConvertPeriod( ShiftWeekPeriod period )
        {
            // Starts on Start's calendar date (time of day dropped) and applies a week element
            // built from NumberOfWeeks as a week-count duration and SelectedWeek as its number
            // argument.
            var start = new DateSetStarting( DateElement.CreateDateGreg( ISODateString.DP_YMD( period.Start.Year, period.Start.Month, period.Start.Day ) ),
                                             DateElement.CreateWeek( ISODurationString.DP_PW( period.NumberOfWeeks ), NumberArgument.CreateNumberArgument_Arg( period.SelectedWeek ) ) );
            return start;
        }

        public static DateSet ConvertPeriod( NamedPeriod period )
        {
            // The nested PeriodSet is resolved through Convert, so ResolvedPeriods is null both
            // when no PeriodSet exists and when that set has no Periods.
            return new DateSetNamed
            {
                Name = period.Name,
                Id = IdentifierTransformations.ToInternalId( period.Id ),
                ResolvedPeriods = period.PeriodSet != null ? Convert( period.PeriodSet ) : null,
            };
        }
    }
}
