// Plain stand-in for the Unity engine, not the engine itself: rendering, sound, particles, physics, camera, input,
// UI and scenes, plainly, with only the members that src/ and host/ call. Nothing is drawn and nothing sounds.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float pitch = 1f;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>Keeps its playing state and start colour; it plays from the start, as the engine's default.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        internal Color startColor = Color.white;

        public MainModule main => new MainModule { system = this };
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            internal ParticleSystem system;
            public Color startColor { set => system.startColor = value; }
        }
    }

    /// <summary>A sphere of the radius the scene sets.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    /// <summary>Orthographic, looking along +z: a screen point is the world point with the same x and y.</summary>
    public class Camera : Component
    {
        public Ray ScreenPointToRay(Vector3 point) => new Ray(new Vector3(point.x, point.y, transform.position.z), Vector3.forward);
        public Vector3 ScreenToWorldPoint(Vector3 point) => new Vector3(point.x, point.y, transform.position.z + point.z);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>The nearest active collider on a layer in the mask that the swept sphere touches within maxDistance.</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject g in Engine.Live())
            {
                Collider c = g.GetComponent<Collider>();
                if (c is null || (layerMask & (1 << g.layer)) == 0)
                    continue;
                Vector3 d = g.transform.position - ray.origin;
                float along = d.x * ray.direction.x + d.y * ray.direction.y + d.z * ray.direction.z;
                float reach = radius + c.radius, aside = d.x * d.x + d.y * d.y + d.z * d.z - along * along;
                if (aside > reach * reach)
                    continue;
                float distance = Math.Max(0f, along - (float)Math.Sqrt(reach * reach - aside));
                if (distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.transform = g.transform;
                }
            }
            return hitInfo.transform is not null;
        }
    }

    /// <summary>The host sets the pointer and the buttons; Down and Up hold for the one frame after the change.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool[] held = new bool[2], down = new bool[2], up = new bool[2];

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        internal static void SetButton(int button, bool pressed)
        {
            held[button] = pressed;
            (pressed ? down : up)[button] = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Color color = Color.white;

        /// <summary>Sets at once the alpha it would fade to.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.sceneIndex };

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
