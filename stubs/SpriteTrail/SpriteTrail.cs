// Stand-in for the sprite-trail renderer asset: it draws nothing and keeps whether the trail is on.
using UnityEngine;

namespace JulienFoucher
{
    public class SpriteTrail : MonoBehaviour
    {
        public bool TrailEnabled { get; private set; }
        public void EnableTrail() => TrailEnabled = true;
        public void DisableTrail() => TrailEnabled = false;
    }
}
