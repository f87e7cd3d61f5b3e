using UnityEngine;

/// <summary>
/// Something a dash can knock away.
/// </summary>
public interface IBumpable
{
    void Bumped(Vector2 direction, bool fromRight, float force, float bumpedDuration, float stunnedDuration);
}
