/// <summary>
/// What a bug changes on a kind of Thing. The four looks come first, since CreateGameName draws
/// from them; Create is the feature itself.
/// </summary>
public enum EThingTrait
{
    Color,
    Size,
    Eyes,
    Legs,
    Speed,
    Create
}
