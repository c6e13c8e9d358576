namespace LanvoTo.WebTime.ViewModels
{
	using M3.Presentation;

	/// <summary>
	/// This enumeration describes a token produced by the HTML lexer.
	/// </summary>
	internal enum HtmlTokenType
	{
		// terminals
		OpeningTagStart,
		/// <summary>
		/// Marks a token starting with a closing tag.
		/// </summary>
		ClosingTagStart,
		TagEnd,
		EmptyTagEnd,
		EqualSign,
		Name,
		Atom,
		Text,
		Comment,
		EOF
	}
}
