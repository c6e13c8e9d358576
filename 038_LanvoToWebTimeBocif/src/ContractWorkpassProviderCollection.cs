/*
 * Builds contract workpass providers for one resource membership and keeps the providers handed
 * back to it in a list. The Create overloads mostly pass the constructor's intervals, added
 * intervals, named date set provider and account balance provider into a new
 * ContractWorkpassProvider, so those providers share the same list instances. Creating a provider
 * does not store it. Callers put providers in through Add or AddRange, may reorder them with Sort,
 * and read them through Items or List.
 */
using System.Collections.Generic;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
    public class ContractWorkpassProviderCollection : IContractWorkpassProviderCreator, IContractWorkpasProviderCollection
    {
        private int resourceMembershipId;
        /// <summary>
        /// These lists are passed on to providers as the same instances, and the collection makes
        /// no copy of them.
        /// </summary>
        private List<EffectiveScheduleInterval> intervals;
        private List<EffectiveScheduleInterval> addedIntervals;
        private INamedDateSetProvider dateSetProvider;
        private IAccountBalanceProvider accountBalanceProvider;
        /// <summary>
        /// Starts empty and is filled only through Add and AddRange.
        /// </summary>
        private List<ContractWorkpassProvider> workpassProviders;

        public ContractWorkpassProviderCollection(int resourceMembershipId, List<EffectiveScheduleInterval> intervals, List<EffectiveScheduleInterval> addedIntervals, INamedDateSetProvider dateSetProvider, IAccountBalanceProvider accountBalanceProvider)
        {
            this.resourceMembershipId = resourceMembershipId;
            this.intervals = intervals;
            this.addedIntervals = addedIntervals;
            this.dateSetProvider = dateSetProvider;
            this.accountBalanceProvider = accountBalanceProvider;
            workpassProviders = new List<ContractWorkpassProvider>();
        }

        public int ResourceMembershipId {
            get { return resourceMembershipId; }
        }

        /// <summary>
        /// Same as passing isBorderInterval false, so the interval object is left untouched.
        /// </summary>
        public IContractWorkpassProvider CreateContractWorkpassProvider(EffectiveScheduleInterval interval)
        {
            return CreateContractWorkpassProvider(false, interval);
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(bool isBorderInterval, EffectiveScheduleInterval interval)
        {
            // For a border interval without a membership id, this collection's id is written onto
            // the caller's interval object before the provider is built. An id that is already
            // present is kept, and non-border intervals are never changed.
            if (isBorderInterval) {
                if (!interval.ResourceMembershipId.HasValue) {
                    interval.ResourceMembershipId = resourceMembershipId;
                }
            }

            var provider = new ContractWorkpassProvider(isBorderInterval, interval, intervals, addedIntervals, dateSetProvider, accountBalanceProvider);

            return provider;
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(LanvoTo.Contracts.Registration registration)
        {
            var provider = new ContractWorkpassProvider(registration, intervals, addedIntervals, dateSetProvider, accountBalanceProvider, resourceMembershipId);

            return provider;
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(LanvoTo.Contracts.AccountTransaction transaction)
        {
            var provider = new ContractWorkpassProvider(transaction, intervals, addedIntervals, dateSetProvider, accountBalanceProvider, resourceMembershipId);

            return provider;
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(System.DateTime accountDate)
        {
            var provider = new ContractWorkpassProvider(accountDate, intervals, addedIntervals, dateSetProvider, accountBalanceProvider, resourceMembershipId);

            return provider;
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(System.DateTime accountDate, bool isEmptyWorkday)
        {
            // Unlike the other overloads, this one passes neither interval list, and it hands over
            // the membership id and the two providers in a different argument order.
            var provider = new ContractWorkpassProvider(accountDate, isEmptyWorkday, resourceMembershipId, accountBalanceProvider, dateSetProvider);

            return provider;
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(System.DateTime accountDate, int deviantResourceMembershipId)
        {
            // Builds the provider for a membership id other than this collection's, and passes
            // null in place of the account balance provider.
            var provider = new ContractWorkpassProvider(accountDate, intervals, addedIntervals, dateSetProvider, null, deviantResourceMembershipId);

            return provider;
        }

        public IContractWorkpassProvider CreateContractWorkpassProvider(LanvoTo.Contracts.ActivityProgress activityProgressTimeAmount)
        {
            var provider = new ContractWorkpassProvider(activityProgressTimeAmount, intervals, addedIntervals, dateSetProvider, accountBalanceProvider, resourceMembershipId);

            return provider;
        }

        /// <summary>
        /// Returns the live internal list, not a copy, so edits made through it change what Items
        /// yields.
        /// </summary>
        public List<ContractWorkpassProvider> List {
            get { return workpassProviders; }
        }

        public IEnumerable<IContractWorkpassProvider> Items {
            get {
                // Enumerates the live list lazily, so adding to the collection while a caller is
                // still iterating makes List<T>'s enumerator throw InvalidOperationException.
                foreach (var p in workpassProviders) {
                    yield return p;
                }
            }
        }

        public void Add(IContractWorkpassProvider item)
        {
            workpassProviders.Add(item as ContractWorkpassProvider);
        }

        public void AddRange(IEnumerable<IContractWorkpassProvider> items)
        {
            foreach (var i in items) {
                Add(i);
            }
        }

        public void Sort(IComparer<IContractWorkpassProvider> comparer)
        {
            // Sorts in place with List<T>.Sort, which is not stable, so providers the comparer
            // rates as equal may end up in any order.
            workpassProviders.Sort((a, b) => comparer.Compare(a, b));
        }
        
    }
}
