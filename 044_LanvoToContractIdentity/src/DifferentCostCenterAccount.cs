/*
 * Serializable record holding a nullable dummyId and a nullable account reference.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class DifferentCostCenterAccount
    {
        public int? dummyId;

        public Nullable<int> accountId;
    }
}
