namespace LanvoTo.Bocif
{
	/// <summary>
	/// Resolver interface for converting component paths to URIs used by the Bocif service components.
	/// </summary>
	public interface IComponentUriResolver
	{
		/// <summary>
		/// Returns the URI for a component path.
		/// </summary>
		string GetUri(string componentPath);
	}
}
