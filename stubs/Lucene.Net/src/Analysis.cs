// Stand-in for Lucene.Net 2.x analysis (Analyzer, TokenStream, Tokenizer, Token), run inside Lucene.Net 4.8's analysis chain.
extern alias lucene48;
using System.IO;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Analysis
{
    /// <summary>
    /// Unlike the 2.x Token, this one has no type and no position increment, so every token reaches
    /// 4.8 at the default increment of one.
    /// </summary>
    public class Token
    {
        readonly string text;
        readonly int start, end;

        public Token(string text, int start, int end)
        {
            this.text = text;
            this.start = start;
            this.end = end;
        }

        public string TermText() { return text; }
        public int StartOffset() { return start; }
        public int EndOffset() { return end; }
    }

    /// <summary>The 2.x pull model: Next gives the next token, or null at the end.</summary>
    public abstract class TokenStream
    {
        /// <summary>
        /// Only Next is here; the 2.x TokenStream also has Reset and Close.
        /// </summary>
        public abstract Token Next();
    }

    public abstract class Tokenizer : TokenStream
    {
    }

    public abstract class Analyzer
    {
        public abstract TokenStream TokenStream(string fieldName, TextReader reader);

        /// <summary>This analyzer as a Lucene.Net 4.8 analyzer.</summary>
        internal L.Analysis.Analyzer ToAnalyzer()
        {
            return new Adapter(this);
        }

        sealed class Adapter : L.Analysis.Analyzer
        {
            readonly Analyzer analyzer;

            public Adapter(Analyzer analyzer) { this.analyzer = analyzer; }

            protected override L.Analysis.TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
            {
                return new L.Analysis.TokenStreamComponents(new AdaptedTokenizer(analyzer, fieldName, reader));
            }
        }

        /// <summary>Pulls the 2.x tokens on each IncrementToken and hands over their text and offsets.</summary>
        sealed class AdaptedTokenizer : L.Analysis.Tokenizer
        {
            readonly Analyzer analyzer;
            readonly string fieldName;
            readonly L.Analysis.TokenAttributes.ICharTermAttribute term;
            readonly L.Analysis.TokenAttributes.IOffsetAttribute offset;
            TokenStream stream;

            public AdaptedTokenizer(Analyzer analyzer, string fieldName, TextReader reader) : base(reader)
            {
                this.analyzer = analyzer;
                this.fieldName = fieldName;
                term = AddAttribute<L.Analysis.TokenAttributes.ICharTermAttribute>();
                offset = AddAttribute<L.Analysis.TokenAttributes.IOffsetAttribute>();
            }

            public override void Reset()
            {
                base.Reset();
                stream = analyzer.TokenStream(fieldName, m_input);
            }

            public override bool IncrementToken()
            {
                ClearAttributes();
                Token token = stream.Next();
                if (token == null)
                    return false;
                term.SetEmpty().Append(token.TermText());
                offset.SetOffset(CorrectOffset(token.StartOffset()), CorrectOffset(token.EndOffset()));
                return true;
            }
        }
    }
}
