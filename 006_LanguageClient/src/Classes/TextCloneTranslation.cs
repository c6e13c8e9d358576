using System.ComponentModel;
using System.Linq;

namespace LanguageClient.Classes
{
    /// <summary>
    ///     Кэширует данные переводов.
    /// </summary>
    public class TextCloneTranslation : INotifyPropertyChanged
    {
        #region Fields

        private string _languageId;
        private bool _hasTranslationId;
        private string _textValue;

        #endregion

        #region Properties

        public string LanguageId
        {
            get { return _languageId; }
            set
            {
                _languageId = value;
                // The name passed must match the property name exactly, or bound screens will not
                // refresh.
                OnPropertyChanged("LanguageId");
            }
        }

        public bool HasTranslationId
        {
            // Derived from the language id alone: true only when it is non-null and holds at least
            // one character, so null or an empty id reads as false.
            get { return _languageId != null && _languageId.Any(); }
            set
            {
                _hasTranslationId = value;
                OnPropertyChanged("HasTranslationId");
            }
        }

        public string TextValue
        {
            get { return _textValue; }
            set
            {
                _textValue = value;
                OnPropertyChanged("TextValue");
            }
        }

        #endregion

        #region Interface implementations

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and raising it would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
