/*
 * Holds the reasons of one registration reason group and the map from account keys to those
 * reasons. Reasons are stored by position in list, and the group tracks the next free position and
 * code so later additions can avoid existing ones. Each account key points at a reason already in
 * list. GetRegistrationReason resolves an account for a unit by trying the exact Ftg and Avtal
 * first and then falling back through wildcard keys.
 */
using System;
using System.Collections.Generic;
using LanvoTo.CasaWin.Import;

namespace LanvoTo.CasaWin.Import
{
    public class C7RegistrationReasonGroup
    {
        /// <summary>
        /// Starts false. The collection's ContractReasonGroups exports the reasons only while this
        /// is false, and then sets it.
        /// </summary>
        public bool IsDefined
        {
            get;
            set;
        }

        public string C7Group
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public int Position
        {
            get;
            set;
        }

        /// <summary>
        /// Both counters stay above the highest value added and at least equal to the number of
        /// reasons stored.
        /// </summary>
        int nextReasonCode;
        int nextReasonPosition;

        public C7RegistrationReasonGroup()
        {
            nextReasonCode = 0;
            nextReasonPosition = 0;
            list = new Dictionary<int, C7RegistrationReason>();
            account2RegistrationList = new Dictionary<KeyRegistrationReason, C7RegistrationReason>();

            IsDefined = false;
        }

        public override string ToString()
        {
            return String.Format("{0} - {1} - {2} - {3}", C7Group, Name, Text, Position);
        }

        /// <summary>
        /// Map reason position to a reason
        /// </summary>
        public Dictionary<int, C7RegistrationReason> list;

        /// <summary>
        /// Keys carry Ftg, Avtal and the trimmed, upper-cased account; the values are reasons taken
        /// from list.
        /// </summary>
        public Dictionary<KeyRegistrationReason, C7RegistrationReason> account2RegistrationList;

        public int NextReasonPosition
        {
            get { return nextReasonPosition; }
        }

        public int NextReasonCode
        {
            get { return nextReasonCode; }
        }

        /// <summary>
        /// A repeated position throws ArgumentException from list.Add before any counter changes.
        /// Example: adding positions 0 and then 5 moves nextReasonPosition to 1 and then to 6.
        /// </summary>
        public void Add(C7RegistrationReason reason)
        {
            list.Add(reason.Position, reason);

            // Make sure new position is not mapped by the old one.
            if (reason.Position >= nextReasonPosition)
            {
                nextReasonPosition = reason.Position + 1;
            }

            // Make sure that new position auto will not mapped to an old one.
            if (list.Count > nextReasonPosition)
            {
                nextReasonPosition = list.Count;
            }

            // Try to set the next reason code to the max of the code + 1
            // and the number of elements. 
            try
            {
                // A code that int.Parse rejects is caught below. The reason stays in list and the
                // position counter is already updated, but nextReasonCode keeps its old value.
                // Code "7" with two reasons stored sets it to 8.
                if (int.Parse(reason.Code) >= nextReasonCode)
                {
                    nextReasonCode = int.Parse(reason.Code) + 1;
                }

                if (list.Count > nextReasonCode)
                {
                    nextReasonCode = list.Count;
                }
            }
            catch (Exception)
            {
                Console.WriteLine("None numeric values not supported.");
            }
        }

        public void Add(KeyRegistrationReason key, C7RegistrationReason registrationReason)
        {
            // The first reason added for a key wins; a later one for the same key is only reported
            // on the console.
            if (!account2RegistrationList.ContainsKey(key))
            {
                account2RegistrationList.Add(key, registrationReason);
            }
            else
            {
                Console.WriteLine("Account {0} already in list.", key.Konto);
            }

        }

        /// <summary>
        /// Looks up by position in list and throws KeyNotFoundException when no reason is stored
        /// there.
        /// </summary>
        public C7RegistrationReason GetRegistrationReason(int overTimeIndex)
        {
            return list[overTimeIndex];
        }

        /// <summary>
        /// Stored accounts are trimmed and upper-cased, so the argument must already be in that
        /// form to match. When several keys match, the dictionary's enumeration order decides which
        /// one is returned.
        /// </summary>
        public C7RegistrationReason ReasonFromAccount(string account)
        {
            foreach (KeyRegistrationReason item in account2RegistrationList.Keys)
            {
                // Take the first one matching the given account.
                if (item.Konto.Equals(account))
                {
                    return account2RegistrationList[item];
                }
            }

            // If no account matching account is found...
            return null;
        }

        /// <summary>
        /// Keys are tried in this order: exact, then Avtal "*", then Ftg "*", then both "*". For
        /// Ftg A and Avtal B the keys tried are (A,B), (A,*), (*,B) and (*,*), and the account is
        /// normalised by the key constructor each time.
        /// </summary>
        public C7RegistrationReason GetRegistrationReason(Unit unit, string account)
        {
            KeyRegistrationReason key;

            key = new KeyRegistrationReason(unit.Key.Ftg, unit.Key.Avtal, account);
            
            if (account2RegistrationList.ContainsKey(key))
            {
                return account2RegistrationList[key];
            }

            // Try the avtal wildcard.
            key = new KeyRegistrationReason(unit.Key.Ftg, "*", account);
            
            if (account2RegistrationList.ContainsKey(key))
            {
                return account2RegistrationList[key];
            }

            // Try the ftg wildcard.
            key = new KeyRegistrationReason("*", unit.Key.Avtal, account);
            
            if (account2RegistrationList.ContainsKey(key))
            {
                return account2RegistrationList[key];
            }

            // Try the complete wildcard.
            key = new KeyRegistrationReason("*", "*", account);
            
            if (account2RegistrationList.ContainsKey(key))
            {
                return account2RegistrationList[key];
            }

            // Reached only when none of the four keys is in the map.
            throw new AccountMissingException("In account2RegistrationList.");
        }
    }
}
