namespace A;

/// <summary>
/// The handler receives the ZKD object itself.
/// </summary>
internal delegate void UKD(ZKD e);
