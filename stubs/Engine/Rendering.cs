// Stand-in for the Unity engine's cameras, renderers, colliders and audio: plain state that keeps what is
// set. Nothing is drawn or heard; an AudioSource only records what it plays.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float aspect = 640f / 1136f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        /// <summary>The camera tagged MainCamera, or (in a placeholder scene) the scene's "Main Camera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Runtime.LiveObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponentNoCreate(typeof(Camera)) != null)
                        return (Camera)go.GetComponentNoCreate(typeof(Camera));
                GameObject cam = GameObject.Find("Main Camera");
                return cam == null ? null : cam.GetComponent<Camera>();
            }
        }
        /// <summary>The camera rendering now: none, since nothing is drawn.</summary>
        public static Camera current { get { return null; } }
    }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled = true;
        public Material material { get { if (_material == null) _material = new Material(Shader.Find("Standard")); return _material; } set { _material = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows = true;
        public bool useLightProbes = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Every clip started on any source, in order (for whoever started the game).</summary>
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float time;
        bool _playing;
        float _started;
        /// <summary>Playing until the clip's length has passed (a looping clip until it is stopped).</summary>
        public bool isPlaying { get { return _playing && (loop || Time.time - _started < clip.length); } }
        public void Play() { _playing = clip != null; _started = Time.time; if (clip != null) played.Add(clip.name); }
        public void Stop() { _playing = false; time = 0; }
        public void Pause() { _playing = false; }
        public void PlayOneShot(AudioClip c) { if (c != null) played.Add(c.name); }
    }
}
