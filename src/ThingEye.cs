/// <summary>
/// A ThingPart with no members of its own; Thing keeps its eyes as this type.
/// </summary>
public class ThingEye : ThingPart
{
}
