namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Validators for registered string properties: null when valid, else the message.
    /// </summary>
    public static class StringValidators
    {
        public static string NotNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? "Värdet får inte vara tomt." : null;
        }
    }
}
