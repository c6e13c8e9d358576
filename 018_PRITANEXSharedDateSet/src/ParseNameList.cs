/*
 * Parses an argument that selects entries from a fixed name list, numbered consecutively from
 * numberFirstEntry, into NameEntry items. It accepts a list of valid numbers, a numeric range, a
 * list of names or a range of names, with commas or bars between list items; ranges may wrap past
 * the last entry back to the first. Each list item becomes a NameEntry with count 1, and a range
 * becomes one NameEntry at its start holding the number of entries it covers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PRITANEX.Shared.DateSet
{
	/// <summary>
	/// Summary description for ParseNameList.
	/// </summary>
	public class ParseNameList
	{
		private List<IntervalEntry> matchList;

		private Dictionary<string, int> nameToNo;
		private Dictionary<int, string> noToName;

		private string[] nameList;
		private int numberFirstEntry;

		public ParseNameList(string argument, string[] nameList)
			: this(argument, nameList, 0)
		{
		}
		public ParseNameList(
			string argument, string[] nameList, int numberFirstEntry)
		{
			nameToNo = new Dictionary<string, int>();
			noToName = new Dictionary<int, string>();

			this.nameList = nameList;
			this.numberFirstEntry = numberFirstEntry;
			int no = numberFirstEntry;
			foreach (string name in nameList)
			{
				// Both maps are filled together so a number and its name translate either way; a
				// duplicate name makes Dictionary.Add throw.
				noToName.Add(no, name);
				nameToNo.Add(name, no++);
			}

			matchList = new List<IntervalEntry>();
			Parse(argument);
		}

		public List<IntervalEntry> MatchList
		{
			get { return matchList; }
		}

		public bool IsNoValid(int no)
		{
			// Valid numbers form the half-open range from numberFirstEntry up to numberFirstEntry
			// + count. For example, starting from 1 with 12 names gives 1 to 12.
			if (no >= numberFirstEntry && no < (numberFirstEntry+nameToNo.Count))
			{
				return true;
			}
			return false;
		}

		private void Parse(string argument)
		{
			try
			{
				argument = argument.Replace(',', '|');

				string patternWeekDay = "";
				string patternWeekDayNo = "";
				bool isFirstEntry = true;
				foreach (string name in nameList)
				{
					if (isFirstEntry)
					{
						patternWeekDay += name;
					}
					else
					{
						patternWeekDay += "|" + name;
					}
					isFirstEntry = false;
				}
				// The number alternative lists exactly the valid numbers, so the number-list form
				// rejects any other number at the regex stage.
				foreach (string name in nameList)
				{
					int no = nameToNo[name];
					if (patternWeekDayNo.Length == 0)
					{
						patternWeekDayNo += no;
					}
					else
					{
						patternWeekDayNo += "|" + no;
					}
				}
				// In this class "/" marks an inclusive range and "//" an exclusive one.
				string patternNo = @"-?\d{1,3}";

				// group: Inclusive
				// group:	- From
				// group:	- To
				// group: Exclusive
				// group:	- From
				// group:	- To
				string patternDelimiter =
					@"^(?'Inclusive'(?'From'" + patternNo
					+ ")/(?'To'" + patternNo + "))|(?'Exclusive'(?'From'"
					+ patternNo + ")//(?'To'" + patternNo + "))$";

				// group: Inclusive
				// group:	- From
				// group:	- To
				// group: Exclusive
				// group:	- From
				// group:	- To
				string patternDelimiterName =
					@"^(?'Inclusive'(?'From'\w+)/(?'To'\w+))|(?'Exclusive'(?'From'\w+)//(?'To'\w+))$";

				string patternNameList =
					@"^\s*(?'First'" + patternWeekDay
					+ @")\s*((?:\|\s*)(?'Next'" + patternWeekDay + @")\s*)*$";

				string patternNoList =
					@"^\s*(?'First'" + patternWeekDayNo
					+ @")\s*((?:\|\s*)(?'Next'" + patternWeekDayNo + @")\s*)*$";

				Match matchNameList = Regex.Match(argument, patternNameList);
				Match matchDelimiterName =
					Regex.Match(argument, patternDelimiterName);

				Match matchDelimiter = Regex.Match(argument, patternDelimiter);
				Match matchNoList = Regex.Match(argument, patternNoList);

				// Order matters here. Numeric forms are tried before name forms because \w+ in the
				// name-range pattern also matches digits, so "3/5" would otherwise be looked up as
				// names and throw KeyNotFoundException. When no form matches, matchList stays
				// empty.
				if (matchNoList.Success)
				{
					string tmpFirst = matchNoList.Groups["First"].Value;
					int no = int.Parse(tmpFirst);
					string name = noToName[no];
					if (!IsNoValid(no))
					{
						throw new ArgumentException("ParseNameList");
					}
					else
					{
						matchList.Add(new NameEntry(name, no, 1));
					}
					for (int i = 0; i < matchNoList.Groups["Next"].Captures.Count;
					     i++)
					{
						string next =
							matchNoList.Groups["Next"].Captures[i].Value;
						no = int.Parse(next);
						name = noToName[no];
						if (!IsNoValid(no))
						{
							throw new ArgumentException("ParseNameList");
						}
						else
						{
							matchList.Add(new NameEntry(name, no, 1));
						}
					}
				}
				else if (matchDelimiter.Success)
				{
					bool isIncusive =
						matchDelimiter.Groups["Inclusive"].Success;
					string tmpFrom = matchDelimiter.Groups["From"].Value;
					string tmpTo = matchDelimiter.Groups["To"].Value;
					int noFrom = int.Parse(tmpFrom);
					int noTo = int.Parse(tmpTo);
					if (!IsNoValid(noFrom) || !IsNoValid(noTo))
					{
						throw new ArgumentOutOfRangeException("ParseNameList");
					}

					string nameFrom = noToName[noFrom];
					string nameTo = noToName[noTo];

					// The count wraps past the end. With 12 entries numbered from 1, 11/2 gives 12
					// - 11 + 2 = 3, plus one for inclusive = 4 entries (11, 12, 1, 2).
					int cnt =
						noFrom <= noTo
						? (noTo - noFrom)
						: (nameToNo.Count - noFrom + noTo);
					if (isIncusive)
					{
						++cnt;
					}
					matchList.Add(new NameEntry(nameFrom, noFrom, cnt));
				}
				else if (matchNameList.Success)
				{
					string tmpFirst = matchNameList.Groups["First"].Value;
					matchList.Add(
						new NameEntry(
							tmpFirst, nameToNo[tmpFirst], 1));
					for (int i = 0;
					     i < matchNameList.Groups["Next"].Captures.Count; i++)
					{
						string next =
							matchNameList.Groups["Next"].Captures[i].Value;
						matchList.Add(
							new NameEntry(
								next,
								nameToNo[next],
								1));
					}
				}
				else if (matchDelimiterName.Success)
				{
					bool isIncusive =
						matchDelimiterName.Groups["Inclusive"].Success;
					string t0 = matchDelimiterName.Groups["From"].Value;
					string t1 = matchDelimiterName.Groups["To"].Value;
					// An unknown name in a name range makes the dictionary indexer throw
					// KeyNotFoundException.
					int rd0 = nameToNo[t0];
					int rd1 = nameToNo[t1];
					int res = rd0 <= rd1 ? (rd1 - rd0) : (nameToNo.Count - rd0 + rd1);
					if (isIncusive)
					{
						res++;
					}
					matchList.Add(new NameEntry(t0, nameToNo[t0], res));
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
