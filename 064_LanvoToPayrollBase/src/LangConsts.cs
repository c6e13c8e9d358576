namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Culture names of the languages the payroll editors' texts are given in.
    /// </summary>
    public static class LangConsts
    {
        public const string swedish = "sv-SE";
        public const string english = "en-GB";
    }
}
