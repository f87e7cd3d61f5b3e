/// <summary>
/// The two player slots; the value indexes per-player arrays.
/// </summary>
public enum EPlayer
{
    P1,
    P2
}
