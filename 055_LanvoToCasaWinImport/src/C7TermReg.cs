/*
 * Loads every row of c7termreg through C7Base and indexes each one as a C7TermRegRow in three
 * ways: in a TerminalGroupCollection, under each group name the row lists, and by terminal number.
 * The constructor sets the query and dataset name for the base class, and rows then arrive through
 * Add(DataRow). Enumeration returns each terminal once from the terminal-number index, even when
 * it belongs to several groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class C7TermReg : C7Base, System.Collections.Generic.IEnumerable<C7TermRegRow>
    {
        /// <summary>
        /// Terminals indexed by group.
        /// Dictionary<GroupNumber, List<C7TermRegRow>>
        /// 
        /// One terminal can be represented in several different groups.
        /// </summary>
        private Dictionary<String, List<C7TermRegRow>> terminalListByGroup;

        /// <summary>
        /// Terminals identified by terminal number.
        /// </summary>
        private Dictionary<String, C7TermRegRow> terminalList;

        private TerminalGroupCollection terminalGroupCollection;

        public C7TermReg(IMaster master, String connectionString) : base(master, connectionString)
        {
            this.CommandText =
                "select * " +
                "from c7termreg";
            this.DateSetName = "C7TERMREG";

            this.terminalListByGroup = new Dictionary<string, List<C7TermRegRow>>();
            this.terminalList = new Dictionary<string, C7TermRegRow>();
            this.terminalGroupCollection = new TerminalGroupCollection();
        }

        /// <summary>
        /// Wraps the raw row and routes it through the typed Add, so both entry points fill the
        /// same three indexes.
        /// </summary>
        public override void Add(DataRow row)
        {
            this.Add(new C7TermRegRow(row));
        }

        public void Add(C7TermRegRow row)
        {
            // Updated first; if terminalList.Add below throws on a duplicate Termnum, the row
            // stays in both group indexes but not in terminalList.
            this.terminalGroupCollection.Add(row);

            foreach ( String groupName in row.TermGrupps )
            {
                // A group's list is created the first time any row names that group.
                if ( !terminalListByGroup.ContainsKey(groupName) )
                    terminalListByGroup.Add(groupName, new List<C7TermRegRow>());

                terminalListByGroup[groupName].Add(row);
            }

            // Dictionary.Add rejects a duplicate terminal number with ArgumentException instead of
            // replacing the earlier row.
            terminalList.Add(row.Termnum, row);
        }

        ///
        /// <summary>
        /// Get the group keys of the terminal groups.
        /// 
        /// NOTE: Can not be used to do optimized search. Iterates through all
        /// the group keys.
        /// </summary>
        public IEnumerator<TerminalGroupKey> GetGroupKeys()
        {
            // Deferred: the collection's keys are read only when the caller starts iterating.
            // EnumerateGroupKeys yields the same sequence as an IEnumerable.
            foreach ( TerminalGroupKey key in this.terminalGroupCollection.Keys() )
                yield return key;
        }

        public IEnumerable<TerminalGroupKey> EnumerateGroupKeys()
        {
            foreach ( TerminalGroupKey key in this.terminalGroupCollection.Keys() )
                yield return key;
        }

        public List<C7TermRegRow> GetTerminalsByKey(TerminalGroupKey key)
        {
            return this.terminalGroupCollection[key];
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers alter the index
        /// itself.
        /// </summary>
        public Dictionary<String, List<C7TermRegRow>> TerminalListByGroup
        {
            get { return terminalListByGroup; }
        }

        public Dictionary<string, C7TermRegRow> TerminalList
        {
            get { return terminalList; }
        }

        #region IEnumerable<C7TermRegRow> Members

        /// <summary>
        /// Order follows the dictionary's values, with one entry per terminal number.
        /// </summary>
        public IEnumerator<C7TermRegRow> GetEnumerator()
        {
            return this.terminalList.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
