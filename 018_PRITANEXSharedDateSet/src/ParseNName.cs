/*
 * Parses an argument into IntervalEntry items for a list of names numbered from 1. It accepts
 * three forms: ordinals joined to a name (a signed number of up to three digits followed by one of
 * the names), an interval of two numbers, or a plain list of numbers, with commas or vertical bars
 * separating list items. Name-ordinal items become NameEntry records carrying the ordinal and the
 * name's number; the other forms become IntervalEntry(start, count). With moduloFlag set,
 * intervals may wrap around modulo.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseNumberOrName.
	/// </summary>
	public class ParseNName
	{
		private List<IntervalEntry> matchList;
		private string validNamesPattern;
		private Dictionary<string, int> nameToNo;

		private bool moduloFlag;
		private int modulo;

		public ParseNName(string argument, string[] nameList)
			: this(argument, nameList, false, 0)
		{
		}
		public ParseNName(
			string argument, string[] nameList, bool moduloFlag,
			int modulo)
		{
			this.moduloFlag = moduloFlag;
			this.modulo = modulo;
			matchList = new List<IntervalEntry>();
			validNamesPattern = string.Empty;
			int i = 1;
			nameToNo = new Dictionary<string, int>();
			foreach (string name in nameList)
			{
				// Numbers start at 1 in list order; a duplicate name makes Dictionary.Add throw.
				nameToNo.Add(name, i++);
				if (validNamesPattern == string.Empty)
				{
					validNamesPattern = name;
				}
				else
				{
					validNamesPattern += "|" + name;
				}
			}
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
				// Commas become bars so that both separators are matched by the same list
				// patterns.
				argument = argument.Replace(',', '|');

				string patternNo = @"-?\d{1,3}";
				string patternNthList =
					"^(?'NameOrder'" +
					@"\s*(?'First'-?\d{1,3}(" + validNamesPattern + "))" +
					@"((?:\s*\|" +
					@"\s*)(?'Next'-?\d{1,3}(" + validNamesPattern + ")))*" +
					")$" +
					@"|^(?'Interval'" +
						@"(?'Inclusive'(?'From'" + patternNo + ")/" +
						@"(?'To'" + patternNo + "))|" +
						@"(?'Exclusive'(?'From'" + patternNo + ")//" +
						@"(?'To'" + patternNo + "))" +
					")$" +
					@"|^(?'NumberList'" +
					@"\s*(?'First'" + patternNo + @")" +
					@"\s*((?:\|\s*)(?'Next'" + patternNo + @")\s*)*" +
					")$";

				Match matchNthList = Regex.Match(argument, patternNthList);
				// If no form matches, matchList stays empty and no exception is thrown.
				if (matchNthList.Success)
				{
					if (matchNthList.Groups["NameOrder"].Success)
					{
						String first = matchNthList.Groups["First"].Value;
						// Each captured item is split again into its number and its name. \w+
						// takes the whole rest of the item, which the outer pattern has already
						// limited to a listed name, so the dictionary lookup finds it.
						String patternNameOrder =
							"^(?'Number'-?\\d{1,3})(?'Name'\\w+)$";
						Match match = Regex.Match(first, patternNameOrder);
						if (match.Success)
						{
							string tmpNo = match.Groups["Number"].Value;
							string sName = match.Groups["Name"].Value;
							int no = int.Parse(tmpNo);
							matchList.Add(
								new NameEntry(sName, no, nameToNo[sName], 1));
						}

						for (int i = 0;
						     i < matchNthList.Groups["Next"].Captures.Count;
						     i++)
						{
							string next =
								matchNthList.Groups["Next"].Captures[i].Value;
							match = Regex.Match(next, patternNameOrder);
							if (match.Success)
							{
								string tmpNo =
									match.Groups["Number"].Value;
								string sName =
									match.Groups["Name"].Value;
								int no = int.Parse(tmpNo);
								matchList.Add(
									new NameEntry(
										sName,
										no,
										nameToNo[sName],
										1));
							}
						}
					}
					else if (matchNthList.Groups["Interval"].Success)
					{
						// Numbers: 1/5
						bool isIncusive =
							matchNthList.Groups["Inclusive"].Success;
						string tmpFrom = matchNthList.Groups["From"].Value;
						string tmpTo = matchNthList.Groups["To"].Value;
						// The inclusive "a/b" and the exclusive "a//b" differ only in the +1
						// further down.
						int d0 = int.Parse(tmpFrom);
						int d1 = int.Parse(tmpTo);
						if (d1 < d0 && !moduloFlag)
						{
							throw new ParseNumberListException(
								"The first value has to be lesser than or equal to the second value.");
						}

						int cnt;
						// This is the wrapping count. With modulo 7, 6/2 gives 7 - 6 + 2 = 3, plus
						// one for inclusive = 4 (6, 7, 1, 2). Without modulo, 2/5 gives 5 - 2 + 1
						// = 4.
						if (moduloFlag)
						{
							cnt = d0 <= d1
							      ? (d1 - d0)
							      : (modulo - d0 + d1);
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
					else if (matchNthList.Groups["NumberList"].Success)
					{
						string tmpFirst = matchNthList.Groups["First"].Value;
						int no = int.Parse(tmpFirst);
						matchList.Add(new IntervalEntry(no, 1));
						for (int i = 0;
						     i < matchNthList.Groups["Next"].Captures.Count; i++)
						{
							string next =
								matchNthList.Groups["Next"].Captures[i].Value;
							no = int.Parse(next);
							// With moduloFlag set, a following number above modulo throws;
							// negative numbers pass this check.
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
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
