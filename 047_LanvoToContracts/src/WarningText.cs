/*
 * Collects warning messages into one newline-separated string.
 */
namespace LanvoTo.Contracts {
    public class WarningText {
        public WarningText() {

        }

        private string text = string.Empty;
        public bool IsEmpty {
            get {
                return string.IsNullOrEmpty(this.text);
            }
        }
        /// <summary>
        /// A newline goes in only when text is already non-empty: Add("a") then Add("b") gives "a",
        /// a newline, then "b"; adding null or an empty string first leaves IsEmpty true.
        /// </summary>
        public void Add(string t) {
            if(!string.IsNullOrEmpty(this.text)) {
                this.text += "\n";
            }
            this.text += t;
        }

        public string Text {
            get {
                return this.text;
            }
        }
    }
}
