// The game engine's stand-in: what draws or sounds, kept plain and silent. It holds the state
// that the scripts set and read, and draws or plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first live camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in World.components)
                {
                    if (c is Camera cam && !cam.destroyed && cam.gameObject.inScene && cam.gameObject.activeInHierarchy && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, while Unity's Shader.Find gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        /// <summary>Every material made, for Resources.FindObjectsOfTypeAll.</summary>
        internal static readonly List<Material> made = new List<Material>();

        public Shader shader;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
            made.Add(this);
        }

        public void SetVector(string propertyName, Vector4 vector) { values[propertyName] = vector; }
        public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
        public float GetFloat(string propertyName) { return (float)values[propertyName]; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animation : Behaviour
    {
        public string playing;
        /// <summary>
        /// Always true here; Unity's Animation.Play returns false when it cannot play the named
        /// animation.
        /// </summary>
        public bool Play(string animation) { playing = animation; return true; }
    }

    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        private float playedAt = float.NegativeInfinity;
        private float playedLength;

        /// <summary>True for the clip's length after Play, in real time.</summary>
        public bool isPlaying { get { return Time.realtime < playedAt + playedLength; } }

        public void Play()
        {
            if (clip == null) return;
            playedAt = Time.realtime;
            playedLength = clip.length;
        }

        public void PlayOneShot(AudioClip oneShot) { }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
