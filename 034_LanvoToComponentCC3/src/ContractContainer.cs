/*
 * Collects contracts, merges their registration reason groups, and builds the terminal function
 * list (TermFuncListAck) from them. Call order matters: add contracts first, then
 * CreateReasonGroups, then optionally VerifyReasonGroups, then CreateTermFuncList. After that,
 * reasons can be looked up by "groupIndex|position" keys and group functions by group index. Group
 * indexes are assigned in the order the reason-group dictionary enumerates its values.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using LanvoTo.Entities;
using LanvoTo.Component.CC3.FrameTypes;
using PRITANEX.Logger;
using Contract = LanvoTo.WebTime.Bocif.Contract;
using RegistrationReason = LanvoTo.WebTime.Bocif.RegistrationReason;

namespace LanvoTo.Component.CC3
{
    public class ContractContainer
    {
        List<Contract> _contractList;
        /// <summary>
        /// Keyed by the group's internal id. When several contracts share a group, the first one
        /// seen is kept.
        /// </summary>
        Dictionary<int, RegistrationReasonGroup> _reasonGroupDictionary;
        Dictionary<int, RegistrationReasonGroupFunction> _group2Function;
        /// <summary>
        /// Keys have the form "groupIndex|position", for example "2|5" for position 5 in the second
        /// group.
        /// </summary>
        Dictionary<string, RegistrationReason> _registrationReasonDictionary;

        /// <summary>
        /// Stays null until CreateTermFuncList runs.
        /// </summary>
        TermFuncListAck termFuncListAck;

        public ContractContainer()
        {
            _contractList = new List<Contract>();
            _reasonGroupDictionary = new Dictionary<int, RegistrationReasonGroup>();
            _registrationReasonDictionary = new Dictionary<string, RegistrationReason>();
        }

        public void AddContract(Contract contract)
        {
            _contractList.Add(contract);
        }

        /// <summary>
        /// Stores only the Contract of each group, in array order.
        /// </summary>
        public void AddContractRange(TerminalContractGroup[] groups)
        {
            foreach (TerminalContractGroup c in groups)
            {
                _contractList.Add(c.Contract);
            }
        }

        /// <summary>
        /// Verifies that the three specific groups don't appear more often than allowed.
        /// </summary>
        /// <returns></returns>
        public bool VerifyReasonGroups()
        {
            // Budgets allow at most two Start groups and one each of Stop and Project. A third
            // Start group drives start to -1 and returns false. Groups with any other function are
            // not counted.
            int start = 2;
            int stop = 1;
            int project = 1;

            foreach (RegistrationReasonGroup group in _reasonGroupDictionary.Values)
            {
                switch (group.Function)
                {
                    case RegistrationReasonGroupFunction.Start:
                        if (--start < 0)
                            return false;
                        break;
                    case RegistrationReasonGroupFunction.Stop:
                        if (--stop < 0)
                            return false;
                        break;
                    case RegistrationReasonGroupFunction.Project:
                        if (--project < 0)
                            return false;
                        break;
                }
            }
            return true;
        }

        public void CreateReasonGroups()
        {
            foreach (Contract contract in _contractList)
            {
                foreach (ContractReasonGroup reasonGroup in contract.RegistrationReasons)
                {
                    // The id is converted twice. Only the first group with a given id is stored.
                    if (!_reasonGroupDictionary.ContainsKey(reasonGroup.ReasonGroup.Id.ToInternalId().Value))
                    {
                        _reasonGroupDictionary.Add(reasonGroup.ReasonGroup.Id.ToInternalId().Value, reasonGroup.ReasonGroup);
                    }
                }
            }
        }

        public void CreateTermFuncList()
        {
            termFuncListAck = new TermFuncListAck();

            // Rebuilt on every call. The reason dictionary is not cleared, so a second call meets
            // its earlier keys as duplicates.
            _group2Function = new Dictionary<int, RegistrationReasonGroupFunction>();

            // One-based. The index advances for every group, including groups that get no header
            // entry.
            int groupIndex = 1;
            foreach (RegistrationReasonGroup reasonGroup in _reasonGroupDictionary.Values)
            {

                // Groups with reasons get a header entry at position 1, marked as GroupHeader,
                // with no date prompts.
                if (reasonGroup.Reason.Length > 0)
                {
                    TermFuncEntryAck entry = new TermFuncEntryAck
                    {
                        C7FRON = 0,
                        C7TO = 0,
                        C7GRP = (byte)groupIndex,
                        C7POS = 1,
                        C7TYP = (byte)AllowedEntries.GroupHeader
                    };

                    entry.SetText(reasonGroup.Text);

                    termFuncListAck.list.Add(entry);

                    _group2Function.Add(groupIndex, reasonGroup.Function);

                }

                foreach (RegistrationReason reason in reasonGroup.Reason)
                {
                    // Reasons whose usage is neither Mobile nor Both produce no entry and no
                    // dictionary key.
                    if (reason.Usage == RegistrationUsage.Mobile || reason.Usage == RegistrationUsage.Both)
                    {
                        // C7FRON is 1 for From or FromTo prompts; C7TO is 1 only for FromTo.
                        TermFuncEntryAck reasonEntry = new TermFuncEntryAck
                        {
                            C7FRON = reason.DatePrompt == RegistrationDatePrompt.From || reason.DatePrompt == RegistrationDatePrompt.FromTo ? (byte)(1) : (byte)(0),
                            C7TO = reason.DatePrompt == RegistrationDatePrompt.FromTo ? (byte)(1) : (byte)(0),
                            C7GRP = (byte)groupIndex,
                            C7POS = (byte)(reason.Position),
                            C7TYP = (byte)AllowedEntries.Reasons,
                        };

                        reasonEntry.SetText(reason.Text);

                        termFuncListAck.list.Add(reasonEntry);

                        // The entry is already in the list at this point. Only the dictionary
                        // keeps just the first reason for a given key.
                        if (_registrationReasonDictionary.ContainsKey(groupIndex.ToString() + "|" + reason.Position))
                        {
                            _logger.Warn("Duplicate Registration reason position(" + reason.Position + ") for " + reason.Text + ", Registration reason not added to terminal.");
                            continue;
                        }

                        _registrationReasonDictionary.Add(groupIndex.ToString() + "|" + reason.Position, reason);
                    }
                }
                groupIndex++;
            }
            // Counts headers and reason entries together, stored as a ushort.
            termFuncListAck.nrOfEntries = (ushort)(termFuncListAck.list.Count);
        }

        public TermFuncListAck TermFuncList { get { return termFuncListAck; } }
        /// <summary>
        /// A static logger named "cc3", shared by all instances.
        /// </summary>
        public static PRITANEX.Logger.Log _logger = LogHandler.CreateLogger("cc3");

        /// <summary>
        /// Returns null when the key is unknown.
        /// </summary>
        public RegistrationReason GetRegistrationReason(string key)
        {
            if (_registrationReasonDictionary.ContainsKey(key))
            {
                return _registrationReasonDictionary[key];
            }

            return null;
        }

        /// <summary>
        /// Returns the reason's Id array, or null when the key is unknown.
        /// </summary>
        public Identifier[] GetReasonId(string key)
        {
            if (_registrationReasonDictionary.ContainsKey(key))
            {
                return _registrationReasonDictionary[key].Id;
            }

            return null;
        }

        /// <summary>
        /// Throws if the index never got a header. Before CreateTermFuncList the map is null.
        /// </summary>
        public RegistrationReasonGroupFunction GetFunction(int groupIndex)
        {
            return _group2Function[groupIndex];
        }

        /// <summary>
        /// The constructor assigns the dictionary and no member resets it, so this always reports
        /// true.
        /// </summary>
        public bool IsRegistrationDictionaryInitialized
        {
            get
            {
                return _registrationReasonDictionary != null;
            }
        }
    }
}
