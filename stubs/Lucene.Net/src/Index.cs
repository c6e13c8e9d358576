// Stand-in for Lucene.Net 2.x indexing (IndexWriter on a folder path, Term), writing a Lucene.Net 4.8 index.
extern alias lucene48;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Index
{
    public class Term
    {
        internal readonly L.Index.Term term;

        public Term(string field, string text) { term = new L.Index.Term(field, text); }
    }

    /// <summary>
    /// The default codec, with each field's terms written as one block of the terms dictionary: under
    /// Mono, Lucene.Net 4.8 writes a terms index over nested blocks that its seeks then miss (terms
    /// sharing a prefix with 25 or more others are not found). The index stays readable by the default codec.
    /// </summary>
    sealed class OneBlockCodec : L.Codecs.Lucene46.Lucene46Codec
    {
        static readonly L.Codecs.PostingsFormat postings = new L.Codecs.Lucene41.Lucene41PostingsFormat(1 << 29, int.MaxValue);

        public override L.Codecs.PostingsFormat GetPostingsFormatForField(string field) { return postings; }
    }

    public class IndexWriter
    {
        readonly L.Store.Directory directory;
        readonly L.Index.IndexWriter writer;

        /// <summary>create: a new index replaces one already in the folder.</summary>
        public IndexWriter(string path, Analyzer analyzer, bool create)
        {
            directory = L.Store.FSDirectory.Open(path);
            L.Index.IndexWriterConfig config = new L.Index.IndexWriterConfig(L.Util.LuceneVersion.LUCENE_48, analyzer.ToAnalyzer());
            config.OpenMode = create ? L.Index.OpenMode.CREATE : L.Index.OpenMode.CREATE_OR_APPEND;
            config.Codec = new OneBlockCodec();
            writer = new L.Index.IndexWriter(directory, config);
        }

        public void AddDocument(Document document) { writer.AddDocument(document.document); }

        public void Commit() { writer.Commit(); }

        public void Optimize() { writer.ForceMerge(1); }

        public void Close()
        {
            writer.Dispose();
            directory.Dispose();
        }
    }
}
