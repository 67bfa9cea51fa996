/// <summary>
/// Raised with a toggle's new value.
/// </summary>
public delegate void ChangedEventHandler(bool value);
