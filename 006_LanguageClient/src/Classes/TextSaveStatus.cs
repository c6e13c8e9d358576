namespace LanguageClient.Classes
{
    /// <summary>
    /// The values of TextClone.SaveStatus (shown as gray, green and red marks).
    /// </summary>
    public static class TextSaveStatus
    {
        public const int NotSaved = 0;
        public const int Saved = 1;
        public const int Failed = -1;
    }
}
