/*
 * Wraps an account as a selectable item that keeps only the group text, account name, internal
 * integer id and a unit kind. Create walks the groups lazily, so items are built only while its
 * result is enumerated, and any ArgumentException from the constructor surfaces at that point. The
 * unit kind decides both IsTimeAccount and which account type GetAccount rebuilds. Equality and
 * hashing rest on the integer id alone, so two items for the same account match even when they sit
 * under different groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class AccountSelectorModelItem : ViewModel
    {
        private string group;
        private string name;
        private int accountId;
        private AccountUnit unit;
        /// <summary>
        /// Groups are ordered by Name, and groups with null Items are skipped. Within each group,
        /// three-month-average accounts are dropped and the rest are ordered by name, so groups "B"
        /// and "A" yield all of A's accounts first. A null sequence yields nothing.
        /// </summary>
        public static IEnumerable<AccountSelectorModelItem> Create(ViewModel parent, IEnumerable<AccountGroup> accountGroups)
        {
            if (accountGroups != null)
            {
                foreach (AccountGroup group in from @group in accountGroups
                                               orderby @group.Name
                                               where @group.Items != null
                                               select @group)
                {
                    foreach (Account account in from a in @group.Items
                                                where a.StandardType != StandardAccountType.ThreeMonthAverage
                                                orderby a.Name
                                                select a)
                    {
                        yield return new AccountSelectorModelItem(parent, group, account);
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// When group is null the account's own Group text is used instead. Throws
        /// ArgumentException for any account that is neither a unit account nor a time account with
        /// minute (the server names it Interval) or day resolution.
        /// </summary>
        public AccountSelectorModelItem(ViewModel parent, AccountGroup group, Account account)
            : base(parent)
        {
            if (group != null)
                this.group = group.Name;
            else
                this.group = account.Group;

            this.name = account.Name;
            // Requires the id to resolve to an internal int; .Value throws
            // InvalidOperationException when it does not.
            this.accountId = account.Id.ToInternalInt().Value;

            if (account is UnitAccount)
                this.unit = AccountUnit.Units;
            else if (account is TimeAccount && (((TimeAccount)account).Resolution == TimeAccountResolution.Minute || ((TimeAccount)account).Resolution == TimeAccountResolution.Interval))
                this.unit = AccountUnit.Time;
            else if (account is TimeAccount && ((TimeAccount)account).Resolution == TimeAccountResolution.Day)
                this.unit = AccountUnit.Days;
            else
                throw new ArgumentException("Invalid account unit.");
        }

        /// <summary>
        /// Builds a new reference object that carries only the id, not the name or group. Time and
        /// Days both give a TimeAccount, so the resolution is not carried back.
        /// </summary>
        public Account GetAccount()
        {
            switch (this.unit)
            {
                case AccountUnit.Time:
                case AccountUnit.Days:
                    return new TimeAccount
                    {
                        Id = this.accountId.ToIdentifierArray()
                    };

                case AccountUnit.Units:
                    return new UnitAccount
                    {
                        Id = this.accountId.ToIdentifierArray()
                    };

                default:
                    throw new NotSupportedException();
            }
        }

        public bool IsTimeAccount
        {
            get { return this.unit == AccountUnit.Time || this.unit == AccountUnit.Days; }
        }

        /// <summary>
        /// Gets the id as an Int.
        /// </summary>
        public int Id
        {
            get { return this.accountId; }
        }

        public override string ToString()
        {
            return this.group + " - " + this.name;
        }

        public override bool Equals(object obj)
        {
            return obj is AccountSelectorModelItem && ((AccountSelectorModelItem)obj).accountId == this.accountId;
        }

        /// <summary>
        /// Returns the id itself, which matches Equals, since Equals compares ids only.
        /// </summary>
        public override int GetHashCode()
        {
            return this.accountId;
        }
    }
}
