/*
 * Checks IxMisc's static helpers on hand-built scenes, mostly by comparing objects by reference or
 * reading back numbers. Renderer builds a child holding a MeshFilter with a fresh mesh and a
 * MeshRenderer with one shared material. Tests can then see which meshes and materials IxMisc
 * combined, replaced or merged. GL, Input and EventSystem fields are set or read directly to stand
 * for drawing output and pointer state. The matrix test needs no scene because it only reads
 * returned matrices.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class MiscTests
{
    /// <summary>
    /// The tag parameter lets tests mark children for StaticCombineMesh's tag filter and for the
    /// RECEIVE_PROJECT_SHADOW_TAG grouping in MegerMaterial.
    /// </summary>
    static MeshRenderer Renderer(string name, Material mat, GameObject parent, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent.transform;
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        MeshRenderer rd = go.AddComponent<MeshRenderer>();
        rd.sharedMaterial = mat;
        return rd;
    }

    static Mesh MeshOf(Component c) { return c.GetComponent<MeshFilter>().sharedMesh; }

    [Fact]
    public void FrustumTestUsesTheColliderAndLeavesADisabledOneDisabled()
    {
        Scene.Reset();
        Camera cam = new GameObject("cam").AddComponent<Camera>();
        BoxCollider box = new GameObject("box").AddComponent<BoxCollider>();
        // The camera is used at its default pose. A box at z 10 is expected in view; z -10 and x
        // 100 are not.
        box.transform.position = new Vector3(0, 0, 10);
        Assert.True(IxMisc.IsObjectInViewFrustum(cam, box.gameObject));
        // A disabled collider still gives true and is still disabled afterwards, so the check must
        // put back the enabled flag it found.
        box.enabled = false;
        Assert.True(IxMisc.IsObjectInViewFrustum(cam, box.gameObject));
        Assert.False(box.enabled);
        box.transform.position = new Vector3(0, 0, -10);
        Assert.False(IxMisc.IsObjectInViewFrustum(cam, box.gameObject));
        Assert.False(box.enabled);
        box.transform.position = new Vector3(100, 0, 10);
        Assert.False(IxMisc.IsObjectInViewFrustum(cam, box.gameObject));
        // An object with no collider counts as out of view.
        Assert.False(IxMisc.IsObjectInViewFrustum(cam, new GameObject("bare")));
    }

    [Fact]
    public void MatricesLeftAndRightHandedAndColour()
    {
        // From eye (0,0,-5) looking at the origin, the left-handed forward axis is +z. m32 is then
        // -(0,0,1)·(0,0,-5) = 5. The right-handed version flips the x and z axes, giving -1, -1
        // and -5.
        Matrix4x4 m = IxMisc.MatrixLookAtLH(new Vector3(0, 0, -5), Vector3.zero, Vector3.up);
        Assert.Equal(new[] { 1f, 1f, 5f }, new[] { m.m00, m.m22, m.m32 });
        m = IxMisc.MatrixLookAtRH(new Vector3(0, 0, -5), Vector3.zero, Vector3.up);
        Assert.Equal(new[] { -1f, -1f, -5f }, new[] { m.m00, m.m22, m.m32 });
        // With width 2, height 4, near 1 and far 11, the expected values are 2/2 = 1, 2/4 = 0.5,
        // 1/(11-1) = 0.1 and 1/(1-11) = -0.1. The right-handed m22 is 1/(1-11) = -0.1.
        m = IxMisc.MatrixOrthoLH(2, 4, 1, 11);
        Assert.Equal(new[] { 1f, 0.5f, 0.1f, -0.1f }, new[] { m.m00, m.m11, m.m22, m.m32 });
        Assert.Equal(-0.1f, IxMisc.MatrixOrthoRH(2, 4, 1, 11).m22);
        // A 90 field of view gives a y scale of 1, and x is that over aspect 2, so 0.5. m22 =
        // 11/10 = 1.1 and m32 = -1·11/10 = -1.1. The right-handed form negates m22 and m23.
        // Rounding to four places absorbs float error.
        m = IxMisc.MatrixPerspectiveFovLH(90, 2, 1, 11);
        Assert.Equal(new[] { 0.5f, 1f, 1.1f, 1f, -1.1f }, new[] { m.m00, m.m11, m.m22, m.m23, m.m32 }.Select(f => (float)System.Math.Round(f, 4)));
        m = IxMisc.MatrixPerspectiveFovRH(90, 2, 1, 11);
        Assert.Equal(new[] { -1.1f, -1f, -1.1f }, new[] { m.m22, m.m23, m.m32 }.Select(f => (float)System.Math.Round(f, 4)));
        // Arguments 0, 1, 1 give identity values on every sampled cell.
        m = IxMisc.GenerateYIQColorMatrix(0, 1, 1);
        Assert.Equal(new[] { 1f, 0f, 1f, 1f, 0f }, new[] { m.m00, m.m01, m.m11, m.m22, m.m33 }.Select(f => (float)System.Math.Round(f, 4)));
    }

    [Fact]
    public void ShadersAreRefreshedAndReplacedWhenFound()
    {
        Scene.Reset();
        GameObject root = new GameObject("root");
        Material shared = new Material(new Shader("A"));
        MeshRenderer rd = Renderer("r", shared, root);
        Renderer("empty", null, root);
        Shader newA = new Shader("A");
        // newA is the latest shader named A, and the refresh looks shaders up by name again, so
        // the shared material now uses newA.
        IxMisc.RefershShaderForEditor(root);
        Assert.Same(newA, shared.shader);

        new Shader("C");
        // The original shared material is left alone: rd ends up with a material using C while
        // shared still uses newA.
        IxMisc.ReplaceShader(root, "A", "C");
        Assert.Equal("C", rd.sharedMaterial.shader.name);
        Assert.Same(newA, shared.shader);
        // A null source name matches the current shader; an unknown target shader is logged by
        // name.
        IxMisc.ReplaceShader(root, null, "Missing");
        Assert.Contains("Can not find shader: Missing", Scene.Log);
        IxMisc.ReplaceShader(root, null, "A");
        Assert.Same(newA, rd.sharedMaterial.shader);

        new Shader("X/Transparent");
        // The null slot stays null. X/AlphaCutOff becomes X/Transparent because that shader
        // exists. Y has no Transparent shader, so it keeps its shader and the failed lookup is
        // logged. The joined string starts with a space for the null slot.
        rd.sharedMaterials = new[] { null, new Material(new Shader("X/AlphaCutOff")), new Material(new Shader("Y/AlphaCutOff")) };
        IxMisc.ReplaceAllAlphaCutOffShader(root);
        Assert.Equal(" X/Transparent Y/AlphaCutOff", string.Join(" ", rd.sharedMaterials.Select(mat => mat?.shader.name)));
        Assert.Contains("Can not find shader: Y/Transparent", Scene.Log);
    }

    [Fact]
    public void CombineLayersAndMergeMaterials()
    {
        Scene.Reset();
        Shader s = new Shader("S");
        GameObject root = new GameObject("root");
        Material ma = new Material(s) { name = "ma" };
        MeshRenderer r1 = Renderer("1", ma, root), r2 = Renderer("2", ma, root), r3 = Renderer("3", new Material(s) { name = "mb" }, root);
        // Renderers sharing material ma end up sharing one combined mesh, named after the root. r3
        // uses mb and gets a separate mesh.
        IxMisc.StaticCombineMesh(root);
        Assert.Same(r1.sharedMaterial, r2.sharedMaterial);
        Assert.NotSame(r1.sharedMaterial, r3.sharedMaterial);
        Assert.Same(MeshOf(r1), MeshOf(r2));
        Assert.NotSame(MeshOf(r1), MeshOf(r3));
        Assert.Equal("Combined Mesh (root: root)", MeshOf(r1).name);

        GameObject tagged = new GameObject("tagged");
        MeshRenderer t1 = Renderer("t1", ma, tagged, "Batch"), t2 = Renderer("t2", ma, tagged, "Batch"), loose = Renderer("loose", ma, tagged);
        Mesh looseMesh = MeshOf(loose);
        // With a tag only the tagged children are combined, and the mesh is named after the first
        // of them, t1. The untagged child keeps its own mesh object.
        IxMisc.StaticCombineMesh(tagged, "Batch");
        Assert.Same(MeshOf(t1), MeshOf(t2));
        Assert.Equal("Combined Mesh (root: t1)", MeshOf(t1).name);
        Assert.Same(looseMesh, MeshOf(loose));

        IxMisc.SetAllLayer(root, 5);
        // The walk covers root, 1, 2 and 3 in that order. The predicate limits the second call to
        // child 2, giving "5 5 7 5".
        IxMisc.SetAllLayer(root, 7, go => go.name == "2");
        Assert.Equal("5 5 7 5", string.Join(" ", root.GetComponentsInChildren<Transform>().Select(t => t.gameObject.layer)));

        GameObject merge = new GameObject("merge");
        // The " (Instance)" suffix is ignored, so this material groups with the ones named "m".
        Material dup = new Material(s) { name = "m (Instance)" };
        MeshRenderer m1 = Renderer("m1", new Material(s) { name = "m" }, merge), m2 = Renderer("m2", dup, merge);
        MeshRenderer shadow1 = Renderer("s1", new Material(s) { name = "m" }, merge, IxMisc.RECEIVE_PROJECT_SHADOW_TAG);
        MeshRenderer shadow2 = Renderer("s2", new Material(s) { name = "m" }, merge, IxMisc.RECEIVE_PROJECT_SHADOW_TAG);
        MeshRenderer off = Renderer("off", new Material(s) { name = "m" }, merge);
        Material dup2 = new Material(s) { name = "m" };
        MeshRenderer m3 = Renderer("m3", dup2, merge), off2 = Renderer("off2", dup2, merge);
        off.enabled = off2.enabled = false;
        // Enabled renderers with the same name and tag share one material. Shadow-tagged ones form
        // their own group, and the disabled off keeps its material.
        IxMisc.MegerMaterial(merge);
        Assert.Same(m1.sharedMaterial, m2.sharedMaterial);
        Assert.Same(shadow1.sharedMaterial, shadow2.sharedMaterial);
        Assert.NotSame(m1.sharedMaterial, shadow1.sharedMaterial);
        Assert.NotSame(m1.sharedMaterial, off.sharedMaterial);
        Assert.Same(m1.sharedMaterial, m3.sharedMaterial);
        // After one frame the replaced dup compares equal to null, while dup2 still exists because
        // the disabled off2 keeps using it.
        Host.Frame(0f);
        Assert.True(dup == null && off2.sharedMaterial != null);
    }

    [Fact]
    public void ColliderExtentsWalkablePointAnglesAndWindow()
    {
        Scene.Reset();
        GameObject go = new GameObject("c");
        // Scale (2,3,4) with center (1,1,1) gives center (2,3,4). Size (1,2,3) gives half extents
        // (1·2, 2·3, 3·4)/2 = (1,3,6).
        go.transform.localScale = new Vector3(2, 3, 4);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 2, 3);
        box.center = Vector3.one;
        Vector3 center, ext;
        IxMisc.GetColliderExtendAndCenter(box, out center, out ext);
        Assert.Equal(new[] { new Vector3(2, 3, 4), new Vector3(1, 3, 6) }, new[] { center, ext });
        // In local space the scale is skipped: the center stays (1,1,1) and the extents are half
        // the size, (0.5,1,1.5).
        IxMisc.GetColliderExtendAndCenter(box, out center, out ext, true);
        Assert.Equal(new[] { Vector3.one, new Vector3(0.5f, 1, 1.5f) }, new[] { center, ext });
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        // Radius 1 times scale (2,3,4) gives extents (2,3,4).
        sphere.radius = 1;
        IxMisc.GetColliderExtendAndCenter(sphere, out center, out ext);
        Assert.Equal(new Vector3(2, 3, 4), ext);
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        // Radius 1 on x and z and half the height, 2, on y, times the scale, give (2,6,4).
        capsule.radius = 1;
        capsule.height = 4;
        IxMisc.GetColliderExtendAndCenter(capsule, out center, out ext);
        Assert.Equal(new Vector3(2, 6, 4), ext);

        Scene.Reset();
        GameObject floor = new GameObject("floor");
        // Only the SceneWalkable layer counts. This box's top sits at y 0, so the point lands on
        // that surface.
        floor.layer = LayerMask.NameToLayer("SceneWalkable");
        floor.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        floor.transform.position = new Vector3(0, -0.5f, 0);
        // The point is 5 from the centre on the horizontal plane.
        Vector3 p = IxMisc.GetCircleRandomWalkalePoint(Vector3.zero, 5);
        Assert.Equal(5f, new Vector3(p.x, 0, p.z).magnitude, 3);
        Assert.Equal(0f, p.y, 3);
        // With nothing walkable below, the centre comes back unchanged.
        floor.layer = 0;
        Assert.Equal(new Vector3(1, 0, 1), IxMisc.GetCircleRandomWalkalePoint(new Vector3(1, 0, 1), 5));

        // Angles run clockwise from +z seen from above: forward 0, right 90, back 180, left 270.
        Assert.Equal(new[] { 0f, 180f, 90f, 270f }, new[] { Vector3.forward, -Vector3.forward, new Vector3(1, 0, 0), Vector3.left }.Select(v => (float)System.Math.Round(IxMisc.Vector3ToAngle(v), 3)));
        Assert.Equal(new Vector3(1, 0, 0), IxMisc.AngleToVecter3(90));

        RectTransform window = new GameObject("w").AddComponent<RectTransform>();
        // The expectations fit a 50-wide square centred on (100,100) with its edges included:
        // (125,75) is a corner and x 130 is outside.
        window.position = new Vector3(100, 100, 0);
        window.sizeDelta = new Vector2(50, 50);
        Assert.True(IxMisc.IsPointInWindow(new Vector3(110, 110, 0), window));
        Assert.True(IxMisc.IsPointInWindow(new Vector3(125, 75, 0), window));
        Assert.False(IxMisc.IsPointInWindow(new Vector3(130, 100, 0), window));
        Assert.False(IxMisc.IsPointInWindow(Vector3.zero, null));
    }

    [Fact]
    public void DrawingAndHoldInUI()
    {
        Scene.Reset();
        Texture tex = new Texture();
        Material mat = new Material(new Shader("UI"));
        // The destination rect (10,20,30,40) gives corners at x 10 and 10+30 = 40, y 20 and 20+40
        // = 60. The last argument turns on wireframe.
        IxMisc.DrawTexture(tex, new Rect(0, 0, 1, 1), new Color(1, 0, 0), mat, new Rect(10, 20, 30, 40), true);
        Assert.Same(tex, GL.texture);
        // matrixDepth back at 0 means every matrix push was matched by a pop.
        Assert.True(GL.mode == GL.QUADS && GL.wireframe && GL.matrixDepth == 0 && GL.color.r == 1);
        Assert.Equal(new[] { new Vector3(10, 20, 0), new Vector3(10, 60, 0), new Vector3(40, 60, 0), new Vector3(40, 20, 0) }, GL.vertices);
        Assert.Equal("0,0 0,1 1,1 1,0", string.Join(" ", GL.texCoords.Select(t => t.x + "," + t.y)));
        // drawCount rises by one per draw call.
        int drawn = GL.drawCount;
        IxMisc.DrawLine(Vector3.zero, Vector3.one, new Color(0, 1, 0));
        Assert.True(GL.mode == GL.LINES && GL.drawCount == drawn + 1 && GL.color.g == 1);
        Assert.Equal(new[] { Vector3.zero, Vector3.one }, GL.vertices);

        EventSystem events = new GameObject("EventSystem").AddComponent<EventSystem>();
        // Pointer over an active object is not enough; a held mouse button is also needed.
        events.pointerOverObject = new GameObject("button");
        Assert.False(IxMisc.IsHoldInUI());
        Input.mouseButtons[0] = true;
        Assert.True(IxMisc.IsHoldInUI());
        Input.mouseButtons[0] = false;
        // A touch with fingerId 0 is checked against touchOverObject, which is still null here.
        Input.touches.Add(new Touch { fingerId = 0, phase = TouchPhase.Began });
        Assert.False(IxMisc.IsHoldInUI());
        events.touchOverObject = events.pointerOverObject;
        events.pointerOverObject = null;
        Assert.True(IxMisc.IsHoldInUI());
    }
}
