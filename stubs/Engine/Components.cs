// Stand-in for Unity's built-in components: Camera, Canvas, CanvasGroup, CanvasRenderer, Animator, Animation, AudioSource/Listener, renderers, TextMesh, Ray/RaycastHit; they keep the values set, nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static List<Camera> All()
        {
            var l = new List<Camera>();
            foreach (var g in Scenes.AllObjects(true)) foreach (var c in g.comps) if (c is Camera cam && cam.enabled && !cam.destroyed) l.Add(cam);
            return l;
        }
        /// <summary>
        /// Returns the first enabled camera in scene order, whatever its tag; Unity's Camera.main
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                var all = All();
                return all.Count > 0 ? all[0] : null;
            }
        }
        public static int allCamerasCount { get { return All().Count; } }
        public static int GetAllCameras(Camera[] cameras)
        {
            var l = All();
            int n = Math.Min(l.Count, cameras.Length);
            for (int i = 0; i < n; i++) cameras[i] = l[i];
            return n;
        }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float orthographicSize { get; set; } = 5f;
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty in this stub; Unity updates the layout of all canvases here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class CanvasRenderer : Component
    {
        public void SetMaterial(Material material, int index) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Rebind() { }
        public void SetTrigger(string name) { }
        public void Stop() { }
    }

    public class Animation : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop in this stub, whereas in Unity it goes false when the
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        internal override void OnCloned() { if (material != null) material = new Material { name = material.name }; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }
}
