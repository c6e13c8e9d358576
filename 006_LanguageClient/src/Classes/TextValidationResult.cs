namespace LanguageClient.Classes
{
    /// <summary>
    /// Whether a text or translation may be saved, and why not ("No text", "Missing parameters"...).
    /// </summary>
    public class TextValidationResult
    {
        public TextValidationResult(bool isValid, string reason)
        {
            IsValid = isValid;
            Reason = reason;
        }

        public bool IsValid { get; private set; }
        public string Reason { get; private set; }
    }
}
