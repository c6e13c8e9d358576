/*
 * Turns a DateSet expression tree into a PeriodSet by matching the shapes of its nodes against the
 * period kinds it knows. Convert calls TryConvert first. If the tree does not match, it falls back
 * to storing the whole DateSet as XML text. TryConvert splits a top-level DateSetAnd into periods,
 * must-include and must-not-include parts. TryConvertPeriods expands each part, turning a
 * DateSetOr into one entry per branch. TryConvertPeriod then tries the period converters in a
 * fixed order, and the first match wins. Every method is static and only reads its input; nothing
 * is shared between calls.
 */
using System;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.DateSet;
using System.Xml.Serialization;
using System.IO;
namespace LanvoTo.Transformations
{
    public static class DateSetToPeriodConverter
    {
        public static PeriodSet Convert(DateSet dateSet)
        {
            PeriodSet periodSet;
            if (TryConvert(dateSet, out periodSet))
            {
                return periodSet;
            }
            
            // In the fallback, the only property assigned is CustomExpression, which holds the XML
            // form of the whole input tree.
            XmlSerializer xs = new XmlSerializer(typeof(DateSet));
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, dateSet);
            periodSet = new PeriodSet()
            {
                CustomExpression = sw.GetStringBuilder().ToString()
            };

            return periodSet;
        }

        /// <summary>
        /// Accepts these shapes: a single period or Or of periods; an And of two whose second part
        /// is either a Not (exclusions) or a plain set (inclusions); or an And of three in the
        /// fixed order periods, inclusions, Not(exclusions).
        /// </summary>
        public static bool TryConvert(DateSet dateSet, out PeriodSet periodSet)
        {
            periodSet = null;
            if (dateSet == null)
            {
                return false;
            }
            object[] periods = null;
            object[] mustInclude = null;
            object[] mustNotInclude = null;
            // Any top-level DateSetAnd is read as a combination of parts, never as a single
            // period.
            if (dateSet is DateSetAnd)
            {
                DateSetAnd and = (DateSetAnd)dateSet;
                if (and.Expressions.Count == 2)
                {
                    if (!TryConvertPeriods(and.Expressions[0], out periods))
                    {
                        return false;
                    }
                    // The Not wrapper alone decides whether the second part lists exclusions or
                    // inclusions.
                    if (and.Expressions[1] is DateSetNot)
                    {
                        if (!TryConvertPeriods(((DateSetNot)(and.Expressions[1])).Expression, out mustNotInclude))
                        {
                            return false;
                        }
                    }
                    else if (!TryConvertPeriods(and.Expressions[1], out mustInclude))
                    {
                        return false;
                    }
                }
                else if (and.Expressions.Count == 3)
                {
                    if (!TryConvertPeriods(and.Expressions[0], out periods))
                    {
                        return false;
                    }
                    if (!TryConvertPeriods(and.Expressions[1], out mustInclude))
                    {
                        return false;
                    }
                    // In the three-part form the third part must be a Not; a plain third part
                    // fails instead of being taken as more inclusions.
                    if (!(and.Expressions[2] is DateSetNot))
                    {
                        return false;
                    }
                    if (!TryConvertPeriods(((DateSetNot)(and.Expressions[2])).Expression, out mustNotInclude))
                    {
                        return false;
                    }
                }
                else
                {
                    // An And with any other number of parts, including one or four, fails.
                    return false;
                }
            }
            else
            {
                if (!TryConvertPeriods(dateSet, out periods))
                {
                    return false;
                }
            }

            // Unused parts stay null, so a lone period yields Periods with one element and null
            // MustInclude and MustNotInclude.
            periodSet = new PeriodSet()
            {
                Periods = periods,
                MustInclude = mustInclude,
                MustNotInclude = mustNotInclude
            };
            return true;
        }

        /// <summary>
        /// On failure the out array may already be allocated and partly filled, so only the return
        /// value tells success; TryConvert discards the array and leaves periodSet null.
        /// </summary>
        private static bool TryConvertPeriods(DateSet dateSet, out object[] periods)
        {
            periods = null;
            if (dateSet == null)
            {
                return false;
            }
            if (dateSet is DateSetOr)
            {
                DateSetOr or = (DateSetOr)dateSet;
                // An empty Or is rejected rather than giving an empty array.
                if (or.Expressions.Count == 0)
                {
                    return false;
                }
                periods = new object[or.Expressions.Count];
                for (int i = 0; i < or.Expressions.Count; i++)
                {
                    object period;
                    // One branch that matches no period kind fails the whole Or.
                    if (!TryConvertPeriod(or.Expressions[i], out period))
                    {
                        return false;
                    }
                    periods[i] = period;
                }
            }
            else
            {
                object period;
                if (!TryConvertPeriod(dateSet, out period))
                {
                    return false;
                }
                // A non-Or node is wrapped as a one-element array, so callers always get an array.
                periods = new object[]
                    {
                        period
                    };
            }
            return true;
        }

        /// <summary>
        /// The two exceptions tell the cases apart: the first is for no recognized shape, the
        /// second for a shape of another kind. For example, ConvertPeriod&lt;TimePeriod&gt; on a
        /// DateGreg yields a DateTimePeriod and throws the second message.
        /// </summary>
        public static T ConvertPeriod<T>(DateSet dateSet)
        {
            object period = null;
            if (!TryConvertPeriod(dateSet, out period))
            {
                throw new ArgumentException("DateSet is not valid calendar period.");
            }
            if (!(period is T))
            {
                throw new ArgumentException("DateSet is of incorrect calendar period type.");
            }
            return (T)period;
        }

        /// <summary>
        /// Order matters for DateSetStarting: the calendar form is tried first and fails when LExpr
        /// is a DateGreg, because TryParseCalendarEvent needs a YDay or MDay. Only then does the
        /// shift-week form get a chance. When nothing matches, period ends as null.
        /// </summary>
        public static bool TryConvertPeriod(DateSet dateSet, out object period)
        {
            if (TryConvertCalendarPeriod(dateSet, out period))
            {
                return true;
            }
            if (TryConvertTimePeriod(dateSet, out period))
            {
                return true;
            }
            if (TryConvertDateTimePeriod(dateSet, out period))
            {
                return true;
            }
            if (TryConvertShiftWeekPeriod(dateSet, out period))
            {
                return true;
            }
            if (TryConvertNamedPeriod(dateSet, out period))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The three node kinds give three CalendarPeriod forms: Start with End, Start with
        /// Duration, and End with Duration.
        /// </summary>
        private static bool TryConvertCalendarPeriod(DateSet dateSet, out object period)
        {
            period = null;

            CalendarEvent start = null;
            CalendarEvent end = null;
            CalendarDuration duration = null;

            if (dateSet is DateSetDuringInclusive)
            {
                DateSetDuringInclusive during = (DateSetDuringInclusive)dateSet;
                if (!TryParseCalendarEvent(during.DateSet0, out start) || !TryParseCalendarEvent(during.DateSet1, out end))
                {
                    return false;
                }
                period = new CalendarPeriod
                {
                    Start = start,
                    End = end
                };
            }
            else if (dateSet is DateSetStarting)
            {
                DateSetStarting starting = (DateSetStarting)dateSet;
                if (!TryParseCalendarEvent(starting.LExpr, out start) || !TryParseCalendarDuration(starting.RExpr, out duration))
                {
                    return false;
                }
                period = new CalendarPeriod
                {
                    Start = start,
                    Duration = duration
                };
            }
            else if (dateSet is DateSetFinishing)
            {
                DateSetFinishing finishing = (DateSetFinishing)dateSet;
                if (!TryParseCalendarEvent(finishing.LExpr, out end) || !TryParseCalendarDuration(finishing.RExpr, out duration))
                {
                    return false;
                }
                period = new CalendarPeriod
                {
                    End = end,
                    Duration = duration
                };
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts a YDay or MDay alone, or an And of exactly two parts: that day node followed by
        /// a YMonth or DateGreg. Worked example: a lone MDay with Pos -1 gives Index 1, FromEnd,
        /// interval AnyMonth.
        /// </summary>
        private static bool TryParseCalendarEvent(DateSet dateSet, out CalendarEvent calendarEvent)
        {
            calendarEvent = null;

            DateSetAnd and = dateSet as DateSetAnd;
            DateSet yOrMDay = dateSet;
            DateSet yOrMMonth = null;
            if (and != null)
            {
                if (and.Expressions.Count != 2)
                {
                    return false;
                }
                yOrMDay = and.Expressions[0];
                yOrMMonth = and.Expressions[1];
            }

            int index = 1;
            CalendarEventUnit unit;
            CalendarEventInterval interval;
            CalendarEventIndexOrder indexOrder = CalendarEventIndexOrder.FromStart;

            if (!(yOrMDay is YDay || yOrMDay is MDay))
            {
                return false;
            }
            TimeInterval yearOrMonthDay = (TimeInterval)yOrMDay;

            // Only the first argument interval is read. An empty list throws on indexing rather
            // than returning false.
            index = yearOrMonthDay.ArgumentIntervalList[0].Pos;
            if (yearOrMonthDay.ArgumentIntervalList[0].IsUnit)
            {
                unit = new CalendarEventUnit
                {
                    Item = yearOrMonthDay.ArgumentIntervalList[0].Unit
                };
            }
            else
            {
                // When the argument is not a unit, the event gets an empty CalendarEventUnit
                // rather than null.
                unit = new CalendarEventUnit();
            }

            // Without a second part, the interval is "any year" for a YDay and "any month" for an
            // MDay.
            if (yOrMMonth == null)
            {
                interval = new CalendarEventInterval
                {
                    ItemElementName = (yOrMDay is YDay ? CalendarEventType.AnyYear : CalendarEventType.AnyMonth)
                };
            }
            else if (yOrMMonth is YMonth)
            {
                interval = new CalendarEventInterval
                {
                    ItemElementName = CalendarEventType.Month,
                    Item = ((TimeInterval)(YMonth)yOrMMonth).ArgumentIntervalList[0].Pos
                };
            }
            else if (yOrMMonth is DateGreg)
            {
                // A DateGreg second part pins a concrete year, taken from the first entry of its
                // YearList.
                interval = new CalendarEventInterval
                {
                    ItemElementName = CalendarEventType.Year,
                    Item = ((DateGreg)yOrMMonth).TimeEntry.YearList[0]
                };
            }
            else
            {
                return false;
            }

            // Negative positions count from the end: -2 becomes index 2 with FromEnd ordering, while
            // non-negative values keep FromStart.
            if (index < 0)
            {
                indexOrder = CalendarEventIndexOrder.FromEnd;
                index = Math.Abs(index);
            }
            calendarEvent = new CalendarEvent
            {
                Index = index,
                IndexOrder = indexOrder,
                Unit = unit,
                Interval = interval
            };
            return true;
        }

        /// <summary>
        /// The count comes from the first argument's Pos, and the unit from the node type, checked
        /// as Day, Week, Month, then Year. For example, a Week with Pos 2 gives Unit Week and Count
        /// 2. Other TimeInterval subtypes fail.
        /// </summary>
        private static bool TryParseCalendarDuration(DateSet dateSet, out CalendarDuration calendarDuration)
        {
            calendarDuration = null;

            if (!(dateSet is TimeInterval))
            {
                return false;
            }

            TimeInterval interval = (TimeInterval)dateSet;
            int count = interval.ArgumentIntervalList[0].Pos;

            CalendarDurationUnit unit;
            if (dateSet is Day)
            {
                unit = CalendarDurationUnit.Day;
            }
            else if (dateSet is Week)
            {
                unit = CalendarDurationUnit.Week;
            }
            else if (dateSet is Month)
            {
                unit = CalendarDurationUnit.Month;
            }
            else if (dateSet is Year)
            {
                unit = CalendarDurationUnit.Year;
            }
            else
            {
                return false;
            }

            calendarDuration = new CalendarDuration
            {
                Unit = unit,
                Count = count
            };
            return true;
        }

        /// <summary>
        /// Matches a DateSetDuringExclusive whose bounds are both Ands, either [DHour, HMin] or
        /// [WDay, DHour, HMin], with both bounds of the same length. For example, start DHour 8 and
        /// HMin 30 gives 08:30 on day 1, month 1, year 1, UTC, so only the time of day carries
        /// meaning.
        /// </summary>
        private static bool TryConvertTimePeriod(DateSet dateSet, out object period)
        {
            period = null;

            DateSetDuringExclusive during = dateSet as DateSetDuringExclusive;
            if (during == null)
            {
                return false;
            }

            DateSetAnd timeStartAnd = during.DateSet0 as DateSetAnd;
            DateSetAnd timeEndAnd = during.DateSet1 as DateSetAnd;
            if ((timeStartAnd == null) || (timeEndAnd == null))
            {
                return false;
            }

            DateTime start;
            DateTime end;
            int? dayOfWeek;
            // Bounds of different lengths, such as 2 and 3, fall through to the final else and
            // fail.
            if ((timeStartAnd.Expressions.Count == 2) && (timeEndAnd.Expressions.Count == 2))
            {
                //no day of week set
                if (!(timeStartAnd.Expressions[0] is DHour) || !(timeStartAnd.Expressions[1] is HMin))
                {
                    return false;
                }
                if (!(timeEndAnd.Expressions[0] is DHour) || !(timeEndAnd.Expressions[1] is HMin))
                {
                    return false;
                }
                int startHour = ((TimeInterval)(DHour)timeStartAnd.Expressions[0]).ArgumentIntervalList[0].Pos;
                int startMinute = ((TimeInterval)(HMin)timeStartAnd.Expressions[1]).ArgumentIntervalList[0].Pos;
                int endHour = ((TimeInterval)(DHour)timeEndAnd.Expressions[0]).ArgumentIntervalList[0].Pos;
                int endMinute = ((TimeInterval)(HMin)timeEndAnd.Expressions[1]).ArgumentIntervalList[0].Pos;
                // An hour outside 0–23 or a minute outside 0–59 makes the DateTime constructor
                // throw ArgumentOutOfRangeException instead of returning false.
                start = new DateTime(1, 1, 1, startHour, startMinute, 0, DateTimeKind.Utc);
                end = new DateTime(1, 1, 1, endHour, endMinute, 0, DateTimeKind.Utc);
                dayOfWeek = null;
            }
            else if ((timeStartAnd.Expressions.Count == 3) && (timeEndAnd.Expressions.Count == 3))
            {
                //day of week set
                if (!(timeStartAnd.Expressions[0] is WDay) || !(timeStartAnd.Expressions[1] is DHour) || !(timeStartAnd.Expressions[2] is HMin))
                {
                    return false;
                }
                if (!(timeEndAnd.Expressions[0] is WDay) || !(timeEndAnd.Expressions[1] is DHour) || !(timeEndAnd.Expressions[2] is HMin))
                {
                    return false;
                }
                int startWeekDay = ((TimeInterval)(WDay)timeStartAnd.Expressions[0]).ArgumentIntervalList[0].Pos;
                int startHour = ((TimeInterval)(DHour)timeStartAnd.Expressions[1]).ArgumentIntervalList[0].Pos;
                int startMinute = ((TimeInterval)(HMin)timeStartAnd.Expressions[2]).ArgumentIntervalList[0].Pos;
                int endWeekDay = ((TimeInterval)(WDay)timeEndAnd.Expressions[0]).ArgumentIntervalList[0].Pos;
                int endHour = ((TimeInterval)(DHour)timeEndAnd.Expressions[1]).ArgumentIntervalList[0].Pos;
                int endMinute = ((TimeInterval)(HMin)timeEndAnd.Expressions[2]).ArgumentIntervalList[0].Pos;
                start = new DateTime(1, 1, 1, startHour, startMinute, 0, DateTimeKind.Utc);
                end = new DateTime(1, 1, 1, endHour, endMinute, 0, DateTimeKind.Utc);
                // Only the start bound's weekday is stored in the result.
                dayOfWeek = startWeekDay;
            }
            else
            {
                return false;
            }

            // The XmlSerializer-style Specified flag marks whether DayOfWeek is meaningful.
            // Without a weekday, DayOfWeek is 0 and the flag is false.
            period = new TimePeriod()
            {
                Start = start,
                End = end,
                DayOfWeek = dayOfWeek ?? 0,
                DayOfWeekSpecified = dayOfWeek.HasValue
            };
            return true;
        }

        private static bool TryConvertDateTimePeriod(DateSet dateSet, out object period)
        {
            period = null;

            if (dateSet is DateGreg)
            {
                DateGreg dateGreg = (DateGreg)dateSet;
                // The DateGreg's own Start and End are copied directly; no further checks are
                // made.
                period = new DateTimePeriod
                {
                    Start = dateGreg.Start,
                    End = dateGreg.End
                };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs a DateSetStarting whose LExpr is a DateGreg and whose RExpr is a Week. The result
        /// takes the DateGreg's Start, the Week's CycleLen.Week and the position of its first
        /// argument interval.
        /// </summary>
        private static bool TryConvertShiftWeekPeriod(DateSet dateSet, out object period)
        {
            period = null;

            DateSetStarting starting = dateSet as DateSetStarting;
            if (starting == null)
            {
                return false;
            }

            DateGreg start = starting.LExpr as DateGreg;
            if (start == null)
            {
                return false;
            }

            Week week = starting.RExpr as Week;
            if (week == null)
            {
                return false;
            }

            period = new ShiftWeekPeriod(start.Start, week.CycleLen.Week, week.ArgumentIntervalList[0].Pos);
            return true;
        }

        /// <summary>
        /// A DateSetNamed always converts. Its Id is wrapped into an Identifier array through
        /// ToIdentifierArray, and a null Id stays null.
        /// </summary>
        private static bool TryConvertNamedPeriod(DateSet dateSet, out object period)
        {
            if (dateSet is DateSetNamed)
            {
                DateSetNamed named = (DateSetNamed)dateSet;
                period = new NamedPeriod
                {
                    Id = named.Id != null ? named.Id.Value.ToIdentifierArray() : null,
                    Name = named.Name
                };
                return true;
            }

            period = null;
            return false;
        }
    }
}
