/// <summary>
/// No named values are declared; default(EGameMode) is zero.
/// </summary>
public enum EGameMode
{
}
