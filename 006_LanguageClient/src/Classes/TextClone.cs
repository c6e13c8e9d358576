/*
 * Holds one text entry (its domain, language and text ids, value, custom flag, optional
 * translation and a save status) and notifies listeners whenever a property is set. Each setter
 * stores its field, then raises PropertyChanged. SaveStatus is the exception: it raises the notice
 * for the derived SaveImageSource, which turns the status into a button image path.
 */
using System;
using System.ComponentModel;

namespace LanguageClient.Classes
{
    [Serializable]
    public class TextClone : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at status 0, which SaveImageSource shows as the gray image.
        /// </summary>
        public TextClone() {
            _saveStatus = 0;
        }

        private string _domainId;
        private string _languageId;
        private string _textId;
        private string _textValue;
        private bool _isCustom;
        private int _saveStatus;

        /// <summary>
        /// A change notice is raised only when the Translation property is assigned; edits made
        /// inside the object it holds are not reported by this class.
        /// </summary>
        private TextCloneTranslation _translation;

        public string LanguageId
        {
            get
            {
                return _languageId;
            }
            set
            {
                _languageId = value;
                OnPropertyChanged("LanguageId");
            }
        }

        public string DomainId
        {
            get
            {
                return _domainId;
            }
            set
            {
                _domainId = value;
                OnPropertyChanged("DomainId");
            }
        }

        public TextCloneTranslation Translation
        {
            get
            {
                return _translation;
            }
            set
            {
                _translation = value;
                OnPropertyChanged("Translation");
            }
        }

        public string TextId
        {
            get
            {
                return _textId;
            }
            set
            {
                _textId = value;
                OnPropertyChanged("TextId");
            }
        }

        public string TextValue
        {
            get
            {
                return _textValue;
            }
            set
            {
                _textValue = value;
                OnPropertyChanged("TextValue");
            }
        }

        public bool IsCustom
        {
            get
            {
                return _isCustom;
            }
            set
            {
                _isCustom = value;
                OnPropertyChanged("IsCustom");
            }
        }

        public int SaveStatus
        {
            get
            {
                return _saveStatus;
            }
            set
            {
                _saveStatus = value;
                // Raises the name of the derived image property rather than "SaveStatus".
                // Listeners bound to SaveImageSource reload their image, while listeners watching
                // "SaveStatus" itself get no notice.
                OnPropertyChanged("SaveImageSource");
            }
        }

        public string SaveImageSource
        {
            get
            {
                // 1 gives the green image and -1 the red one. 0 and any other value, such as 2,
                // fall through to gray.
                switch (_saveStatus)
                {
                    case 1:
                        return "../Resources/btnGreen_thumb.png";
                    case -1:
                        return "../Resources/btnRed_thumb.png";
                    case 0:
                        return "../Resources/btnGray_thumb.png";
                    default:
                        return "../Resources/btnGray_thumb.png";
                }

            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
