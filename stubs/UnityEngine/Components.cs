// Stand-in for UnityEngine's plain components and assets (engine API, own code): they keep their values and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                {
                    if (go.tag == "MainCamera" && go.IsLiveActive)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabledValue)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height; }
        }

        float PixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        float PixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        /// <summary>
        /// Always projects as an orthographic camera whose half-height is orthographicSize; Unity's
        /// camera is perspective unless orthographic is set, and this stub has no such switch.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * PixelWidth,
                (local.y / orthographicSize + 1f) * 0.5f * PixelHeight, local.z);
        }

        /// <summary>
        /// Uses the same orthographic mapping, so every ray points along the camera's forward axis
        /// and only its origin moves with the screen point, unlike a perspective camera in Unity.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3((position.x / PixelWidth * 2f - 1f) * orthographicSize * aspect,
                (position.y / PixelHeight * 2f - 1f) * orthographicSize, 0f);
            var rot = transform.rotation;
            return new Ray(transform.position + rot * local, rot * Vector3.forward);
        }

        public void Render()
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        public Bounds bounds
        {
            get { return Collider.WorldBounds(transform, LocalBounds); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Bounds LocalBounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.LocalBounds;
                }
                var size = new Vector3(sprite.rect.width / Sprite.PixelsPerUnit, sprite.rect.height / Sprite.PixelsPerUnit, 0f);
                var center = new Vector3((0.5f - sprite.pivot.x) * size.x, (0.5f - sprite.pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    /// <summary>
    /// Its bounds stay zero-sized at the object's position, since no mesh is read, while Unity's
    /// mesh renderer gives the bounds of its mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public void DiscardContents()
        {
        }
    }

    public class Sprite : Object
    {
        internal const float PixelsPerUnit = 100f;
        internal Texture2D texture;
        internal Rect rect;
        internal Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            properties[name] = value;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true;
        [NonSerialized] double playStart = Time.timeValue;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public bool loop
            {
                get { return system.loop; }
                set { system.loop = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            playStart = Time.timeValue;
        }

        /// <summary>
        /// No particles are simulated. A looping system reads alive forever, and a non-looping one
        /// for duration seconds after Play or creation. Unity instead checks emission and living
        /// particles.
        /// </summary>
        public bool IsAlive()
        {
            return loop || Time.timeValue - playStart < duration;
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>No audio device: what starts playing is printed ("audio SOURCE plays CLIP"); a blank clip lasts ClipLength seconds.</summary>
    public class AudioSource : Behaviour
    {
        const float ClipLength = 10f;
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float volume = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] double end;

        public bool isPlaying
        {
            get { return playing && (loop || Time.timeValue < end); }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            end = Time.timeValue + delay + ClipLength;
            Heard(clip, loop ? " (loop)" : "");
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Heard(oneShot, "");
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Debug.Log("audio " + name + " stops " + (clip != null ? clip.name : "nothing"));
            }
            playing = false;
        }

        void Heard(AudioClip played, string how)
        {
            Debug.Log("audio " + name + " plays " + (played != null ? played.name : "nothing") + how + (mute || volume <= 0f ? " (silent)" : ""));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        public Bounds bounds
        {
            get { return WorldBounds(transform, LocalBounds); }
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var min = local.min;
            var max = local.max;
            Bounds result = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(new Bounds(t.TransformPoint(corner), Vector3.zero));
            }
            return result;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBounds
        {
            get { return new Bounds(center, size); }
        }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1f, 1f);

        public Bounds bounds
        {
            get { return Collider.WorldBounds(transform, new Bounds(new Vector3(offset.x, offset.y, 0f), new Vector3(size.x, size.y, 0f))); }
        }
    }

    public static class Physics
    {
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            bool found = false;
            foreach (Collider c in Engine.FindObjects(typeof(Collider)))
            {
                if (!c.enabled || (c.isTrigger && !queriesHitTriggers))
                {
                    continue;
                }
                // Hits are tested against each collider's world axis-aligned bounds, so a rotated
                // box is hit anywhere in its enclosing box. No layer is skipped. Unity tests the
                // collider's own shape and by default ignores the Ignore Raycast layer.
                if (c.bounds.IntersectRay(ray, out var distance) && distance < best)
                {
                    best = distance;
                    hitInfo = new RaycastHit(c, ray.GetPoint(distance), distance);
                    found = true;
                }
            }
            return found;
        }
    }
}
