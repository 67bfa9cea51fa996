/// <summary>
/// Registration form screen with no behavior of its own beyond its form canvas base.
/// </summary>
public class RegisterCanvasManager : FormCanvasManager
{ }
