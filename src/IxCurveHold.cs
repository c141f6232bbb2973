/*
 * Keeps two animation curves set in the Inspector and exposes the first instance built through the
 * static ms_kSig.
 */
using UnityEngine;

public class IxCurveHold : MonoBehaviour {

    public static IxCurveHold ms_kSig = null;

    public AnimationCurve _Curve0;
    public AnimationCurve _Curve1;

    //------------------------
    public IxCurveHold()
    {
        // A later instance logs an error and does not replace ms_kSig.
        if (ms_kSig != null)
        {
            Logger.LogError("This is a singlon: " + this, true, false);
            return;
        }

        ms_kSig = this;
    }
}
