namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// The numeric values are explicit; keep them fixed if they are stored.
	/// </summary>
	public enum RecalculationReason
	{
		Invalidation = 0,
		Expiry = 1,
		Future = 2,
		// Names the server business layer (038) uses.
		Attestation = 3,
		Unknown = 4,
	}
}
