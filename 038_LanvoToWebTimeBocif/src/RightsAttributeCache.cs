/*
 * Maps each RightsAttribute enum member to the id of the role attribute row with the same name, in
 * both directions, so callers can filter by id without joining that table. One lazily built shared
 * instance loads all rows in a transaction, inserts a row for every member not yet stored, and
 * commits. After that both maps cover every enum member.
 */
using System.Collections.Generic;
using System;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Creates and caches all rights attributes and there OID.
    /// Should be used whenever you have to filter on attributes and don't want to do a join with the roleattribute table!
    /// </summary>
    public class RightsAttributeCache
    {
        /// <summary>
        /// Set by the static constructor to the largest enum value plus one, so it can size arrays
        /// indexed by (int)attribute. For members valued 0, 1 and 5 it is 6.
        /// </summary>
        static int attributeCount;
        static RightsAttributeCache singleton;
        static object singletonLock = new object();

        static RightsAttributeCache()
        {
            foreach (RightsAttribute attribute in Enum.GetValues(typeof(RightsAttribute)))
            {
                if ((int)attribute > attributeCount) attributeCount = (int)attribute;
            }
            attributeCount++;
        }

        public static int AttributeCount
        {
            get
            {
                return attributeCount;
            }
        }

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once built, and the second test
        /// inside the lock stops two threads that both saw null from loading twice.
        /// </summary>
        public static RightsAttributeCache Create()
        {
            if (singleton == null)
            {
                lock (singletonLock)
                {
                    if (singleton == null) singleton = new RightsAttributeCache();
                }
            }
            return singleton;
        }

        Dictionary<int, RightsAttribute> idToAttribute = new Dictionary<int, RightsAttribute>();
        /// <summary>
        /// The static constructor has already run when this initializer executes, so attributeCount
        /// is set. Slots for unused enum values stay 0.
        /// </summary>
        int[] attributeToId = new int[attributeCount];

        RightsAttributeCache()
        { 
            CreateAttributes();
        }

        void CreateAttributes()
        {
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                var attributeTable = RoleAttribute.Op.WithLock(TableLock.TryRead);
                var otherAttributes = QueryContext.Entities.Load(attributeTable.Id | attributeTable.Name, d => new { Id = (int)d[0], Name = (string)d[1] } );
                bool[] seen = new bool[attributeCount];
                foreach (var at in otherAttributes)
                {
                    // Only rows whose name exactly matches a member name count. Other rows are
                    // ignored. If two rows share a name, both ids map to the member and the later
                    // one wins in attributeToId.
                    if (Enum.IsDefined(typeof(RightsAttribute), at.Name))
                    {
                        var myAtt = (RightsAttribute)Enum.Parse(typeof(RightsAttribute), at.Name);
                        idToAttribute[at.Id] = myAtt;
                        attributeToId[(int)myAtt] = at.Id;
                        seen[(int)myAtt] = true;
                    }
                }
                // Any member with no row yet gets a new row, so GetIdFromAttribute never sees an
                // unfilled member.
                foreach (RightsAttribute attribute in Enum.GetValues(typeof(RightsAttribute)))
                {
                    if (!seen[(int)attribute])
                    {
                        var att = QueryContext.Entities.RoleAttribute.New();
                        att.Name = attribute.ToString();
                        att.Save();
                        idToAttribute[(int)att.Id] = attribute;
                        attributeToId[(int)attribute] = (int)att.Id;
                    }
                }
                QueryContext.Entities.Database.Commit();
            }
        }

        /// <summary>
        /// An id with no matching row throws KeyNotFoundException. Check it first with IsDefined.
        /// </summary>
        public RightsAttribute GetAttributeFromId(int id)
        {
            return idToAttribute[id];
        }

        public int GetIdFromAttribute(RightsAttribute attribute)
        {
            return attributeToId[(int)attribute];
        }

        public bool IsDefined(int id)
        {
            return idToAttribute.ContainsKey(id);   
        }
    }
}
