/// <summary>
/// Declares no named values; a ControlMode variable defaults to zero.
/// </summary>
public enum ControlMode
{
}
