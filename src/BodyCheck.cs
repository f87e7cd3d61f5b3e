/*
 * Casts a rotated box along a direction to find a MotionController on colliders in the mask, and
 * draws the box, its swept end and hit markers as editor gizmos. GetBody stores the cast results
 * in Hits, which OnDrawGizmos then reads, so the white markers show the most recent call's hits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BodyCheck : MonoBehaviour
{
    public Rect Box;
    public Vector2 Direction;
    public float Distance;
    public RaycastHit2D[] Hits;
    public LayerMask mask;

    void OnDrawGizmos()
    {
        if (Hits != null)
        {
            foreach (RaycastHit2D hit in Hits)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawCube(hit.collider.transform.position, Vector2.one * 0.16f);
            }
        }

        Gizmos.color = Color.green;
        Gizmos.matrix = Matrix4x4.TRS((Vector2)transform.position + Box.center, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector2.zero, Box.size);

        // The second box marks where the cast ends, Direction.normalized * Distance past the
        // start.
        Gizmos.matrix = Matrix4x4.TRS((Vector2)transform.position + Box.center + Direction.normalized * Distance, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector2.zero, Box.size);

        Gizmos.color = Color.cyan;
        Gizmos.matrix = Matrix4x4.TRS((Vector2)transform.position + Box.center, Quaternion.identity, Vector3.one);

        Gizmos.DrawLine(Vector2.zero, Direction.normalized * Distance);


    }

    public MotionController GetBody()
    {
        MotionController body = null;

        Hits = Physics2D.BoxCastAll((Vector2)transform.position + Box.center, Box.size, transform.eulerAngles.z, Direction, Distance, mask);

        // body is overwritten on every hit, so the result comes from the last hit only; if that
        // collider has no MotionController, null is returned even when an earlier hit had one.
        foreach (RaycastHit2D hit in Hits)
        {
            if (hit.collider != null)
            {
                body = hit.collider.GetComponent<MotionController>();
            }
        }

        return body;
    }

    public bool BodyFound()
    {
        return GetBody() != null;
    }
}
