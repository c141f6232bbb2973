/*
 * Static helpers for Unity scenes: frustum and UI hit tests, hand-built view, projection and
 * colour matrices, shader and material swaps, static batching, layer setting, NavMesh point
 * picking, heading conversion and GL drawing. StaticCombineMesh and SetAllLayer walk the hierarchy
 * through IxNodeTraveler and rely on its stop rules, and StaticCombineMesh buckets objects with
 * ForStaticCombineMesh before batching each bucket. navMeshpath and ms_arrForPointInWindow are
 * shared scratch buffers that each call overwrites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IxMisc
{
    public const string RECEIVE_PROJECT_SHADOW_TAG = "ReceiveProjectShadow";

    /// <summary>
    /// Tests the collider's world AABB against the camera frustum planes, so any overlap of the box
    /// counts as visible. No camera, no object or no Collider gives false. A disabled collider
    /// reports empty bounds, so it is enabled just for the test and disabled again on both return
    /// paths.
    /// </summary>
    public static bool IsObjectInViewFrustum(Camera kCamera, GameObject kGO)
    {
        if (kCamera == null || kGO == null)
        {
            return false;
        }
        Collider kCld = kGO.GetComponent<Collider>();
        if (kCld == null)
        {
            return false;
        }
        bool bWasDisabled = false;
        if (!kCld.enabled)
        {
            bWasDisabled = true;
            kCld.enabled = true;
        }
        Plane[] arrPlanes = GeometryUtility.CalculateFrustumPlanes(kCamera);
        if (GeometryUtility.TestPlanesAABB(arrPlanes, kCld.bounds))
        {
            if (bWasDisabled)
            {
                kCld.enabled = false;
            }
            return true;
        }
        if (bWasDisabled)
        {
            kCld.enabled = false;
        }
        return false;
    }

    /// <summary>
    /// Re-resolves each material's shader by name with Shader.Find over all renderers below kGO,
    /// inactive ones included. It edits the shared materials, so every renderer using them sees the
    /// change; a name Shader.Find cannot resolve keeps its old shader.
    /// </summary>
    public static void RefershShaderForEditor(GameObject kGO)
    {
        if (kGO == null) return;
        Renderer[] kRends = kGO.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < kRends.Length; ++i)
        {
            Material[] kMats = kRends[i].sharedMaterials;
            for (int j = 0; j < kMats.Length; ++j)
            {
                if (kMats[j] == null) continue;
                if (kMats[j].shader == null) continue;
                Shader kNewS = Shader.Find(kMats[j].shader.name);
                if (kNewS != null)
                {
                    kMats[j].shader = kNewS;
                }
            }
            kRends[i].sharedMaterials = kMats;
        }
    }

    /// <summary>
    /// Left-handed view matrix: z runs from eye to target, x = up × z, and y = z × x, which is
    /// already unit length. The axes fill columns 0–2 and the negated eye dot products go in
    /// m30–m32, the row-vector layout, not the fourth column that Matrix4x4.MultiplyPoint reads. An
    /// eye at the target, or an up vector parallel to the view, leaves a zero axis.
    /// </summary>
    public static Matrix4x4 MatrixLookAtLH(Vector3 vec3Eye, Vector3 vec3LookAt, Vector3 vec3Up)
    {
        vec3Up.Normalize();
        Matrix4x4 matLookAt;
        Vector3 zaxis = vec3LookAt - vec3Eye;
        zaxis.Normalize();
        Vector3 xaxis = Vector3.Cross(vec3Up, zaxis);
        xaxis.Normalize();
        Vector3 yaxis = Vector3.Cross(zaxis, xaxis);

        matLookAt.m00 = xaxis.x; matLookAt.m01 = yaxis.x; matLookAt.m02 = zaxis.x; matLookAt.m03 = 0f;
        matLookAt.m10 = xaxis.y; matLookAt.m11 = yaxis.y; matLookAt.m12 = zaxis.y; matLookAt.m13 = 0f;
        matLookAt.m20 = xaxis.z; matLookAt.m21 = yaxis.z; matLookAt.m22 = zaxis.z; matLookAt.m23 = 0f;
        matLookAt.m30 = -Vector3.Dot(xaxis, vec3Eye); matLookAt.m31 = -Vector3.Dot(yaxis, vec3Eye); matLookAt.m32 = -Vector3.Dot(zaxis, vec3Eye); matLookAt.m33 = 1f;

        return matLookAt;
    }
    /// <summary>
    /// Right-handed variant: z runs from target to eye, which negates z and x while y stays the
    /// same.
    /// </summary>
    public static Matrix4x4 MatrixLookAtRH(Vector3 vec3Eye, Vector3 vec3LookAt, Vector3 vec3Up)
    {
        vec3Up.Normalize();
        Matrix4x4 matLookAt;
        Vector3 zaxis = vec3Eye - vec3LookAt;
        zaxis.Normalize();
        Vector3 xaxis = Vector3.Cross(vec3Up, zaxis);
        xaxis.Normalize();
        Vector3 yaxis = Vector3.Cross(zaxis, xaxis);

        matLookAt.m00 = xaxis.x; matLookAt.m01 = yaxis.x; matLookAt.m02 = zaxis.x; matLookAt.m03 = 0f;
        matLookAt.m10 = xaxis.y; matLookAt.m11 = yaxis.y; matLookAt.m12 = zaxis.y; matLookAt.m13 = 0f;
        matLookAt.m20 = xaxis.z; matLookAt.m21 = yaxis.z; matLookAt.m22 = zaxis.z; matLookAt.m23 = 0f;
        matLookAt.m30 = -Vector3.Dot(xaxis, vec3Eye); matLookAt.m31 = -Vector3.Dot(yaxis, vec3Eye); matLookAt.m32 = -Vector3.Dot(zaxis, vec3Eye); matLookAt.m33 = 1f;

        return matLookAt;
    }

    /// <summary>
    /// Left-handed orthographic projection in row-vector layout. Width 10 gives m00 = 0.2, mapping
    /// x from -5..5 to -1..1. For depth, z = near gives near/(far-near) + near/(near-far) = 0, and
    /// z = far gives 1.
    /// </summary>
    public static Matrix4x4 MatrixOrthoLH(float fWidth, float fHeight, float fNear, float fFar)
    {
        Matrix4x4 matOrtho;
        matOrtho.m00 = 2f / fWidth; matOrtho.m01 = 0f; matOrtho.m02 = 0f; matOrtho.m03 = 0f;
        matOrtho.m10 = 0f; matOrtho.m11 = 2f / fHeight; matOrtho.m12 = 0f; matOrtho.m13 = 0f;
        matOrtho.m20 = 0f; matOrtho.m21 = 0f; matOrtho.m22 = 1f / (fFar - fNear); matOrtho.m23 = 0;
        matOrtho.m30 = 0f; matOrtho.m31 = 0f; matOrtho.m32 = fNear / (fNear - fFar); matOrtho.m33 = 1f;
        return matOrtho;
    }

    /// <summary>
    /// Right-handed variant: m22 = 1/(near-far) flips the sign, so z = -near maps to 0 and z = -far
    /// maps to 1.
    /// </summary>
    public static Matrix4x4 MatrixOrthoRH(float fWidth, float fHeight, float fNear, float fFar)
    {
        Matrix4x4 matOrtho;
        matOrtho.m00 = 2f / fWidth; matOrtho.m01 = 0f; matOrtho.m02 = 0f; matOrtho.m03 = 0f;
        matOrtho.m10 = 0f; matOrtho.m11 = 2f / fHeight; matOrtho.m12 = 0f; matOrtho.m13 = 0f;
        matOrtho.m20 = 0f; matOrtho.m21 = 0f; matOrtho.m22 = 1f / (fNear - fFar); matOrtho.m23 = 0;
        matOrtho.m30 = 0f; matOrtho.m31 = 0f; matOrtho.m32 = fNear / (fNear - fFar); matOrtho.m33 = 1f;
        return matOrtho;
    }

    /// <summary>
    /// Left-handed perspective in row-vector layout, with fFov as the vertical angle in degrees.
    /// fFov 90 gives tan 45° = 1, so fYScale = 1, and fAspect 2 then gives fXScale = 0.5. m23 = 1
    /// puts z into w; z = near gives depth 0, z = far gives depth far, and far / w = 1.
    /// </summary>
    public static Matrix4x4 MatrixPerspectiveFovLH(float fFov, float fAspect, float fNear, float fFar)
    {
        float fYScale = 1f / Mathf.Tan(Mathf.Deg2Rad * fFov * 0.5f);
        float fXScale = fYScale / fAspect;

        Matrix4x4 kRetMat;
        kRetMat.m00 = fXScale;
        kRetMat.m01 = 0.0f;
        kRetMat.m02 = 0.0f;
        kRetMat.m03 = 0.0f;

        kRetMat.m10 = 0.0f;
        kRetMat.m11 = fYScale;
        kRetMat.m12 = 0.0f;
        kRetMat.m13 = 0.0f;

        kRetMat.m20 = 0.0f;
        kRetMat.m21 = 0.0f;
        kRetMat.m22 = fFar / (fFar - fNear);
        kRetMat.m23 = 1.0f;

        kRetMat.m30 = 0.0f;
        kRetMat.m31 = 0.0f;
        kRetMat.m32 = -fNear * fFar / (fFar - fNear);
        kRetMat.m33 = 0.0f;

        return kRetMat;
    }

    /// <summary>
    /// Right-handed variant: m23 = -1 puts -z into w, so z = -near maps to 0 and z = -far maps to 1
    /// after the divide.
    /// </summary>
    public static Matrix4x4 MatrixPerspectiveFovRH(float fFov, float fAspect, float fNear, float fFar)
    {
        float fYScale = 1f / Mathf.Tan(Mathf.Deg2Rad * fFov * 0.5f);
        float fXScale = fYScale / fAspect;

        Matrix4x4 kRetMat;
        kRetMat.m00 = fXScale;
        kRetMat.m01 = 0.0f;
        kRetMat.m02 = 0.0f;
        kRetMat.m03 = 0.0f;

        kRetMat.m10 = 0.0f;
        kRetMat.m11 = fYScale;
        kRetMat.m12 = 0.0f;
        kRetMat.m13 = 0.0f;

        kRetMat.m20 = 0.0f;
        kRetMat.m21 = 0.0f;
        kRetMat.m22 = fFar / (fNear - fFar);
        kRetMat.m23 = -1.0f;

        kRetMat.m30 = 0.0f;
        kRetMat.m31 = 0.0f;
        kRetMat.m32 = fNear * fFar / (fNear - fFar);
        kRetMat.m33 = 0.0f;

        return kRetMat;
    }

    /// <summary>
    /// Colour matrix from hue h in degrees, saturation s and value v; fU and fW are the chroma
    /// terms, scaled by v·s and rotated by h. With s = 0 both are zero, and columns 0–2 each become
    /// v × (.299, .587, .114), a grey result. With h = 0 and s = v = 1, the matrix is identity
    /// except m02 = m12 = -0.001. The fourth row and column stay zero.
    /// </summary>
    public static Matrix4x4 GenerateYIQColorMatrix(float h, float s, float v)
    {
        Matrix4x4 kMat = Matrix4x4.zero;

        float fH = h * Mathf.Deg2Rad;
        float fU = v * s * Mathf.Cos(fH);
        float fW = v * s * Mathf.Sin(fH);

        kMat.m00 = (.299f * v + .701f * fU + .168f * fW);
        kMat.m10 = (.587f * v - .587f * fU + .330f * fW);
        kMat.m20 = (.114f * v - .114f * fU - .497f * fW);

        kMat.m01 = (.299f * v - .299f * fU - .328f * fW);
        kMat.m11 = (.587f * v + .413f * fU + .035f * fW);
        kMat.m21 = (.114f * v - .114f * fU + .292f * fW);

        kMat.m02 = (.299f * v - .300f * fU + 1.25f * fW);
        kMat.m12 = (.587f * v - .588f * fU - 1.05f * fW);
        kMat.m22 = (.114f * v + .886f * fU - .203f * fW);

        return kMat;
    }

    /// <summary>
    /// A null strOldShaderName replaces every renderer's shader. Renderer.material instantiates
    /// a per-renderer copy, so shared materials are left untouched, and only the first material
    /// slot is changed.
    /// </summary>
    public static void ReplaceShader(GameObject kRootGO, string strOldShaderName, string strNewShaderName)
    {
        Renderer[] arrRD = kRootGO.GetComponentsInChildren<Renderer>(true);
        // Looked up once, before the loop; if it is missing, only a warning is logged and no
        // material changes.
        Shader kNewShader = Shader.Find(strNewShaderName);
        if (kNewShader == null)
        {
            Logger.LogWarn("Can not find shader: " + strNewShaderName);
            return;
        }
        for (int i = 0; i < arrRD.Length; ++i)
        {
            if (arrRD[i].material == null)
            {
                continue;
            }
            if (strOldShaderName == null)
            {
                arrRD[i].material.shader = kNewShader;
                continue;
            }
            if (arrRD[i].material.shader.name == strOldShaderName)
            {
                arrRD[i].material.shader = kNewShader;
            }
        }
    }

    /// <summary>
    /// One batching bucket: the objects now sharing kShareMat, and kSubRoot, the root passed to
    /// StaticBatchingUtility.Combine for them.
    /// </summary>
    public class COMBINE_GROUP
    {
        public List<GameObject> listGO;
        public GameObject kSubRoot;
        public Material kShareMat;
        public COMBINE_GROUP()
        {
            this.listGO = new List<GameObject>();
        }
    }

    /// <summary>
    /// Buckets MeshFilters into mapMGO by material name + '#' + shader name, logging and skipping
    /// any without a mesh, renderer, material or shader. Reading rd.material gives the renderer its
    /// own instance. The first renderer per key keeps its instance as kShareMat and sets kSubRoot;
    /// later ones have theirs destroyed at once and take the shared one. mapMGO spans calls, so a
    /// match under a later sub-root joins the earlier bucket and its kSubRoot.
    /// </summary>
    private static void ForStaticCombineMesh
    (
        Dictionary<string, COMBINE_GROUP> mapMGO,
        GameObject kSubRoot,
        MeshFilter[] arrMF
    )
    {
        List<MeshFilter> listMF = new List<MeshFilter>();
        for (int j = 0; j < arrMF.Length; ++j)
        {
            if (arrMF[j].sharedMesh == null)
            {
                Logger.LogWarn("Null mesh on: " + arrMF[j].gameObject.name);
                continue;
            }
            listMF.Add(arrMF[j]);
        }
        for (int j = 0; j < listMF.Count; ++j)
        {
            Renderer rd = listMF[j].GetComponent<Renderer>();
            if (rd == null)
            {
                Logger.LogWarn("Null render on: " + listMF[j].gameObject.name);
                continue;
            }
            if (rd.material == null)
            {
                Logger.LogWarn("Null material on: " + rd.name);
                continue;
            }
            if (rd.material.shader == null)
            {
                Logger.LogWarn("Null shader on: " + rd.name);
                continue;
            }
            string strName = rd.material.name + "#" + rd.material.shader.name;
            COMBINE_GROUP kCG;
            if (mapMGO.ContainsKey(strName))
            {
                kCG = mapMGO[strName];
                GameObject.DestroyImmediate(rd.material);
                rd.material = kCG.kShareMat;
            }
            else
            {
                kCG = new COMBINE_GROUP();
                mapMGO[strName] = kCG;
                kCG.kSubRoot = kSubRoot;
                kCG.kShareMat = rd.material;
            }
            kCG.listGO.Add(listMF[j].gameObject);
        }
    }

    /// <summary>
    /// Static-batches meshes below kRootGO, one Combine call per bucket. With strOptNodeTagName, a
    /// tagged node gathers every MeshFilter in its subtree and returns false, so TravelNodeStep
    /// skips its children and nested tagged nodes are not gathered twice. Meshes outside tagged
    /// subtrees are not batched. Without a tag, the whole root is one gathering.
    /// </summary>
    public static void StaticCombineMesh(GameObject kRootGO, string strOptNodeTagName = null)
    {
        if (kRootGO == null)
        {
            return;
        }
        MeshFilter[] arrMF= null;
        Dictionary<string, COMBINE_GROUP> mapMGO = new Dictionary<string, COMBINE_GROUP>();
        if (strOptNodeTagName != null)
        {
            IxNodeTraveler.ON_WALK lambWalker = delegate(Transform kTRS)
            {
                if (!kTRS.CompareTag(strOptNodeTagName))
                {
                    return true;
                }
                arrMF = kTRS.GetComponentsInChildren<MeshFilter>(true);
                ForStaticCombineMesh(mapMGO, kTRS.gameObject, arrMF);
                return false;
            };
            IxNodeTraveler.TravelNodeStep(kRootGO.transform, lambWalker);
        }
        else
        {
            arrMF = kRootGO.GetComponentsInChildren<MeshFilter>(true);
            ForStaticCombineMesh(mapMGO, kRootGO, arrMF);
        }
        var kIter = mapMGO.GetEnumerator();
        while (kIter.MoveNext())
        {
            StaticBatchingUtility.Combine(kIter.Current.Value.listGO.ToArray(), kIter.Current.Value.kSubRoot);
        }
    }

    public delegate bool ON_GAME_OBJECT_CONDITION(GameObject kGO);
    /// <summary>
    /// The walker always returns true, so every node under kRootGO is visited and fnCondition only
    /// picks whose layer changes; with no condition, every node gets iLayer.
    /// </summary>
    public static void SetAllLayer(GameObject kRootGO, int iLayer, ON_GAME_OBJECT_CONDITION fnCondition = null)
    {
        IxNodeTraveler.ON_WALK lambWalker = delegate(Transform kTRS)
        {
            if (fnCondition != null)
            {
                if (fnCondition(kTRS.gameObject))
                {
                    kTRS.gameObject.layer = iLayer;
                }
                return true;
            }
            else
            {
                kTRS.gameObject.layer = iLayer;
            }
            return true;
        };
            IxNodeTraveler.TravelNodeFirstStop(kRootGO.transform, lambWalker);
    }

    /// <summary>
    /// Replace removes every ' (Instance)' occurrence, so 'Rock (Instance) (Instance)' becomes
    /// 'Rock'. realName must not be null.
    /// </summary>
    public static string GetOrgMaterialName(string realName)
    {
        return realName.Replace(" (Instance)", string.Empty);
    }

    /// <summary>
    /// Makes enabled MeshRenderers that share the same shader and material name use one Material.
    /// Renderers tagged ReceiveProjectShadow get a separate key, so they never share with untagged
    /// ones. Disabled renderers are left alone, and a duplicate that one of them uses is not
    /// destroyed.
    /// </summary>
    public static void MegerMaterial(GameObject kRootGO)
    {
        if (kRootGO == null)
        {
            return;
        }

        MeshRenderer[] kRenders = kRootGO.GetComponentsInChildren<MeshRenderer>(true);
        if (kRenders == null || kRenders.Length == 0)
        {
            return;
        }
        // Maximum capacity is 512, so a key longer than that makes Append throw.
        System.Text.StringBuilder kTempSb = new System.Text.StringBuilder(256, 512);
        Dictionary<string, Material> dicExistMats = new Dictionary<string, Material>();
        HashSet<Material> setSkippedMats = new HashSet<Material>();
        // The first pass records the materials used by disabled renderers, so the second pass
        // never destroys one of them, even when it redirects enabled renderers away from it.
        for (int i = 0; i < kRenders.Length; ++i)
        {
            if (kRenders[i].enabled == false)
            {
                setSkippedMats.UnionWith(kRenders[i].sharedMaterials);
            }
        }
        for (int i = 0; i < kRenders.Length; ++i)
        {
            if (kRenders[i].enabled == false)
            {
                continue;
            }
            Material[] arrMats = kRenders[i].sharedMaterials;
            if (arrMats == null || arrMats.Length == 0)
            {
                continue;
            }
            for (int j = 0; j < arrMats.Length; ++j)
            {
                if (arrMats[j] == null)
                {
                    continue;
                }
                string strShaderName = "ns";
                if (arrMats[j].shader != null)
                {
                    strShaderName = arrMats[j].shader.name;
                }
                kTempSb.Remove(0, kTempSb.Length);
                kTempSb.Append(strShaderName);
                kTempSb.Append("#");
                kTempSb.Append(arrMats[j].name);
                if (kRenders[i].CompareTag(RECEIVE_PROJECT_SHADOW_TAG))
                {
                    kTempSb.Append("_ReceiveShadow");
                }
                // Replace matches anywhere, so 'Std#Rock (Instance)_ReceiveShadow' becomes
                // 'Std#Rock_ReceiveShadow', the same key as the uninstanced 'Rock' material on a
                // tagged renderer; 'ns' is the shader part when there is no shader.
                string strRealName = GetOrgMaterialName(kTempSb.ToString());
                Material kExistMat;

                // Three cases. If the slot already holds the pooled material, it stays. If the
                // pooled one is alive, this duplicate is scheduled for Destroy unless a disabled
                // renderer uses it, and the slot is redirected. If the pooled one has been
                // destroyed, this material replaces it in the pool.
                if (dicExistMats.TryGetValue(strRealName, out kExistMat))
                {
                    if (arrMats[j] == kExistMat)
                    {
                        continue;
                    }
                    if (kExistMat != null)
                    {
                        if (!setSkippedMats.Contains(arrMats[j]))
                        {
                            GameObject.Destroy(arrMats[j]);
                        }
                        arrMats[j] = kExistMat;
                    }
                    else
                    {
                        dicExistMats[strRealName] = arrMats[j];
                    }
                }
                else
                {
                    dicExistMats[strRealName] = arrMats[j];
                }
            }
            // sharedMaterials returns a copy of the array, so the edits only apply once it is
            // assigned back.
            kRenders[i].sharedMaterials = arrMats;
        }
    }

    /// <summary>
    /// Swaps each shader whose name contains 'AlphaCutOff' for the one named with that text
    /// replaced by 'Transparent', for example 'Scene/AlphaCutOff' to 'Scene/Transparent'. Going
    /// through Renderer.materials works on per-renderer instances and leaves the shared assets as
    /// they are. An unresolved name is logged and that slot keeps its shader.
    /// </summary>
    public static void ReplaceAllAlphaCutOffShader(GameObject kRootGO)
    {
        if (kRootGO == null)
        {
            return;
        }
        Renderer[] arrRenders = kRootGO.GetComponentsInChildren<Renderer>(true);
        if (arrRenders == null || arrRenders.Length == 0)
        {
            return;
        }
        for (int i = 0; i < arrRenders.Length; ++i)
        {
            if (arrRenders[i].materials == null)
            {
                continue;
            }
            for (int j = 0; j < arrRenders[i].materials.Length; ++j)
            {
                if (arrRenders[i].materials[j] == null)
                {
                    continue;
                }
                Shader shader = arrRenders[i].materials[j].shader;
                if (shader == null)
                {
                    continue;
                }
                if (shader.name.IndexOf("AlphaCutOff") == -1)
                {
                    continue;
                }
                string strNewShader = shader.name.Replace("AlphaCutOff", "Transparent");
                shader = Shader.Find(strNewShader);
                if (shader == null)
                {
                    Logger.LogWarn("Can not find shader: " + strNewShader);
                    continue;
                }
                arrRenders[i].materials[j].shader = shader;
            }
        }
    }

    /// <summary>
    /// Gives half-extents and the local center, each scaled per axis by lossy scale (or by 1 with
    /// ignoreScale), with no rotation or position applied. A box of size (2,4,2) at scale (3,1,1)
    /// gives extents (3,2,1). Spheres use the radius on all axes; capsules use the radius on x and
    /// z and half the height on y, without reading their direction. Any other collider type leaves
    /// both outputs zero.
    /// </summary>
    public static void GetColliderExtendAndCenter(Collider kCld, out Vector3 vec3Center, out Vector3 vec3Ext, bool ignoreScale = false)
    {
        vec3Ext = Vector3.zero;
        vec3Center = Vector3.zero;
        Vector3 vec3LossyScale = kCld.gameObject.transform.lossyScale;

        BoxCollider kBoxCld = kCld as BoxCollider;
        if (ignoreScale)
        {
            vec3LossyScale.x = vec3LossyScale.y = vec3LossyScale.z = 1f;
        }
        if (kBoxCld != null)
        {
            vec3Ext.x = kBoxCld.size.x * 0.5f * vec3LossyScale.x;
            vec3Ext.y = kBoxCld.size.y * 0.5f * vec3LossyScale.y;
            vec3Ext.z = kBoxCld.size.z * 0.5f * vec3LossyScale.z;
            vec3Center.x = kBoxCld.center.x * vec3LossyScale.x;
            vec3Center.y = kBoxCld.center.y * vec3LossyScale.y;
            vec3Center.z = kBoxCld.center.z * vec3LossyScale.z;
        }
        SphereCollider kSphereCld = kCld as SphereCollider;
        if (kSphereCld != null)
        {
            vec3Ext.x = kSphereCld.radius * vec3LossyScale.x;
            vec3Ext.y = kSphereCld.radius * vec3LossyScale.y;
            vec3Ext.z = kSphereCld.radius * vec3LossyScale.z;
            vec3Center.x = kSphereCld.center.x * vec3LossyScale.x;
            vec3Center.y = kSphereCld.center.y * vec3LossyScale.y;
            vec3Center.z = kSphereCld.center.z * vec3LossyScale.z;
        }
        CapsuleCollider kCapsuleCld = kCld as CapsuleCollider;
        if (kCapsuleCld != null)
        {
            vec3Ext.x = kCapsuleCld.radius * vec3LossyScale.x;
            vec3Ext.y = kCapsuleCld.height * 0.5f * vec3LossyScale.y;
            vec3Ext.z = kCapsuleCld.radius * vec3LossyScale.z;
            vec3Center.x = kCapsuleCld.center.x * vec3LossyScale.x;
            vec3Center.y = kCapsuleCld.center.y * vec3LossyScale.y;
            vec3Center.z = kCapsuleCld.center.z * vec3LossyScale.z;
        }
    }

    /// <summary>
    /// Shared by GetCircleRandomWalkalePoint; after a call it holds the last computed path.
    /// </summary>
    public static NavMeshPath navMeshpath = new NavMeshPath();
    /// <summary>
    /// Picks a reachable NavMesh point on a circle of fRadius around vec3Center. Starting from a
    /// random angle, it tries up to 12 directions 30° apart, one full turn. For each, a ray cast
    /// down from 1000 units above hits the SceneWalkable layer, the hit is snapped to the Default
    /// area within 0.05, and a path from the center is computed. If no direction passes, it returns
    /// vec3Center.
    /// </summary>
    public static Vector3 GetCircleRandomWalkalePoint(Vector3 vec3Center, float fRadius)
    {
        int iSceneWalkableMask = 1 << LayerMask.NameToLayer("SceneWalkable");
        int iNormalMask = 1 << NavMesh.GetAreaFromName("Default");
        Vector3 vec3SelectRandDir = Vector3.left;
        float fRandAngle = UnityEngine.Random.Range(0f, 360f);
        Quaternion kBigRotator = Quaternion.AngleAxis(fRandAngle, Vector3.up);

        vec3SelectRandDir = kBigRotator * vec3SelectRandDir;
        vec3SelectRandDir.Normalize();

        Quaternion kSmallRotator = Quaternion.AngleAxis(30f, Vector3.up);

        Vector3 vec3RandomWalkableSrc;
        Vector3 vec3RandomWalkableDest;
        RaycastHit kHit;
        NavMeshHit kNavMeshHit;

        for (int i = 0; i < 12; ++i)
        {
            vec3RandomWalkableSrc = vec3Center + vec3SelectRandDir * fRadius;
            vec3RandomWalkableDest = vec3RandomWalkableSrc + Vector3.up * 1000f;
            if (Physics.Raycast(vec3RandomWalkableDest, Vector3.down, out kHit, 2000f, iSceneWalkableMask))
            {
                if (NavMesh.SamplePosition(kHit.point, out kNavMeshHit, 0.05f, iNormalMask))
                {
                    bool bRandPointValid = NavMesh.CalculatePath(vec3Center, kNavMeshHit.position, NavMesh.AllAreas, navMeshpath);
                    // A path may end short of its target, so the point is accepted only when the
                    // last corner matches it in x and z; height is ignored.
                    if (bRandPointValid && navMeshpath.corners != null && navMeshpath.corners.Length > 0)
                    {
                        Vector3 vec3Last = navMeshpath.corners[navMeshpath.corners.Length - 1];
                        if (Mathf.Approximately(kNavMeshHit.position.x, vec3Last.x))
                        {
                            if (Mathf.Approximately(kNavMeshHit.position.z, vec3Last.z))
                            {
                                return kNavMeshHit.position;
                            }
                        }
                    }
                }
            }
            vec3SelectRandDir = kSmallRotator * vec3SelectRandDir;
            vec3SelectRandDir.Normalize();
        }
        return vec3Center;
    }

    /// <summary>
    /// Heading in degrees, clockwise from +Z as seen from above. The sign of the cross product's y
    /// picks the side: for (1,0,0), forward × right = (0,1,0), giving 90; for (-1,0,0) the result
    /// is 360 - 90 = 270. Only unit forward hits the first check, so (0,0,2) yields 360.
    /// </summary>
    public static float Vector3ToAngle(Vector3 vec3Face)
    {
        if (vec3Face == Vector3.forward)
        {
            return 0;
        }
        else if (vec3Face == -Vector3.forward)
        {
            return 180;
        }
        Vector3 v = Vector3.Cross(Vector3.forward, vec3Face);
        float fAngle = Vector3.Angle(Vector3.forward, vec3Face);
        if (v.y > 0)
        {
            return fAngle;
        }
        return (360f - fAngle);
    }

    /// <summary>
    /// Inverse of Vector3ToAngle for flat directions: 90 rotates +Z about +Y to (1,0,0), and 270
    /// rotates it to (-1,0,0).
    /// </summary>
    public static Vector3 AngleToVecter3(float fAngle)
    {
        var rotation = Quaternion.AngleAxis(fAngle, Vector3.up);
        return rotation * Vector3.forward;
    }

    protected static Vector3[] ms_arrForPointInWindow = new Vector3[4];
    /// <summary>
    /// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so entries 0 and 2
    /// bound the test, which is inclusive on the edges and ignores z. vec3Pos must be in the rect's
    /// world space, and a rotated rect is treated as the box spanned by those two corners.
    /// </summary>
    public static bool IsPointInWindow(Vector3 vec3Pos, RectTransform kRTF)
    {
        if (kRTF == null)
        {
            return false;
        }
        kRTF.GetWorldCorners(IxMisc.ms_arrForPointInWindow);
        if (vec3Pos.x >= IxMisc.ms_arrForPointInWindow[0].x &&
            vec3Pos.x <= IxMisc.ms_arrForPointInWindow[2].x &&
            vec3Pos.y >= IxMisc.ms_arrForPointInWindow[0].y &&
            vec3Pos.y <= IxMisc.ms_arrForPointInWindow[2].y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Draws in pixel coordinates from the bottom-left. The texture is set before SetPass binds
    /// the material. GL.wireframe is left at bWireframe afterwards.
    /// </summary>
    public static void DrawTexture(Texture kTex, Rect rcTex, Color kTintColor, Material kMat, Rect rcDest, bool bWireframe = false)
    {
        GL.PushMatrix();
        kMat.SetTexture("_MainTex", kTex);
        kMat.SetPass(0);
        GL.LoadPixelMatrix();
        GL.wireframe = bWireframe;
        // Corners run bottom-left, top-left, top-right, bottom-right, each with the matching rcTex
        // corner, so rcTex is in texture coordinates where 0..1 spans the whole texture.
        GL.Begin(GL.QUADS);
        {
            GL.Color(kTintColor);
            GL.MultiTexCoord2(0, rcTex.xMin, rcTex.yMin);
            GL.Vertex3(rcDest.xMin, rcDest.yMin, 0);

            GL.MultiTexCoord2(0, rcTex.xMin, rcTex.yMax);
            GL.Vertex3(rcDest.xMin, rcDest.yMax, 0);

            GL.MultiTexCoord2(0, rcTex.xMax, rcTex.yMax);
            GL.Vertex3(rcDest.xMax, rcDest.yMax, 0);

            GL.MultiTexCoord2(0, rcTex.xMax, rcTex.yMin);
            GL.Vertex3(rcDest.xMax, rcDest.yMin, 0);
        }
        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// Unlike DrawTexture, it binds no material pass and loads no matrix, so the caller must set
    /// both first.
    /// </summary>
    public static void DrawLine(Vector3 vec3Begin, Vector3 vec3End, Color kTintColor)
    {
        GL.Begin(GL.LINES);
        {
            GL.Color(kTintColor);
            GL.Vertex3(vec3Begin.x, vec3Begin.y, vec3Begin.z);
            GL.Vertex3(vec3End.x, vec3End.y, vec3End.z);
        }
        GL.End();
    }

    /// <summary>
    /// Mouse counts while held; touch counts only in its Began frame. With a touch, the first
    /// touch's pointer is checked, else the mouse's. The check needs an EventSystem.current.
    /// </summary>
    public static bool IsHoldInUI()
    {
        if (Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            // -1 is EventSystem's pointer id for the left mouse button.
            int iPointerId = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1;
            if (EventSystem.current.IsPointerOverGameObject(iPointerId))
            {
                return true;
            }
        }
        return false;
    }

}
