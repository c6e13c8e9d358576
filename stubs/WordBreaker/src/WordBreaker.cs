// Stand-in for the word breaker/stemmer wrapper (LanguageFactory, WordBreaker, Stemmer, BrokenWord, StemmedWord): words by Lucene.Net's standard tokenizer, word forms by its Swedish Snowball stemmer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Tartarus.Snowball.Ext;
using Lucene.Net.Util;

public class BrokenWord
{
    public BrokenWord(string text, int position, int length)
    {
        Text = text;
        Position = position;
        Length = length;
    }

    public string Text { get; private set; }
    /// <summary>Character offset of the word in the text.</summary>
    public int Position { get; private set; }
    public int Length { get; private set; }
}

public class StemmedWord
{
    public StemmedWord(string text) { Text = text; }

    public string Text { get; private set; }
}

/// <summary>Hands out the breaker and stemmer of a language; only Swedish stems here.</summary>
public class LanguageFactory
{
    public WordBreaker GetWordBreaker(CultureInfo culture)
    {
        return new WordBreaker();
    }

    public Stemmer GetStemmer(CultureInfo culture)
    {
        if (culture.TwoLetterISOLanguageName != "sv")
            throw new NotSupportedException("No stemmer for " + culture.Name);
        return new Stemmer();
    }
}

public class WordBreaker
{
    /// <summary>The words of the text with their offsets, as written (case kept).</summary>
    public IEnumerable<BrokenWord> BreakText(string text)
    {
        List<BrokenWord> words = new List<BrokenWord>();
        using (StandardTokenizer tokenizer = new StandardTokenizer(LuceneVersion.LUCENE_48, new StringReader(text)))
        {
            ICharTermAttribute term = tokenizer.AddAttribute<ICharTermAttribute>();
            IOffsetAttribute offset = tokenizer.AddAttribute<IOffsetAttribute>();
            tokenizer.Reset();
            while (tokenizer.IncrementToken())
                words.Add(new BrokenWord(term.ToString(), offset.StartOffset, offset.EndOffset - offset.StartOffset));
            tokenizer.End();
        }
        return words;
    }
}

/// <summary>
/// Like the Windows stemmer, gives the word forms of a word: the word, its stem and the stem with each
/// Swedish inflection ending that stems back to the same stem (so "arbetstider" also gives
/// "arbetstiden" and "arbetstiderna").
/// </summary>
public class Stemmer
{
    static readonly string[] endings = { "a", "arna", "erna", "heterna", "orna", "ad", "e", "ade", "ande", "arne", "are", "aste",
        "en", "anden", "aren", "heten", "ern", "ar", "er", "heter", "or", "as", "arnas", "ernas", "ornas", "es", "ades", "andes",
        "ens", "arens", "hetens", "erns", "at", "andet", "het", "ast", "s" };

    readonly SwedishStemmer stemmer = new SwedishStemmer();

    string Stem(string word)
    {
        stemmer.SetCurrent(word);
        stemmer.Stem();
        return stemmer.Current;
    }

    public IEnumerable<StemmedWord> StemWord(string word)
    {
        string lower = word.ToLowerInvariant();
        string stem = Stem(lower);
        List<string> forms = new List<string> { lower };
        if (stem != lower)
            forms.Add(stem);
        foreach (string ending in endings)
        {
            string form = stem + ending;
            if (!forms.Contains(form) && Stem(form) == stem)
                forms.Add(form);
        }
        return forms.ConvertAll(f => new StemmedWord(f));
    }
}
