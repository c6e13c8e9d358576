/*
 * Collects registration reason groups keyed by CodeType and exports them as Bocif contract reason
 * groups. C7TermByte fills one instance while reading terminal rows. AddGroup creates a group and
 * records its C7 group name, SetGroupName renames a group, AddGroupReason adds reasons by
 * position, and AddAccount attaches account keys to existing reasons. Groups can be found by
 * CodeType or by C7 group name. ContractReasonGroups converts each group and its reasons into
 * Bocif objects and marks the group as defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.CasaWin.Import;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class C7RegistrationReasonGroupCollection
    {
        /// <summary>
        /// Numbers groups in the order AddGroup is called, starting at 1; each group's Position
        /// comes from here.
        /// </summary>
        int groupPosition;
        Dictionary<CodeType, C7RegistrationReasonGroup> groups;

        IMaster master;

        public C7RegistrationReasonGroupCollection(IMaster master)
        {
            this.master = master;

            this.groupPosition = 1;
            this.groups = new Dictionary<CodeType, C7RegistrationReasonGroup>();
            this.mapC7GrpTyp2C7Grp = new Dictionary<CodeType, string>();
        }

        Dictionary<CodeType, string> mapC7GrpTyp2C7Grp;

        public void MapC7GrpTyp2Grp(CodeType codeType, string group)
        {
            // Dictionary.Add throws ArgumentException if the code type is already mapped.
            mapC7GrpTyp2C7Grp.Add(codeType, group);
        }

        public string GrpType(CodeType codeType)
        {
            // Formats the enum's integer value with at least two digits, so 2 gives "02" and 12
            // gives "12".
            return ((int)codeType).ToString("00");
        }

        public string GroupName(CodeType codeType)
        {
            switch (codeType)
            {
                case CodeType.Absence_Day:
                    return "Frånvaro dag";
                case CodeType.Absence_PartDay:
                    return "Frånvaro del av dag";
                case CodeType.Attendance:
                    return "Närvaro";
                case CodeType.Change_DayPlan:
                    return "Byt dagplan";
                case CodeType.OverTime:
                    return "Övertid";
                case CodeType.Supplemental:
                    return "Tillägg";
                default:
                    // Any CodeType without a name above throws.
                    throw new Exception("Unsupported CodeType in C7KontoRow.");
            }
        }

        public string GroupText(CodeType codeType)
        {
            return GroupName(codeType);
        }


        public string GrpType2Grp(CodeType codeType)
        {
            // Throws KeyNotFoundException for a code type that AddGroup never saw.
            return mapC7GrpTyp2C7Grp[codeType];
        }

        public C7RegistrationReasonGroup GetRegistrationReasonGroup(string group)
        {
            // Searches the groups one by one by C7Group and returns the first match in dictionary
            // order. If nothing matches it throws a general Exception, which also stops
            // AddAccount.
            foreach (C7RegistrationReasonGroup item in groups.Values)
            {
                if (item.C7Group.Equals(group))
                {
                    return item;
                }
            }

            throw new Exception("Group not found");
        }

        public C7RegistrationReasonGroup GetRegistrationReasonGroup(CodeType codeType)
        {
            return groups[codeType];
        }

        public bool ContainsGroup(CodeType codeType)
        {
            if (groups.ContainsKey(codeType))
            {
                return true;
            }
            return false;
        }

        public void AddGroup(CodeType codeType, string name, string text, int position, bool positionDefined, string grp)
        {
            C7RegistrationReasonGroup group =
                new C7RegistrationReasonGroup
                {
                   Name = name,
                    Text = text,
                    C7Group = grp,
                    Position = groupPosition++
                };

            // A code type added twice throws here, before the name map is touched, so groups and
            // mapC7GrpTyp2C7Grp stay in step.
            groups.Add(codeType, group);

            MapC7GrpTyp2Grp(codeType, grp);
        }

        public void SetGroupName(CodeType codeType, string name, string text)
        {
            if (!groups.ContainsKey(codeType))
                throw new KeyNotFoundException("Group not defined.");

            C7RegistrationReasonGroup group = GetRegistrationReasonGroup(codeType);

            group.Name = name;
            group.Text = text;
        }

        public void AddGroupReason(CodeType codeType, string code, int position, bool positionDefined, string description, string text)
        {
            // Reasons, like renames, need their group to exist already; C7TermByte's row order
            // creates groups first.
            if (!groups.ContainsKey(codeType))
                throw new KeyNotFoundException("Group not defined.");

            C7RegistrationReasonGroup group = GetRegistrationReasonGroup(codeType);

            C7RegistrationReason reason = 
                new C7RegistrationReason 
                {
                    Code = code,
                    Position = position,
                    Description = description,
                    Text = text,
                    Group = group
            };

            // The group rejects a repeated position with ArgumentException and updates its next
            // position and code counters.
            group.Add(reason);
        }

        public void AddAccount(string account, string ftg, string avtal, string groupName, int position)
        {
            C7RegistrationReasonGroup group = GetRegistrationReasonGroup(groupName);

            // An account can only point at a reason already added at that position; otherwise the
            // mapping is logged and dropped.
            if (!group.list.ContainsKey(position))
            {
                master.log(new LogObject(String.Format("Account {0} for ftg {1} and avtal {2} in group {3} with position {4} is missing in group list.", account, ftg, avtal, groupName, position)));
                return;
            }



            C7RegistrationReason regReason = group.list[position];

            KeyRegistrationReason key = new KeyRegistrationReason(ftg, avtal, account);
            group.Add(key, regReason);
        }

        #region BOCIF
        public ContractReasonGroup[] ContractReasonGroups()
        {
            List<ContractReasonGroup> result = new List<ContractReasonGroup>();

            ContractReasonGroup c7contractReasonGroup;
            RegistrationReasonGroup registrationReasonGroup;

            foreach (C7RegistrationReasonGroup group in groups.Values)
            {
                c7contractReasonGroup = new ContractReasonGroup();

                registrationReasonGroup = new RegistrationReasonGroup();
                registrationReasonGroup.Id = new Identifier[0];

                // Only the first export of a group carries its text, position and reasons. Once
                // IsDefined is set, later calls return the group with its name only.
                if (group.IsDefined)
                {
                    registrationReasonGroup.Name = group.Name;
                }
                else
                {
                    group.IsDefined = true;
                    registrationReasonGroup.Name = group.Name;
                    registrationReasonGroup.Text = group.Name;
                    c7contractReasonGroup.Position = group.Position;
                    c7contractReasonGroup.PositionSpecified = true;

                    List<RegistrationReason> regReasonList = new List<RegistrationReason>();

                    foreach (C7RegistrationReason registrationReason in group.list.Values)
                    {
                        // Each reason keeps its code, description, text, position and usage; its
                        // Id is set to an empty array.
                        RegistrationReason regReason = new RegistrationReason
                        {
                            Code = registrationReason.Code,
                            Description = registrationReason.Description,
                            Position = registrationReason.Position,
                            Text = registrationReason.Text,
                            Usage = registrationReason.RegistrationUsage,
                            PositionSpecified = true,
                            UsageSpecified = true,
                            Id = new Identifier[0]
                        };
                        
                        regReasonList.Add(regReason);

                    }

                    registrationReasonGroup.Reason = regReasonList.ToArray();
                }

                c7contractReasonGroup.ReasonGroup = registrationReasonGroup;
                result.Add(c7contractReasonGroup);
            }

            return result.ToArray();
        }

        #endregion BOCIF
    }

    
    /// <summary>
    /// Thrown by C7RegistrationReasonGroup.GetRegistrationReason when no exact or wildcard account
    /// key matches.
    /// </summary>
    public class AccountMissingException : System.ApplicationException
    {
        public AccountMissingException(string message)
            : base(message)
        {
        }
    }
}
