// Stand-in for the Unity engine's cameras and look: a perspective Camera for the maths the scripts do,
// and lights, lines, particles, materials, textures, sprites and gradients that only hold their values.
// Nothing is drawn; a picture is a blank placeholder. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Points are mapped between world, viewport and screen with a perspective projection built
    /// from fieldOfView and aspect, and the main camera is found by its tag; lights, materials,
    /// particles and the other types only hold their values.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float aspect => Screen.width * rect.width / Math.Max(1e-5f, Screen.height * rect.height);

        public static Camera main => Engine.objects.Where(g => g && g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float Tan => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>
        /// orthographic is never read, so points are always projected in perspective, unlike Unity.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * Tan * aspect) + 1) / 2, (l.y / (z * Tan) + 1) / 2, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var d = new Vector3((v.x * 2 - 1) * Tan * aspect, (v.y * 2 - 1) * Tan, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
        public Ray ScreenPointToRay(Vector3 s) =>
            ViewportPointToRay(new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, 0));
    }

    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
        public LightType type { get; set; } = LightType.Point;
    }

    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        /// <summary>A blank picture of the given name.</summary>
        public static Sprite Blank(string name) => new Sprite { name = name, texture = new Texture2D() };
    }
    /// <summary>
    /// Any name gives a new shader, where Unity returns null when no shader of that name exists.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Color color { get; set; } = Color.white;
        public Shader shader { get; set; }
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        /// <summary>
        /// Only the _Color property is stored; other colors and every float are dropped, where
        /// Unity keeps them on the material.
        /// </summary>
        public void SetColor(string name, Color c) { if (name == "_Color") color = c; }
        public void SetFloat(string name, float value) { }
    }
    public static class RenderSettings
    {
        public static Material skybox { get; set; } = new Material();
        public static bool fog { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 p) => points[index] = p;
        public Vector3 GetPosition(int index) => points[index];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        internal override void EngineCloned() => points = (Vector3[])points.Clone();
    }

    public class ParticleSystem : Component
    {
        float started = -1;
        public float duration { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying => started >= 0 && (loop || Time.time - started < duration) && gameObject.activeInHierarchy;
        public void Play() { started = Time.time; }
        public void Play(bool withChildren) => Play();
        public void Stop() { started = -1; }
        public void Clear() { }
    }

    public class GradientColorKey { }
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Always white whatever t is, unlike Unity's Gradient, which blends its keys.
        /// </summary>
        public Color Evaluate(float t) => Color.white;
    }
}
