/*
 * Tracks which tags this object touches and from which of four directions, and separately probes
 * for colliders with a row of offset raycasts. Physics enter and exit callbacks, or a network
 * caller through NetworkOnCollisionExit2D, update a per-tag contact count and a per-tag last
 * direction; a tag stays reported until its count falls back to zero. The raycast queries do not
 * read or change that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionCheck : MonoBehaviour
{
    public float dist;
    public Vector2[] RaysByOffset;
    public Collider2D MyCollider;

    Collider2D _colliderHit;
    Color _rayColor;
    Vector3 _rayOrigin;

    /// <summary>
    /// Holds the latest snapped direction per tag; a newer contact with the same tag overwrites the
    /// older direction.
    /// </summary>
    Dictionary<string, Vector2> Collisions;
    Dictionary<string, int> _contactCounts;

    public CollisionCheck()
    {
        Collisions = new Dictionary<string, Vector2>();
        _contactCounts = new Dictionary<string, int>();
    }

    public bool CheckCollision(string tag, Vector2 dir)
    {
        return Collisions.ContainsKey(tag) && Collisions[tag] == dir;
    }

    public bool CheckCollision(string tag)
    {
        return Collisions.ContainsKey(tag);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Example: contacts averaging (2, 0.5) with the object at (0, 0) give (2, 0.5), which
        // FourWayNormalized snaps to (1, 0).
        Vector2 dir = GetAveragePoint(collision.contacts) - (Vector2)transform.position;
        dir = MotionUtil.FourWayNormalized(dir);
        string tag = collision.transform.tag;

        ColEnter(tag, dir);
    }

    private void ColEnter(string tag, Vector2 dir)
    {
        // Counts overlapping colliders per tag so one exit does not clear a tag another collider
        // still holds.
        _contactCounts[tag] = _contactCounts.TryGetValue(tag, out int count) ? count + 1 : 1;
        if (Collisions.ContainsKey(tag))
        {
            Collisions[tag] = dir;
        }
        else
        {
            Collisions.Add(tag, dir);
        }
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        ColExit(collision.transform.tag);
    }

    public void NetworkOnCollisionExit2D(string tag)
    {
        ColExit(tag);
    }


    /// <summary>
    /// The tag is cleared once no other collider with the same tag still touches.
    /// </summary>
    private void ColExit(string tag)
    {
        // A count of 1 or an unknown tag falls through and removes the tag from both dictionaries.
        if (_contactCounts.TryGetValue(tag, out int count) && count > 1)
        {
            _contactCounts[tag] = count - 1;
            return;
        }
        _contactCounts.Remove(tag);
        if (Collisions.ContainsKey(tag))
        {
            Collisions.Remove(tag);
        }
    }




    public bool CheckCollision(LayerMask layer, Vector2 dir)
    {
        return GetCollision(layer, dir) != null;
    }

    /// <summary>
    /// Returns the first collider hit by a ray, other than MyCollider; rays after that hit are
    /// drawn red.
    /// </summary>
    public Collider2D GetCollision(LayerMask layer, Vector2 dir)
    {
        Collider2D col = null;


        Vector3 position = transform.position;
        bool hitFound = false;


        foreach (Vector2 ray in RaysByOffset)
        {
            if (!hitFound)
            {
                _rayColor = Color.green;
                // Each ray starts at the object's position plus its offset, keeping the object's
                // z.
                _rayOrigin = new Vector3(position.x + ray.x, position.y + ray.y, position.z);
                _colliderHit = Physics2D.Raycast(_rayOrigin, dir, dist, layer).collider;
                // A hit on MyCollider does not count, so the next ray is still cast.
                hitFound = _colliderHit != null && _colliderHit != MyCollider;
                if (hitFound) col = _colliderHit;
            }
            else
            {
                _rayColor = Color.red;


            }
            Debug.DrawRay(_rayOrigin, dir * dist, _rayColor);
        }

        return col;
    }

    Vector2 GetAveragePoint(ContactPoint2D[] points)
    {
        Vector2 result = Vector2.zero;

        foreach (ContactPoint2D point in points)
        {
            result += point.point;
        }

        return result / points.Length;
    }
}
