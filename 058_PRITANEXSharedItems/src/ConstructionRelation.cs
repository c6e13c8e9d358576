/*
 * Pairs a URI with a PredicateCollection of Relation entries. The default constructor starts with
 * an empty URI and an empty collection. The two-argument constructor keeps the given collection
 * itself, so Add and ListRelations both act on that same collection object.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
    [Serializable]
    public class ConstructionRelation
    {
        private string uri;
        private PredicateCollection predicateCollection;

        public ConstructionRelation()
        {
            predicateCollection = new PredicateCollection();
            uri = string.Empty;
        }


        public ConstructionRelation(string uri, PredicateCollection predicateCollection)
        {
            this.uri = uri;
            this.predicateCollection = predicateCollection;
        }


        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }


        public void Add(Relation rel)
        {
            predicateCollection.Add(rel);
        }


        /// <summary>
        /// Both reading and assigning go through the List of the underlying PredicateCollection, so
        /// a replacement list is also what later Add calls extend.
        /// </summary>
        public List<Relation> ListRelations
        {
            get { return predicateCollection.List; }
            set { predicateCollection.List = value; }
        }
    }
}
