/*
 * Places _SplitNum evenly spaced points of a LineRenderer on the straight segment from _StartPos
 * to _EndPos, in play mode and in the editor. Start caches the LineRenderer; Refresh sets the
 * points, either when called or every frame while _UpdateFrame is true.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IxLineRenderSpliter : MonoBehaviour
{
    protected LineRenderer m_kLR = null;

    public bool _UpdateFrame = false;
    public int _SplitNum = 2;

    public Vector3 _StartPos = new Vector3();
    public Vector3 _EndPos = new Vector3();

	// Use this for initialization
	void Start()
    {
        m_kLR = GetComponent<LineRenderer>();

        if (m_kLR == null)
        {
            Logger.LogWarn("Can not find LineRenderer!");
            return;
        }
	}
	
    public void Refresh()
    {
        if (m_kLR == null)
        {
            return;
        }

        m_kLR.SetVertexCount(_SplitNum);

        // 计算初始位置和方向
        Vector3 vTmp;
        Vector3 vLine = _EndPos - _StartPos;
        float fLineLength = vLine.magnitude;

        // Step length between neighbouring points; example: _SplitNum 3 and a length of 10 give 5,
        // so the points lie at 0, 5 and 10.
        float fSubLength = fLineLength / (_SplitNum - 1f);

        // 单位化
        vLine.Normalize();

        for (int i = 0; i < _SplitNum; i++)
        {
            // The last point, i equal to _SplitNum minus 1, lands on _EndPos.
            vTmp = _StartPos + vLine * (fSubLength * i);
            m_kLR.SetPosition(i, vTmp);
        }
    }

	void Update ()
    {
        if (m_kLR == null)
        {
            return;
        }

        // Without this flag, the points change only when Refresh is called.
        if (_UpdateFrame == true)
        {
            Refresh();
        }
	}
}
