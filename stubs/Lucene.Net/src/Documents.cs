// Stand-in for Lucene.Net 2.x documents (Document, Field with Store/Index), held as Lucene.Net 4.8 documents.
extern alias lucene48;
using L = lucene48::Lucene.Net;

namespace Lucene.Net.Documents
{
    public class Field
    {
        /// <summary>
        /// Store lacks 2.x's COMPRESS, and Index lacks its UN_TOKENIZED and NO_NORMS.
        /// </summary>
        public enum Store { YES, NO }
        public enum Index { NO, TOKENIZED }

        internal readonly L.Documents.Field field;

        public Field(string name, string value, Store store, Index index)
        {
            L.Documents.FieldType type = new L.Documents.FieldType();
            type.IsStored = store == Store.YES;
            type.IsIndexed = index != Index.NO;
            type.IsTokenized = index == Index.TOKENIZED;
            type.Freeze();
            field = new L.Documents.Field(name, value, type);
        }
    }

    public class Document
    {
        internal readonly L.Documents.Document document;

        public Document() : this(new L.Documents.Document()) { }

        internal Document(L.Documents.Document document) { this.document = document; }

        public void Add(Field field) { document.Add(field.field); }

        public string Get(string name) { return document.Get(name); }
    }
}
