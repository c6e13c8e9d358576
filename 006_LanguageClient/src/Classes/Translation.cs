/*
 * Plain data holders, each wrapping one string behind a read-write property: a translated text,
 * and a language code declared twice in two classes of the same shape.
 */
namespace LanguageClient.Classes
{
    public class Translation
    {
        string _Text;

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

    }

    public class Language
    {
        string _Code;

        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
    }

    public class DetectedLanguage
    {
        string _Code;

        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
    }
}
