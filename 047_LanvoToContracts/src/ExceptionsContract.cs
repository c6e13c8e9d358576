using System;

namespace LanvoTo.Contracts {
    /// <summary>
    /// Carries a text id and optional domain instead of a message, so the text can be looked up and
    /// localized where it is shown.
    /// </summary>
    public class LocalizedRuleConfigurationException : ApplicationException {
        public string TextId { get; set; }
        public string TextDomain { get; set; }
        /// <summary>
        /// TextDomain stays null with this constructor.
        /// </summary>
        public LocalizedRuleConfigurationException(string textId) {
            this.TextId = textId;
        }

        public LocalizedRuleConfigurationException(string textDomain, string textId) {
            this.TextDomain = textDomain;
            this.TextId = textId;
        }
    }

    public class RuleConfigurationException : ApplicationException {
        /// <summary>
        /// Intermidiate exception only supports a message text the endpoint
        /// exceptions may contain additional information.
        /// </summary>
        public RuleConfigurationException(string message)
            : base(message) {
        }
    }
}
