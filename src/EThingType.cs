/// <summary>
/// Kinds of Thing; BugInterfaceController.CreateGameName draws one of all five for a game's name.
/// </summary>
public enum EThingType
{
    Sheep,
    Flower,
    Spike,
    Dargon,
    Bullet
}
