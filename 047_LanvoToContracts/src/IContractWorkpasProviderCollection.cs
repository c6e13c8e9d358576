/*
 * Declares the provider collection that contract steps fill and order: single and bulk adds,
 * sorting with a supplied comparer, and the resource membership id the collection carries.
 */
using System.Collections.Generic;

namespace LanvoTo.Contracts {
    public interface IContractWorkpasProviderCollection {

        IEnumerable<IContractWorkpassProvider> Items { get; }

        void Add(IContractWorkpassProvider item);

        void AddRange(IEnumerable<IContractWorkpassProvider> items);
    
        void Sort(IComparer<IContractWorkpassProvider> comparer);

        int ResourceMembershipId { get; }
    }
}
