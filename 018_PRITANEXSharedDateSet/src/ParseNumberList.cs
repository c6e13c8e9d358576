/*
 * Parses a numeric argument into IntervalEntry items. It accepts either a list of numbers
 * separated by commas or bars, where each number becomes an entry of count 1, or a single range,
 * which becomes one entry holding its start and count. With moduloFlag set, a range may wrap past
 * modulo back to low numbers, and list items after the first must not exceed modulo.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseNumberList.
	/// </summary>
	public class ParseNumberList
	{
		private List<IntervalEntry> matchList;

		private bool moduloFlag;
		private int modulo;

		public ParseNumberList(string argument)
			: this(argument, false, 0)
		{
		}

		public ParseNumberList(string argument, bool moduloFlag, int modulo)
		{
			matchList = new List<IntervalEntry>();
			this.moduloFlag = moduloFlag;
			this.modulo = modulo;
			Parse(argument);
		}

		public List<IntervalEntry> MatchList
		{
			get { return matchList; }
		}

		private void Parse(string argument)
		{
			try
			{
				argument = argument.Replace(',', '|');

				// The range separators come from ParseIso8601: "//" marks an inclusive range and
				// "/" an exclusive one, the reverse of ParseNName and ParseNameList.
				string patternNo = @"-?\d{1,3}";

				// group: Inclusive
				// group:	- From
				// group:	- To
				// group: Exclusive
				// group:	- From
				// group:	- To
				string patternDelimiter =
					"^(?'Inclusive'(?'From'" + patternNo
					+ ")" + ParseIso8601.SeparatorInclusive + "(?'To'"
					+ patternNo + "))|(?'Exclusive'(?'From'"
					+ patternNo + ")" + ParseIso8601.SeparatorExclusive + "(?'To'" + patternNo
					+ "))$";

				string patternNoList =
					@"^\s*(?'First'" + patternNo + @")\s*((?:\|\s*)(?'Next'"
					+ patternNo + @")\s*)*$";

				Match matchNoList = Regex.Match(argument, patternNoList);

				Match matchDelimiter = Regex.Match(argument, patternDelimiter);
				// The list form is tested first; when neither form matches, matchList stays empty
				// and no exception is thrown.
				if (matchNoList.Success)
				{
					string tmpFirst = matchNoList.Groups["First"].Value;
					int no = int.Parse(tmpFirst);
					matchList.Add(new IntervalEntry(no, 1));
					for (int i = 0;
					     i < matchNoList.Groups["Next"].Captures.Count; i++)
					{
						string next =
							matchNoList.Groups["Next"].Captures[i].Value;
						no = int.Parse(next);
						if (!moduloFlag || no <= modulo)
						{
							matchList.Add(new IntervalEntry(no, 1));
						}
						else
						{
							throw new ParseNumberListException(
								"Argument out of range exception.");
						}
					}
				}
				else if (matchDelimiter.Success)
				{
					bool isIncusive =
						matchDelimiter.Groups["Inclusive"].Success;
					string tmpFrom = matchDelimiter.Groups["From"].Value;
					string tmpTo = matchDelimiter.Groups["To"].Value;
					int d0 = int.Parse(tmpFrom);
					int d1 = int.Parse(tmpTo);
					if (d1 < d0 && !moduloFlag)
					{
						throw new ParseNumberListException(
							"The first value has to be lesser or equal to second value.");
					}
					int cnt;
					if (moduloFlag)
					{
						// For example, with modulo 24, 22//2 gives 24 - 22 + 2 = 4, plus one for
						// the inclusive separator = 5. Without moduloFlag, 3/7 gives 4.
						cnt = d0 <= d1 ? (d1 - d0) : (modulo - d0 + d1);
					}
					else
					{
						cnt = d1 - d0;
					}
					if (isIncusive)
					{
						++cnt;
					}
					matchList.Add(new IntervalEntry(d0, cnt));
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
