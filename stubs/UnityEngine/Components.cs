/*
 * Stand-in for the engine's components and services, with only the members the scripts call:
 * camera rays and sphere colliders, meshes, renderers and materials, sound, particles, GUI, input,
 * time and screen. Nothing is drawn or heard: textures and clips are named blank placeholders, a
 * sound source writes a line to standard output and GUI records what it was asked to draw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = Vector3.Normalize(direction);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;

        /// <summary>
        /// A perspective ray from the camera through a pixel counted from the bottom left.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float height = MathF.Tan(fieldOfView * MathF.PI / 360);
            float width = height * Screen.width / Screen.height;
            Vector3 direction = new Vector3((2 * position.x / Screen.width - 1) * width, (2 * position.y / Screen.height - 1) * height, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }

    /// <summary>
    /// A sphere of the given radius centred on its object.
    /// </summary>
    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit in front of the ray on the sphere collider of any active object.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject go in Engine.objects)
            {
                SphereCollider sphere = go.GetComponent<SphereCollider>();
                if (sphere == null || !go.activeSelf)
                {
                    continue;
                }
                Vector3 toCentre = go.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float inside = sphere.radius * sphere.radius - (Vector3.SqrMagnitude(toCentre) - along * along);
                float distance = along - MathF.Sqrt(inside);
                if (inside >= 0 && distance >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.point = ray.origin + ray.direction * distance;
                }
            }
            return nearest < float.MaxValue;
        }
    }

    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Color[] m_colors = new Color[0];

        /// <summary>
        /// The getter hands back a copy.
        /// </summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = (Vector3[])value.Clone(); }
        }

        /// <summary>
        /// The getter hands back a copy.
        /// </summary>
        public Color[] colors
        {
            get { return (Color[])m_colors.Clone(); }
            set { m_colors = (Color[])value.Clone(); }
        }

        /// <summary>
        /// Bounds serve only culling, and nothing is drawn, so there is nothing to refresh.
        /// </summary>
        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Vector2 mainTextureOffset;

        public void SetTexture(string name, Texture texture)
        {
            m_textures[name] = texture;
        }

        public Texture mainTexture
        {
            get { return m_textures.GetValueOrDefault("_MainTex"); }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// A blank placeholder known by its name.
    /// </summary>
    public class Texture : Object
    {
        public Texture(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// A silent placeholder known by its name.
    /// </summary>
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// The stand-in's speaker: each Play, PlayOneShot and Stop writes a line naming the object and the clip.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public void Play()
        {
            Say("plays", clip);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Say("plays once", oneShot);
        }

        public void Stop()
        {
            Say("stops", clip);
        }

        private void Say(string what, AudioClip sound)
        {
            Console.WriteLine("sound: {0} {1} {2}{3}", gameObject.name, what, sound == null ? "nothing" : sound.name, loop ? " (loop)" : "");
        }
    }

    public class ParticleSystem : Component
    {
        private bool m_playing;

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }

    public static class GUI
    {
        /// <summary>
        /// The textures drawn in the last frame, in order.
        /// </summary>
        public static readonly List<Texture> drawn = new List<Texture>();

        public static void DrawTexture(Rect position, Texture image)
        {
            drawn.Add(image);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
        public int tapCount;
    }

    /// <summary>
    /// The start sets mouseHeld, mousePosition and touches for the next frame; the button reads as
    /// down or up only in the frame it changed.
    /// </summary>
    public static class Input
    {
        private static bool s_wasHeld, s_down, s_up;

        public static bool mouseHeld;
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];

        internal static void NextFrame()
        {
            s_down = mouseHeld && !s_wasHeld;
            s_up = !mouseHeld && s_wasHeld;
            s_wasHeld = mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_up;
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class Time
    {
        /// <summary>
        /// Game seconds, kept by Engine.Frame.
        /// </summary>
        public static float time, deltaTime;

        /// <summary>
        /// Real seconds since the process started.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)(DateTime.Now - Process.GetCurrentProcess().StartTime).TotalSeconds; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1024; }
        }

        public static int height
        {
            get { return 768; }
        }
    }
}
