namespace PRITANEX.Help
{
    /// <summary>
    /// One search hit: the page's file, title and keywords, and its score (higher ranks first).
    /// </summary>
    public class HelpDocument
    {
        public float Score { get; set; }
        public string Filename { get; set; }
        public string Title { get; set; }
        public string Keyword { get; set; }
    }
}
