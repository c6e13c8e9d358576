/*
 * Orders workpass providers by resource membership id, then by From.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Contracts {
    public class IContractWorkpassProviderComparer : IComparer<IContractWorkpassProvider> {

        public int Compare(IContractWorkpassProvider x, IContractWorkpassProvider y) {
            // Example: ids 1 and 2 put id 1 first whatever the From times; with equal ids, From
            // 07:00 sorts before 08:00.
            if(x.ResourceMemberShipId == y.ResourceMemberShipId) {
                return x.From.CompareTo(y.From);
            } else {
                return x.ResourceMemberShipId.CompareTo(y.ResourceMemberShipId);
            }
        }
    }
}
