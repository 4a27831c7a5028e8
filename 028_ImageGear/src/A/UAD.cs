namespace A;

/// <summary>
/// This adds a single WBD getter to NAD.
/// </summary>
internal interface UAD : NAD
{
	WBD MH { get; }
}
