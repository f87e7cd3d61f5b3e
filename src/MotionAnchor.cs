/*
 * Keeps a rigidbody loosely tethered to an anchor rigidbody. Each physics step it first shifts the
 * body by a share of the anchor's velocity, then, unless MoveFree is set, pushes it toward the
 * anchor while it lies farther away than Radius.
 */
using UnityEngine;

public class MotionAnchor : MonoBehaviour
{
    public Rigidbody2D Anchor;
    public Rigidbody2D MyRigidbody;
    public float Radius;

    public float AnchorForce = 50.0f;

    [Tooltip("How much motion this rigidbody inherits from its anchor")]
    public float VelocityInheritance = 0.1f;

    public bool MoveFree;

    private void FixedUpdate() {
        InheritVelocity();
        EnforceRadius();
    }

    void EnforceRadius(){
        if(MoveFree){
            return;
        }

        if(OutsideRadius())
        {
            Vector3 dir = (Vector3)Anchor.position - transform.position; 
            // The pull grows with distance: at twice the radius with AnchorForce 50, the force is
            // 100.
            float force = GetDistanceFromAnchor()/Radius; 
            MyRigidbody.AddForce(dir.normalized * (AnchorForce * force));
        }
    }

    bool OutsideRadius(){
        return GetDistanceFromAnchor() > Radius;
    }

    float GetDistanceFromAnchor(){
        return Vector3.Distance(transform.position, Anchor.position);
    }

    void InheritVelocity(){
        // Moves with that share of the anchor's velocity each physics step, without adding to its own.
        MyRigidbody.position += Anchor.velocity * VelocityInheritance * Time.deltaTime;
    }

    private void OnDrawGizmosSelected() {
        if(Anchor != null){
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(Anchor.position, Radius);
        }
    }

}
