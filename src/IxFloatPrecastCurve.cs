/*
 * Holds three Inspector-set curve sets, each a height curve, an XZ speed curve and a float point,
 * plus an array of extra curves, exposed through the singleton ms_kSig. GetCurve builds the three
 * FLOAT_CURVE_INFO entries on its first call and returns them by index; GetExtCurve reads the
 * extra array directly.
 */
using UnityEngine;

// 头顶悬浮文字的运动曲线等
public class IxFloatPrecastCurve : MonoBehaviour
{
    public class FLOAT_CURVE_INFO
    {
        public AnimationCurve _HeightCurve;
        public AnimationCurve _XZSpeedCurve;
        public Vector2 _FloatPoint;
    }

    public static IxFloatPrecastCurve ms_kSig = null;

    public AnimationCurve _HeightCurve0;
    public AnimationCurve _XZSpeedCurve0;
    public Vector2 _FloatPoint0;

    public AnimationCurve _HeightCurve1;
    public AnimationCurve _XZSpeedCurve1;
    public Vector2 _FloatPoint1;

    public AnimationCurve _HeightCurve2;
    public AnimationCurve _XZSpeedCurve2;
    public Vector2 _FloatPoint2;

    public AnimationCurve[] _ExtCurves;

    /// <summary>
    /// Empty until the first GetCurve call fills all three slots.
    /// </summary>
    protected FLOAT_CURVE_INFO[] _FCI = new FLOAT_CURVE_INFO[3];

    //-------------------------
    public IxFloatPrecastCurve()
    {
        if (ms_kSig != null)
        {
            Logger.LogError("This is a singlon: " + this, true, false);
            return;
        }

        ms_kSig = this;
    }

    void RefreshInternalData()
    {
        // The three entries are new objects; the curve references are shared with the fields, and
        // each float point is copied as a Vector2 value.
        for (int i = 0; i < _FCI.Length; i++)
        {
            _FCI[i] = new FLOAT_CURVE_INFO();
        }

        _FCI[0]._HeightCurve = _HeightCurve0;
        _FCI[0]._XZSpeedCurve = _XZSpeedCurve0;
        _FCI[0]._FloatPoint = _FloatPoint0;

        _FCI[1]._HeightCurve = _HeightCurve1;
        _FCI[1]._XZSpeedCurve = _XZSpeedCurve1;
        _FCI[1]._FloatPoint = _FloatPoint1;

        _FCI[2]._HeightCurve = _HeightCurve2;
        _FCI[2]._XZSpeedCurve = _XZSpeedCurve2;
        _FCI[2]._FloatPoint = _FloatPoint2;
    }

    public FLOAT_CURVE_INFO GetCurve(int iIndex)
    {
        // Only indices 0 to 2 have an entry; 3 or more returns null.
        if (iIndex >= _FCI.Length)
        {
            return null;
        }

        // A null first slot means the table has not been built. After it is built, reassigning a
        // field or changing a float point is not reflected in the table.
        if (_FCI[0] == null)
        {
            RefreshInternalData();
        }

        return _FCI[iIndex];
    }

    public AnimationCurve GetExtCurve(int iIndex)
    {
        if (_ExtCurves == null)
        {
            return null;
        }

        // Returns null when the array is unset or the index is past its end.
        if (iIndex >= _ExtCurves.Length)
        {
            return null;
        }

        return _ExtCurves[iIndex];
    }

}
