/// <summary>
/// An empty enum: nothing is named, and its default is zero.
/// </summary>
public enum EInputMode
{
}
