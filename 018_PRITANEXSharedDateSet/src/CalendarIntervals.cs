using System;

namespace PRITANEX.Shared.DateSet
{
    [Serializable]
    public class Week : TimeInterval
    {
        public Week() { }

        /// <summary>
        /// create a repeating Week time interval
        /// </summary>
        /// <param name="argument">number of weeks</param>
        public Week(string argument)
            : base(false, new TSTimeSpan(1, 0, 0, 0, 0), false, null)
        {
            ProcessSingleArgument(argument);
        }

        /// <summary>
        /// create a cycled Week time interval, e.g. ("P3W", "1") is the first week of every three
        /// </summary>
        /// <param name="cycleLen">ISO 8601 duration of the cycle</param>
        /// <param name="argument">single week, comma seperated list of weeks, or range</param>
        public Week(string cycleLen, string argument)
            : base(false, new TSTimeSpan(1, 0, 0, 0, 0), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Week"; } }
    }

    [Serializable]
    public class Month : TimeInterval
    {
        public Month() { }

        public Month(string argument)
            : base(false, new TSTimeSpan(0, 1, 0, 0, 0, 0), false, null)
        {
            ProcessSingleArgument(argument);
        }

        public Month(string cycleLen, string argument)
            : base(false, new TSTimeSpan(0, 1, 0, 0, 0, 0), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Month"; } }
    }

    [Serializable]
    public class Year : TimeInterval
    {
        public Year() { }

        public Year(string argument)
            : base(false, new TSTimeSpan(1, 0, 0, 0, 0, 0), false, null)
        {
            ProcessSingleArgument(argument);
        }

        public Year(string cycleLen, string argument)
            : base(false, new TSTimeSpan(1, 0, 0, 0, 0, 0), true, new ParseIso8601Duration(cycleLen).TsTimeSpan)
        {
            ParseNumberList pN = new ParseNumberList(argument);
            argumentIntervalList = pN.MatchList;
        }

        public override string Name { get { return "Year"; } }
    }
}
