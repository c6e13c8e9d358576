// Stand-in for Lucene.Net 2.x search (Query, TermQuery, BooleanQuery, Searcher, IndexSearcher on a folder path, TopDocs), run by Lucene.Net 4.8.
extern alias lucene48;
using System.Collections.Generic;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Search
{
    public abstract class Query
    {
        internal abstract L.Search.Query ToQuery();
    }

    public class TermQuery : Query
    {
        readonly Term term;

        public TermQuery(Term term) { this.term = term; }

        internal override L.Search.Query ToQuery() { return new L.Search.TermQuery(term.term); }
    }

    public class BooleanClause
    {
        public enum Occur { MUST, SHOULD, MUST_NOT }
    }

    public class BooleanQuery : Query
    {
        readonly List<KeyValuePair<Query, BooleanClause.Occur>> clauses = new List<KeyValuePair<Query, BooleanClause.Occur>>();

        public void Add(Query query, BooleanClause.Occur occur)
        {
            clauses.Add(new KeyValuePair<Query, BooleanClause.Occur>(query, occur));
        }

        internal override L.Search.Query ToQuery()
        {
            L.Search.BooleanQuery query = new L.Search.BooleanQuery();
            foreach (KeyValuePair<Query, BooleanClause.Occur> clause in clauses)
                query.Add(clause.Key.ToQuery(), clause.Value == BooleanClause.Occur.MUST ? L.Search.Occur.MUST
                    : clause.Value == BooleanClause.Occur.SHOULD ? L.Search.Occur.SHOULD : L.Search.Occur.MUST_NOT);
            return query;
        }
    }

    /// <summary>2.x filters are not carried over: callers pass null.</summary>
    public abstract class Filter
    {
    }

    public class ScoreDoc
    {
        public int doc;
        public float score;
    }

    /// <summary>
    /// The 2.x TopDocs also carries totalHits; this one has only scoreDocs.
    /// </summary>
    public class TopDocs
    {
        public ScoreDoc[] scoreDocs;
    }

    public abstract class Searcher
    {
        public abstract TopDocs Search(Query query, Filter filter, int n);
        public abstract Document Doc(int doc);
        public abstract void Close();
    }

    public class IndexSearcher : Searcher
    {
        readonly L.Store.Directory directory;
        readonly L.Index.DirectoryReader reader;
        readonly L.Search.IndexSearcher searcher;

        public IndexSearcher(string path)
        {
            directory = L.Store.FSDirectory.Open(path);
            reader = L.Index.DirectoryReader.Open(directory);
            searcher = new L.Search.IndexSearcher(reader);
        }

        /// <summary>The best n hits, highest score first.</summary>
        public override TopDocs Search(Query query, Filter filter, int n)
        {
            // The filter argument is not used, so any filter gives the same hits as null.
            L.Search.TopDocs found = searcher.Search(query.ToQuery(), n);
            TopDocs topDocs = new TopDocs { scoreDocs = new ScoreDoc[found.ScoreDocs.Length] };
            for (int i = 0; i < found.ScoreDocs.Length; i++)
                topDocs.scoreDocs[i] = new ScoreDoc { doc = found.ScoreDocs[i].Doc, score = found.ScoreDocs[i].Score };
            return topDocs;
        }

        public override Document Doc(int doc) { return new Document(searcher.Doc(doc)); }

        public override void Close()
        {
            reader.Dispose();
            directory.Dispose();
        }
    }
}
