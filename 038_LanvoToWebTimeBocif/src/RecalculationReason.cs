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
		// Names the server business layer (038) uses. The calc queue recalculates an invalidated period under the
		// name the calculator lets past its plan check (a changed schedule, registration or attest).
		Attestation = Invalidation,
		Unknown = 4,
	}
}
