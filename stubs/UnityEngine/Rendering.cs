// Stand-in for the Unity engine (not rebuilt): camera, renderer, material, light, audio, mesh and texture state
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public float depth;
        float fixedAspect;
        public float aspect
        {
            get { return fixedAspect > 0 ? fixedAspect : (float)Screen.width / Screen.height; }
            set { fixedAspect = value; }
        }

        // half extents of the view at distance z along the view axis
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 h = HalfSize(p.z);
            if (h.y == 0) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + 0.5f * p.x / h.x, 0.5f + 0.5f * p.y / h.y, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 h = HalfSize(position.z);
            Vector3 p = new Vector3((position.x - 0.5f) * 2f * h.x, (position.y - 0.5f) * 2f * h.y, position.z);
            return transform.position + transform.rotation * p;
        }

        public static Camera[] allCameras
        {
            get { return Engine.ActiveComponents<Camera>().FindAll(c => c.enabled).ToArray(); }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture2D mainTexture;
        internal Renderer owner;
        public Material() { }
        public Material(string name) { this.name = name; }
        /// <summary>
        /// The copy takes only name, color and mainTexture; Unity's copy constructor also copies
        /// the shader and all other properties.
        /// </summary>
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                {
                    // The copy keeps the source's name unchanged, whereas Unity appends "
                    // (Instance)" to it.
                    sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial.owner = this;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public float time;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only raises isPlaying, which nothing here lowers, and time never advances; Unity plays
        /// the clip and clears isPlaying when it ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        internal MeshFilter owner;
        public Bounds bounds;
        public Mesh() { }
        internal Mesh(Mesh m) { name = m.name; verts = m.verts; tris = m.tris; bounds = m.bounds; }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }

        // Normals only light the drawing, which is not rebuilt.
        public void RecalculateNormals() { }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : new Mesh(sharedMesh);
                    sharedMesh.owner = this;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Texture2D : Object
    {
        Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }
        int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }
        /// <summary>
        /// Out-of-range coordinates are always clamped here; Unity clamps or repeats them according
        /// to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color c) { pixels[Index(x, y)] = c; }
        public void Apply() { }
    }
}
