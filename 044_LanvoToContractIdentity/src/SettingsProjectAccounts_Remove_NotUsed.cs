/*
 * Serializable set of three interval storage flags plus a ProjectAccount list, the same members
 * that IdentityContractConfiguration carries directly.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class SettingsProjectAccounts_Remove_NotUsed
    {
        public bool StoreIntervalWithAllAccounts;
        public bool StoreIntervalWithAllAccountsInAccountList;
        public bool StoreIntervalWithAllAccountsButAccountsInAccountList;
        public ProjectAccount[] accountList;
    }
}
