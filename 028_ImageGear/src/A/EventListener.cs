namespace A;

/// <summary>
/// The handler receives the IEvent object itself.
/// </summary>
internal delegate void EventListener(IEvent e);
