// Stand-in of the Unity engine (rendering: renderers, materials, meshes, textures, camera, light). Written from what src/ calls; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            keywords.UnionWith(source.keywords);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : default;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material _own;

        // The renderer's own copy of its shared material, made on first access; a material set here is copied again when next read.
        public Material material
        {
            get
            {
                if (_own == null || !ReferenceEquals(sharedMaterial, _own))
                {
                    _own = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material();
                    sharedMaterial = _own;
                }
                return _own;
            }
            set { sharedMaterial = value; _own = null; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        // Writes outside the texture are dropped; reads are clamped to its edge. Apply has no GPU copy to upload to.
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void Apply() { }
    }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1, range = 10;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, aspect = 1, nearClipPlane = 0.3f, farClipPlane = 1000;
        Matrix4x4? _projection;

        // World to camera space, where the camera looks down -z.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, 1)).inverse;
                for (int i = 0; i < 4; i++) m[2, i] = -m[2, i];
                return m;
            }
        }

        // Perspective from fieldOfView, aspect and the clip planes until one is set.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                float f = 1 / (float)Math.Tan(fieldOfView * Math.PI / 360), n = nearClipPlane, fa = farClipPlane;
                Matrix4x4 p = default;
                p[0, 0] = f / aspect;
                p[1, 1] = f;
                p[2, 2] = -(fa + n) / (fa - n);
                p[2, 3] = -2 * fa * n / (fa - n);
                p[3, 2] = -1;
                return p;
            }
            set => _projection = value;
        }

        // The projection with its near plane replaced by clipPlane (given in camera space): the third row becomes
        // the scaled plane minus the fourth row, the scale putting the far corner of the view volume on the far plane.
        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            Matrix4x4 p = projectionMatrix;
            Vector4 q = p.inverse * new Vector4(Math.Sign(clipPlane.x), Math.Sign(clipPlane.y), 1, 1);
            float s = 2 / (clipPlane.x * q.x + clipPlane.y * q.y + clipPlane.z * q.z + clipPlane.w * q.w);
            p[2, 0] = clipPlane.x * s - p[3, 0];
            p[2, 1] = clipPlane.y * s - p[3, 1];
            p[2, 2] = clipPlane.z * s - p[3, 2];
            p[2, 3] = clipPlane.w * s - p[3, 3];
            return p;
        }
    }
}
