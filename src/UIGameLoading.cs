/*
 * Shows loading progress as text: setting progress writes a whole percentage into the loadingText
 * format.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameLoading : MonoBehaviour {

	public Text progressLabel;

    private float mProgress;

    private string mLoadingText;

    void Awake()
    {
        GameUtility.SetActiveSelf(this.gameObject, false);
    }

    /// <summary>
    /// 进度值
    /// </summary>
    public float progress
    {
        set
        {
            mProgress = value;
            // progress is a fraction, so 0.456 becomes 45 in the format. loadingText must be set
            // first, since a null format makes string.Format throw.
            progressLabel.text = string.Format(mLoadingText, Mathf.FloorToInt(mProgress * 100));
        }
        get
        {
            return mProgress;
        }
    }

    public string loadingText { set { mLoadingText = value; } }
}
