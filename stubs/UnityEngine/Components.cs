// Stand-in for UnityEngine's built-in components: Camera, SpriteRenderer, AudioSource, the 2D and 3D
// colliders (boxes centred on their object, times its scale), Collision2D and Physics2D; Sprite and AudioClip
// carry a name only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public int sortingOrder;
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        /// <summary>What PlayOneShot played, in order.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        /// <summary>
        /// Nothing is played: the clip is only appended to played, and both volumeScale and the
        /// source's volume are ignored, whereas Unity plays the clip at the source's volume times
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { played.Add(clip); }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class PolygonCollider2D : Collider2D
    {
        /// <summary>The box the scene gives the polygon.</summary>
        public Vector2 size = Vector2.one;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other) { collider = other; }
        public Collider2D collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Each collider counts here as the axis-aligned box from Engine.Box, with a polygon taken
        /// as its size box and rotation ignored, unlike Unity, which tests the collider's real
        /// shape against the circle.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return Engine.OverlapCircle(point, radius); }
    }
}
