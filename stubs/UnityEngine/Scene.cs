// Stand-in for the Unity engine, not Unity itself: camera, renderers, materials, colliders,
// physics and navigation, plain but working on what the scene holds. Nothing is drawn: GL keeps
// what it was last given, and the navmesh is the top faces of the scene's enabled colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Camera matrices, per-renderer material copies, a GL that records only its last batch, and
    /// raycasts and navigation over the axis-aligned world box of each collider; Physics and
    /// NavMesh each call Object.FindObjectsOfType&lt;Collider&gt;() on every query and skip
    /// disabled colliders, while a disabled or inactive collider's bounds come back as an empty box
    /// at the origin.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    /// <summary>
    /// Looks along +z from its position (the stand-in's transforms do not rotate).
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        // Perspective, OpenGL convention as Unity's: camera space looks down -z.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float n = nearClipPlane, f = farClipPlane;
                Matrix4x4 m = Matrix4x4.zero;
                float t = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                m.m00 = t / aspect; m.m11 = t;
                m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
                return m;
            }
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Vector3 p = transform.position;
                return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = -1f, m33 = 1f, m03 = -p.x, m13 = -p.y, m23 = p.z };
            }
        }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Mesh : Object { }

    public class AnimationCurve { }

    public class Collision { }

    public sealed class Shader : Object
    {
        internal static List<Shader> ms_listAll = new List<Shader>();

        // A shader exists once the host has created it; Find gives the last one of that name.
        public Shader(string name)
        {
            this.name = name;
            ms_listAll.Add(this);
        }

        public static Shader Find(string name)
        {
            return ms_listAll.FindLast(s => s.name == name && s != null);
        }
    }

    public class Material : Object
    {
        internal Renderer m_kOwner;
        Dictionary<string, Texture> m_mapTex = new Dictionary<string, Texture>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_mapTex = new Dictionary<string, Texture>(source.m_mapTex);
        }

        // The pass binds the textures the material holds now.
        public bool SetPass(int pass) { GL.texture = GetTexture("_MainTex"); return shader != null; }
        public void SetTexture(string name, Texture value) { m_mapTex[name] = value; }
        public Texture GetTexture(string name) { Texture t; m_mapTex.TryGetValue(name, out t); return t; }
    }

    public class Renderer : Component
    {
        Material[] m_arrMats = new Material[0];

        public bool enabled = true;

        public Material[] sharedMaterials { get { return (Material[])m_arrMats.Clone(); } set { m_arrMats = (Material[])value.Clone(); } }
        public Material sharedMaterial { get { return m_arrMats.Length > 0 ? m_arrMats[0] : null; } set { sharedMaterials = new[] { value }; } }

        // The first use gives this renderer its own copy, named "<name> (Instance)".
        public Material material
        {
            get { return m_arrMats.Length > 0 ? Own(0) : null; }
            set { if (m_arrMats.Length == 0) sharedMaterial = value; else m_arrMats[0] = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_arrMats.Length; i++) Own(i);
                return sharedMaterials;
            }
        }

        Material Own(int i)
        {
            if (m_arrMats[i] != null && m_arrMats[i].m_kOwner != this)
            {
                m_arrMats[i] = new Material(m_arrMats[i]) { name = m_arrMats[i].name + " (Instance)", m_kOwner = this };
            }
            return m_arrMats[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_arrPos = new Vector3[0];

        public int positionCount { get { return m_arrPos.Length; } }
        public void SetVertexCount(int count) { Array.Resize(ref m_arrPos, count); }
        public void SetPosition(int index, Vector3 position) { m_arrPos[index] = position; }
        public Vector3 GetPosition(int index) { return m_arrPos[index]; }
    }

    public static class StaticBatchingUtility
    {
        // The objects' meshes become one combined mesh under the root.
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
            Mesh kCombined = new Mesh { name = "Combined Mesh (root: " + staticBatchRoot.name + ")" };
            foreach (GameObject go in gos)
            {
                // The combined mesh here holds no geometry, and an object without a MeshFilter
                // throws a NullReferenceException here, while Unity's Combine merges the real
                // meshes and passes over objects that have no MeshFilter.
                go.GetComponent<MeshFilter>().sharedMesh = kCombined;
            }
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;

        // What the last Begin..End was given, how many were ended, and how many matrices are pushed.
        public static bool wireframe;
        public static int mode;
        public static int matrixDepth;
        public static int drawCount;
        public static bool pixelMatrix;
        public static Color color;
        public static Texture texture;
        public static List<Vector3> vertices = new List<Vector3>();
        public static List<Vector2> texCoords = new List<Vector2>();

        public static void PushMatrix() { matrixDepth++; }
        public static void PopMatrix() { matrixDepth--; pixelMatrix = false; }
        public static void LoadPixelMatrix() { pixelMatrix = true; }
        public static void Begin(int mode) { GL.mode = mode; vertices.Clear(); texCoords.Clear(); }
        public static void End() { drawCount++; }
        public static void Color(Color c) { color = c; }
        /// <summary>
        /// The unit is ignored, so coordinates for every texture unit go into the one list, unlike
        /// Unity, which sets them per unit.
        /// </summary>
        public static void MultiTexCoord2(int unit, float x, float y) { texCoords.Add(new Vector2(x, y)); }
        public static void Vertex3(float x, float y, float z) { vertices.Add(new Vector3(x, y, z)); }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        // World box around the collider; empty while it is disabled.
        public Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds();
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), Vector3.Scale(LocalSize, s));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 LocalCenter { get { return center; } }
        /// <summary>
        /// The long side always runs along y; Unity's CapsuleCollider follows its direction
        /// setting, whose default is y.
        /// </summary>
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f); } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        // Nearest box of an enabled collider, on a layer in the mask, that the ray enters.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            direction.Normalize();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                // Starting tMin at 0 makes a box that holds the origin a hit at distance 0, while
                // Unity's Raycast does not report a collider that the ray starts inside.
                float tMin = 0f, tMax = maxDistance;
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                for (int i = 0; i < 3 && tMin <= tMax; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) tMin = float.MaxValue;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                if (tMin <= tMax && tMin < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { point = origin + direction * tMin, distance = tMin, collider = c };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static readonly string[] ms_arrAreas = { "Default", "Not Walkable", "Jump" };

        public static int GetAreaFromName(string areaName) { return Array.IndexOf(ms_arrAreas, areaName); }

        // The nearest point, within maxDistance, on a collider's top face (area Default).
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            float fBest = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (areaMask & 1) == 0) continue;
                Bounds b = c.bounds;
                Vector3 p = new Vector3(Math.Clamp(sourcePosition.x, b.min.x, b.max.x), b.max.y, Math.Clamp(sourcePosition.z, b.min.z, b.max.z));
                if ((p - sourcePosition).magnitude <= fBest)
                {
                    fBest = (p - sourcePosition).magnitude;
                    hit = new NavMeshHit { position = p, hit = true };
                }
            }
            return hit.hit;
        }

        // A straight path between two points over the same top face.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new Vector3[0];
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Bounds b = c.bounds;
                if (c.enabled && (areaMask & 1) != 0 && OnTop(b, sourcePosition) && OnTop(b, targetPosition))
                {
                    path.corners = new[] { new Vector3(sourcePosition.x, b.max.y, sourcePosition.z), targetPosition };
                    return true;
                }
            }
            return false;
        }

        static bool OnTop(Bounds b, Vector3 p)
        {
            return p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z;
        }
    }
}
