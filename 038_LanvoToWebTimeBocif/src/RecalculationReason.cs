namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// The numeric values are explicit; keep them fixed if they are stored.
	/// </summary>
	public enum RecalculationReason
	{
		Invalidation = 0,
		Expiry = 1,
		Future = 2
	}
}
