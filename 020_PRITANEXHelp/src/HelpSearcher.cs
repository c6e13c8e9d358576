/*
 * Builds a Lucene index over HTML help files and searches it, exposing its state as
 * change-notifying properties for data binding. Reindex runs on a thread-pool worker. It breaks
 * each document's title, keywords and content into words with a word breaker and a stemmer, writes
 * the index, and then opens a new searcher. SearchResults turns SearchText into a query the first
 * time it is enumerated after the text changes, keeps up to 50 top hits, and yields one
 * HelpDocument per hit. Setting SearchText drops the kept hits, and Reindex closes the current
 * searcher, so nothing is yielded until indexing finishes. When Dispatcher is set, it is used to
 * clear IsIndexing at the end of indexing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Globalization;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;

namespace PRITANEX.Help
{
    public class HelpSearcher : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// This is a relative path, so the index is written and read relative to the process's
        /// current directory.
        /// </summary>
        static string indexFilename = "help.idx";
        static LanguageFactory languageFactory = new LanguageFactory();
        /// <summary>
        /// The Locale setter replaces this value. The index analyzer reads the locale only when
        /// Reindex runs, so changing it afterwards makes queries break and stem words differently
        /// from the index until the next reindex.
        /// </summary>
        string locale = "sv-se";
        /// <summary>
        /// For each stem of a query word, full-text queries add one SHOULD clause per entry in this
        /// array.
        /// </summary>
        static string[] fields = { "title", "keyword", "content" };

        #endregion /* Fields */

        #region Constructor

        public HelpSearcher()
        {
            InitializeWordbreaker();
        }

        private void InitializeWordbreaker()
        {
            // This breaker is used only for parsing queries; indexing uses the breaker inside
            // AdvancedAnalyzer.
            this.wordbreaker = languageFactory.GetWordBreaker(new CultureInfo(this.locale));
        }

        #endregion /* Constructor */

        #region Construction

        /// <summary>
        /// Advanced analyzer for local/stemming search 
        /// </summary>
        class AdvancedAnalyzer : Analyzer
        {
            private static LanguageFactory languageFactory = new LanguageFactory();
            private WordBreaker breaker;
            private Stemmer stemmer;

            /// <summary>
            /// The stemmer is created only when stem is true; otherwise tokens are just broken and
            /// lowercased.
            /// </summary>
            public AdvancedAnalyzer(string locale, bool stem)
            {
                this.breaker = languageFactory.GetWordBreaker(new CultureInfo(locale));
                if (stem)
                    this.stemmer = languageFactory.GetStemmer(new CultureInfo(locale));
            }

            /// <summary>
            /// fieldName is ignored, so title, keyword and content all go through the same chain.
            /// Filename is stored without indexing, so it is never analyzed.
            /// </summary>
            public override TokenStream TokenStream(string fieldName, TextReader reader)
            {
                TokenStream result = new WordBreakerTokenizer(reader, this.breaker);

                if (this.stemmer != null)
                    result = new StemmerTokanizer(result, this.stemmer);

                return result;
            }
        }

        /// <summary>
        /// Creates tokens from WordBreaker 
        /// </summary>
        class WordBreakerTokenizer : Tokenizer
        {
            private IEnumerator<BrokenWord> wordEnumerator = null;

            public WordBreakerTokenizer(TextReader reader, WordBreaker breaker)
            {
                // The whole text is read into memory at once. Empty or null text leaves the
                // enumerator null, so Next returns null on the first call.
                string fulltext = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(fulltext))
                {
                    IEnumerable<BrokenWord> broken = breaker.BreakText(fulltext);
                    this.wordEnumerator = broken.GetEnumerator();
                }
            }

            public override Token Next()
            {
                if (this.wordEnumerator == null)
                    return null;

                if (this.wordEnumerator.MoveNext())
                {
                    BrokenWord word = this.wordEnumerator.Current;
                    // Lowercasing keeps index terms in step with the lowercased words that
                    // ParseFullTextQuery stems. A word at position 4 with length 5 gets offsets 4
                    // to 9.
                    return new Token(word.Text.ToLower(),word.Position, word.Position+word.Length);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Tokenizer for stemming filter
        /// </summary>
        class StemmerTokanizer : Tokenizer
        {
            TokenStream stream;
            Stemmer stemmer;
            /// <summary>
            /// This is the input token being expanded; currentEnumerator walks its stems.
            /// </summary>
            Token currentToken;
            IEnumerator<StemmedWord> currentEnumerator;

            public StemmerTokanizer(TokenStream stream, Stemmer stemmer)
            {
                this.stream = stream;
                this.stemmer = stemmer;
            }

            /// <summary>
            /// Each input token becomes one output token per stem, and every one of them keeps the
            /// input token's offsets. For example, a word with two stems yields two tokens at the
            /// same offsets before the next input token is pulled. A word with no stems is dropped:
            /// its enumerator is empty, both fields are reset, and the loop moves on.
            /// </summary>
            public override Token Next()
            {
                while (true)
                {
                    if (this.currentToken == null)
                    {
                        this.currentToken = stream.Next();
                        if (this.currentToken == null)
                            return null;
                    }

                    if (this.currentEnumerator == null)
                    {
                        this.currentEnumerator = this.stemmer.StemWord(this.currentToken.TermText()).GetEnumerator();
                    }

                    if (this.currentEnumerator.MoveNext())
                    {
                        StemmedWord word = this.currentEnumerator.Current;
                        return new Token(word.Text, this.currentToken.StartOffset(), this.currentToken.EndOffset());
                    }

                    // Clearing both fields makes the next pass read a fresh input token from the
                    // wrapped stream.
                    this.currentEnumerator = null;
                    this.currentToken = null;
                }
            }
        }

        #endregion /* Construction */

        #region Parameters

        /// <summary>
        /// Action dispatch on UI thread - (address binding issue) 
        /// </summary>
        Action<ThreadStart> dispatcher;

        /// <summary>
        /// The setter only stores the action. Reindex calls it with a ThreadStart when indexing
        /// ends, so the IsIndexing change and its event happen on whatever thread the action
        /// chooses.
        /// </summary>
        public Action<ThreadStart> Dispatcher
        {
            get { return this.dispatcher; }
            set
            {
                this.dispatcher = value;
                this.RaisePropertyChangedEvent("Dispatcher");
            }
        }
        
        /// <summary>
        /// Document base to crawl 
        /// </summary>
        string documentBase;

        /// <summary>
        /// Text to search for
        /// </summary>
        string searchText;

        /// <summary>
        /// Is the indexer running? 
        /// </summary>
        bool isIndexing;

        /// <summary>
        /// Search instance
        /// </summary>
        Searcher searcher;

        /// <summary>
        /// Search resultset
        /// </summary>
        TopDocs topDocs;

        /// <summary>
        /// Do we have any search result?
        /// </summary>
        bool hasResults;

        /// <summary>
        /// Wordbreaker
        /// </summary>
        WordBreaker wordbreaker;

        /// <summary>
        /// Text to search for 
        /// </summary>
        public string SearchText {
            get { return this.searchText; }
            set {
                this.searchText = value;
                // Clearing the cached hits makes the next enumeration of SearchResults search
                // again. The SearchResults notification tells bindings to re-read it.
                this.topDocs = null;                
                this.RaisePropertyChangedEvent("SearchText","SearchResults");
            }
        }

        /// <summary>
        /// Locale to use for parsing 
        /// </summary>
        public string Locale{
            get{return this.locale;}
            set{
                this.locale = value;
                // Only the query word breaker is rebuilt; the existing index keeps the tokens of
                // the locale it was built with.
                this.InitializeWordbreaker();
                this.RaisePropertyChangedEvent("Locale");
            }
        }

        /// <summary>
        /// HTML document source 
        /// </summary>
        public string DocumentBase
        {
            get { return this.documentBase; }
            set
            {
                this.documentBase = value;
                this.RaisePropertyChangedEvent("DocumentBase");
            }
        }

        /// <summary>
        /// Indexing in progress 
        /// </summary>
        public bool IsIndexing
        {
            get { return this.isIndexing; }
            set
            {
                this.isIndexing = value;
                this.RaisePropertyChangedEvent("IsIndexing");
            }
        }

        /// <summary>
        /// Do we have any search results? 
        /// </summary>
        public bool HasResults
        {
            get { return this.hasResults; }
            set
            {
                // SearchResults assigns this property on every enumeration, so the event is raised
                // only on a real change.
                if(this.hasResults != value)
                {
                    this.hasResults = value;
                    this.RaisePropertyChangedEvent("HasResults");
                }
            }
        }

        /// <summary>
        /// Search matched results  
        /// </summary>
        public IEnumerable<HelpDocument> SearchResults
        {
            // This is an iterator body, so it runs only when enumerated and repeats on each
            // enumeration. The searcher is null before the first successful Reindex and while
            // reindexing, and in that case HasResults becomes false and nothing is yielded.
            get
            {
                if (this.searcher != null && !string.IsNullOrEmpty(this.searchText))
                {
                    if (this.topDocs == null)
                    {
                        // create query
                        // perform search

                        try
                        {
                            // If parsing or searching throws, topDocs stays null, no results are
                            // yielded, and the search is tried again on the next enumeration.
                            Query query = this.ParseQuery(this.searchText);
                            // With no filter, this returns at most the 50 highest-scoring hits.
                            this.topDocs = this.searcher.Search(query, null, 50);
                        }
                        catch
                        {
                            // looks like we could not perform query / search - let's do nothing at the moment
                        }
                    }

                    this.HasResults = (this.topDocs != null && this.topDocs.scoreDocs.Length > 0);


                    if (this.HasResults)
                    {
                        for (int i = 0; i < this.topDocs.scoreDocs.Length; ++i)
                        {
                            // Loads the stored fields. Content is not stored, so only filename,
                            // title and keyword can be read back.
                            Document document = this.searcher.Doc(this.topDocs.scoreDocs[i].doc);

                            yield return new HelpDocument
                            {
                                Score = this.topDocs.scoreDocs[i].score,
                                Filename = document.Get("filename"),
                                Title = document.Get("title"),
                                Keyword = document.Get("keyword")
                            };
                        }

                    }
                }
                else
                {
                    this.HasResults = false;
                }

                yield break;
            }
        }

        #endregion /* Parameters */

        #region Query

        /// <summary>
        /// Parse Query
        /// </summary>
        Query ParseQuery(string text)
        {
            // The prefix check is case-sensitive, so "Keyword:x" is parsed as full text.
            if (!string.IsNullOrEmpty(text) && text.StartsWith("keyword:"))
                return this.ParseKeywordQuery(text);
            else
                return this.ParseFullTextQuery(text);
        }

        /// <summary>
        /// Parse full text query
        /// </summary>
        Query ParseFullTextQuery(string text)
        {
            // Each broken word is lowercased and stemmed as at indexing, and one of its stems must
            // match in at least one field. For example, "save file" becomes
            // (title:save OR keyword:save OR content:save) AND (the same for file). Text with no
            // words gives an empty query.
            IEnumerable<BrokenWord> words = this.wordbreaker.BreakText(text);

            BooleanQuery allQuery = new BooleanQuery(); 
            // The stemmer is taken from the current Locale each time, so queries follow any locale
            // change made after indexing.
            Stemmer stemmer = languageFactory.GetStemmer(new CultureInfo(this.locale));

            foreach (BrokenWord word in words)
            {
                BooleanQuery anyQuery = new BooleanQuery();
                bool hasStem = false;

                foreach (StemmedWord stem in stemmer.StemWord(word.Text.ToLower()))
                {
                    hasStem = true;
                    for (int i = 0; i < fields.Length; ++i)
                        anyQuery.Add(new TermQuery(new Term(fields[i], stem.Text)), BooleanClause.Occur.SHOULD);
                }
                // A word whose stemmer yields no stems adds no clause at all, rather than a clause
                // that can never match.
                if (hasStem)
                    allQuery.Add(anyQuery, BooleanClause.Occur.MUST);
            }

            return allQuery;
        }

        /// <summary>
        /// Parse keyword query such ash "keyword:identifier"
        /// </summary>
        Query ParseKeywordQuery(string text)
        {
            // The text after the first colon is used as it is, without breaking, lowercasing or
            // stemming. It matches only when it equals an indexed keyword term exactly; for
            // example, "keyword:save" looks up the term save.
            string keyword = text.Substring(text.IndexOf(':') + 1);
            return new TermQuery(new Term("keyword", keyword));
        }

        #endregion /* Query */

        #region Indexer
        
        /// <summary>
        /// Re-index documents 
        /// </summary>
        public void Reindex()
        {
            // Skips the call while indexing is in progress. IsIndexing is set on the calling
            // thread before the worker is queued.
            if (this.IsIndexing == false)
            {
                this.IsIndexing = true;

                // The old searcher is closed before the writer recreates the index. The cached
                // hits are dropped because their document numbers refer to the old index.
                if (this.searcher != null)
                {
                    this.searcher.Close();
                    this.searcher = null;
                    this.topDocs = null;
                }

                // The locale and documentBase fields are read when the worker runs, not when
                // Reindex is called.
                ThreadPool.QueueUserWorkItem((state) =>
                    {
                        try
                        {
                            // The third argument, true, creates a new index and replaces any
                            // existing one.
                            IndexWriter writer = new IndexWriter(indexFilename, new AdvancedAnalyzer(this.locale, true), true);
                            
                            try
                            {
                                // If the folder is missing, an empty index is still committed and
                                // opened. An exception while enumerating files stops the crawl,
                                // but the documents already added are still committed.
                                if(Directory.Exists(this.documentBase))
                                {
                                    foreach (string filename in FileEnumerator.FindFiles(this.documentBase, "*.html"))
                                    {
                                        IndexDocument(writer, filename);
                                    }
                                }
                            }
                            catch { }

                            // Commit writes the added documents, Optimize merges segments, and
                            // Close releases the writer before the searcher opens the index.
                            writer.Commit();
                            writer.Optimize();
                            writer.Close();

                            // create new searcher
                            this.searcher = new IndexSearcher(indexFilename);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // This runs in finally, so IsIndexing is cleared even after a failure,
                            // which lets Reindex run again.
                            if (this.dispatcher != null)
                            {
                                this.dispatcher(()=>
                                    {
                                        this.IsIndexing = false;
                                    });
                            }
                            else
                            {
                                this.IsIndexing = false;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Index a single document 
        /// </summary>
        [DebuggerNonUserCode]
        static void IndexDocument(IndexWriter indexWriter, string filename)
        {
            try
            {
                // Each file is parsed on its own, and any exception skips only that file.
                XHtmlHelpDocument document = new XHtmlHelpDocument(filename);
                Document doc = new Document();

                // The full path is stored but not indexed: it can be read from hits but cannot be
                // searched.
                doc.Add(new Field("filename", Path.GetFullPath(document.Filename), Field.Store.YES, Field.Index.NO));

                doc.Add(new Field("title", document.Title, Field.Store.YES, Field.Index.TOKENIZED));
                doc.Add(new Field("keyword", document.Keywords, Field.Store.YES, Field.Index.TOKENIZED));
                // Content is indexed but not stored, so it can be searched but is never returned
                // with hits.
                doc.Add(new Field("content", document.ContentText, Field.Store.NO, Field.Index.TOKENIZED));

                indexWriter.AddDocument(doc);
            }
            catch (Exception)
            {
            }
        }

        #endregion /* Indexer */

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises one PropertyChanged per name, in argument order, and does nothing when there are
        /// no subscribers.
        /// </summary>
        private void RaisePropertyChangedEvent(params string[] args)
        {
            if (this.PropertyChanged != null)
            {
                foreach (string arg in args)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(arg));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
