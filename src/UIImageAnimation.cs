/*
 * Plays a list of sprites on this object's Image at framesPerSecond, in play mode only. Update
 * advances at most one frame per call, and Reset restarts from the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(UnityEngine.UI.Image))]
[AddComponentMenu("UI/Image Animation")]
[ExecuteInEditMode]
public class UIImageAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public bool loop = true;
    public List<Sprite> mSpriteNames = new List<Sprite>();
    private Image mImage;
    private bool mActive = true;
    private float mDelta;
    private int mIndex;

    /// <summary>
    /// 贴图帧数
    /// </summary>
    public int frames
    {
        get { return mSpriteNames.Count; }
    }

    /// <summary>
    /// 当前情况下是否在播放动画
    /// </summary>
    public bool isPlaying
    {
        get { return mActive; }
    }

    void Start()
    {
        mImage = GetComponent<Image>();
    }

    void Update()
    {
        // At least two sprites are needed. In edit mode Update still runs but changes nothing.
        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && framesPerSecond > 0f)
        {
            mDelta += Time.deltaTime;
            float rate = 1f / framesPerSecond;

            if (rate < mDelta)
            {
                // Leftover time is kept so timing does not drift. For example, at 30 fps the rate
                // is about 0.0333, so a delta of 0.05 leaves about 0.0167 for the next frame.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;
                    // A non-looping animation stops at this point. The sprite is not set back to
                    // index 0, so the last frame stays shown.
                    mActive = loop;
                }

                if (mActive)
                {
                    mImage.sprite = mSpriteNames[mIndex];
                }
            }
        }
    }

    /// <summary>
    /// Reset the animation to the beginning.
    /// </summary>
    public void Reset()
    {
        mActive = true;
        mIndex = 0;
        // mImage is null until Start runs, so a Reset before Start sets no sprite.
        if (mImage != null && mSpriteNames.Count > 0)
        {
            mImage.sprite = mSpriteNames[mIndex];
        }
    }
}
