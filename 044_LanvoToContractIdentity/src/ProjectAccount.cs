/*
 * Serializable project account row: nullable dummyId plus nullable account reference.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class ProjectAccount
    {
        public int? dummyId;

        public Nullable<int> accountId;
    }
}
