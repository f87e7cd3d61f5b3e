/// <summary>
/// Adds no members to Thing, so all behavior comes from the base class.
/// </summary>
public class FlowerThing : Thing
{
}
