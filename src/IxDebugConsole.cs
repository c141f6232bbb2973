/*
 * Builds an on-screen log from the "_DebugConsole" prefab and appends colour-tagged messages to
 * it. Initialize creates the prefab, keeps it across scene loads and adds this component, whose
 * Awake finds the child nodes by name and wires the Switch button to OnSwitch. Each TextOut method
 * checks its static flag, appends a rich-text colour span to one shared StringBuilder and calls
 * Refresh. Refresh trims the buffer, copies it into the Text and, while following is on, sets the
 * scroll bar value to 0. IxForDebugConsoleScrollbar turns following off while the pointer is over
 * the bar.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// 调试“输出”窗口
public class IxDebugConsole : MonoBehaviour
{
    /// <summary>
    /// Warnings are dropped by default, unlike the other three kinds; every TextOut call reads its
    /// flag, so any flag can be changed at runtime.
    /// </summary>
    public static bool WARNING_ENABLE = false;

    public static IxDebugConsole ms_kSig = null;

    RawImage m_kInfoWnd = null;

    Text m_kText = null;
    Scrollbar m_kScrollBar = null;
    /// <summary>
    /// While true, Refresh sets the scroll bar value to 0 after each message;
    /// IxForDebugConsoleScrollbar clears it on pointer enter and sets it on pointer up or exit.
    /// </summary>
    bool m_bNeedRefreshScrollBarPos = false;

    GameObject m_kSingleTextBK = null;
    Text m_kSingleText = null;

    /// <summary>
    /// 0 hides both panels, 1 shows only the full log window, 2 shows only the single-line box;
    /// OnSwitch advances it.
    /// </summary>
    int m_iShowState = 0;

    /// <summary>
    /// Holds the whole log as rich text; each TextOut method appends to it, and Refresh trims it to
    /// about 5000 characters.
    /// </summary>
    StringBuilder m_kTmpSB = null;

    //--------------------------
    public IxDebugConsole()
    {
        // Only the first instance registers itself and gets a buffer; a later one logs an error
        // and returns before any setup.
        if (ms_kSig != null)
        {
            Logger.LogError("This is a singlon: " + this, true, false);
            return;
        }

        ms_kSig = this;

        m_kTmpSB = new StringBuilder();

        m_bNeedRefreshScrollBarPos = true;

        m_iShowState = 0;
    }

    public static bool NORMAL_ENABLE = true;
    public static bool ERROR_ENABLE = true;
    public static bool SYS_ENABLE = true;

    public static void Initialize()
    {
        // 添加“调试信息”节点
        GameObject debugConsole = Instantiate(Resources.Load("_DebugConsole")) as GameObject;
        DontDestroyOnLoad(debugConsole);
        // Adding the component here runs its Awake, which relies on the prefab's child nodes
        // already existing.
        debugConsole.AddComponent<IxDebugConsole>();
    }

    //--------------------------
    void Awake ()
    {
        // 把Canvas设一个大点的Order，让它能显示在最上层
        Canvas canvas = this.gameObject.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = this.gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
        canvas.sortingOrder = 9900;

        // Each lookup below expects the named node to exist; the log window starts hidden to match
        // show state 0.
        Transform infoWndTrans = IxNodeTraveler.FindFirstNodeByName(this.transform, "InfoWnd");
        m_kInfoWnd = infoWndTrans.GetComponent<RawImage>();
        m_kInfoWnd.gameObject.SetActive(false);

        // Scroll bar and text
        Transform sbTrans = IxNodeTraveler.FindFirstNodeByName(infoWndTrans, "Scrollbar");
        m_kScrollBar = sbTrans.GetComponent<Scrollbar>();
        m_kScrollBar.size = 0.3f;
        m_kScrollBar.value = 1.0f;
        // Adds the pointer handler that pauses following while the user works the bar.
        m_kScrollBar.gameObject.AddComponent<IxForDebugConsoleScrollbar>();

        sbTrans = IxNodeTraveler.FindFirstNodeByName(infoWndTrans, "InfoText");
        m_kText = sbTrans.GetComponent<Text>();
        m_kText.supportRichText = true;
        m_kText.text = string.Empty;

        // swith button
        Transform switchTrans = IxNodeTraveler.FindFirstNodeByName(this.transform, "Switch");
        Button switchButton = switchTrans.GetComponent<Button>();
        switchButton.onClick.AddListener(OnSwitch);

        // single text
        Transform singleTextTrans = IxNodeTraveler.FindFirstNodeByName(this.transform, "st_bk");
        m_kSingleTextBK = singleTextTrans.gameObject;
        m_kSingleTextBK.SetActive(false);
        // The single-line Text is taken from the first child of st_bk.
        sbTrans = singleTextTrans.GetChild(0);
        m_kSingleText = sbTrans.GetComponent<Text>();
        m_kSingleText.text = string.Empty;
    }

    //--------------------------
    public void OnSwitch()
    {
        // Returns when Awake has not found the panels.
        if (m_kInfoWnd == null || m_kSingleTextBK == null)
        {
            return;
        }

        // Example: from state 2 the increment gives 3, which wraps to 0 and hides both panels.
        m_iShowState++;
        if (m_iShowState > 2)
        {
            m_iShowState = 0;
        }

        if (m_iShowState == 0)
        {
            if (m_kInfoWnd.gameObject.activeSelf == true)
            {
                m_kInfoWnd.gameObject.SetActive(false);
            }

            if (m_kSingleTextBK.activeSelf == true)
            {
                m_kSingleTextBK.SetActive(false);
            }

            return;
        }

        if (m_iShowState == 1)
        {
            if (m_kInfoWnd.gameObject.activeSelf == false)
            {
                m_kInfoWnd.gameObject.SetActive(true);
            }

            if (m_kSingleTextBK.activeSelf == true)
            {
                m_kSingleTextBK.SetActive(false);
            }

            return;
        }

        if (m_iShowState == 2)
        {
            if (m_kInfoWnd.gameObject.activeSelf == true)
            {
                m_kInfoWnd.gameObject.SetActive(false);
            }

            if (m_kSingleTextBK.activeSelf == false)
            {
                m_kSingleTextBK.SetActive(true);
            }

            return;
        }
    }

    /// <summary>
    /// Replaces the single-line text only; the enable flags and the log buffer are not touched.
    /// </summary>
    public void TextOutSingle(string strText)
    {
        m_kSingleText.text = strText;
    }

    void Refresh()
    {
        // Trimming before the copy keeps the shown text near 5000 characters; every call copies
        // the whole buffer again.
        CutTooLongString();

        m_kText.text = m_kTmpSB.ToString();

        if (m_bNeedRefreshScrollBarPos == true)
        {
            m_kScrollBar.value = 0.0f;
        }
    }

    public bool needRefreshScrollBarPos
    {
        get
        {
            return m_bNeedRefreshScrollBarPos;
        }
        set
        {
            m_bNeedRefreshScrollBarPos = value;
        }
    }

    /// <summary>
    /// Drops the oldest text to keep about 5000 characters. The cut moves forward to just past the
    /// next entry's end ("</color>\n"), so no half entry or half colour tag is left, even when a
    /// message holds line breaks. Example: with length 5300 the excess is 300; if the next entry
    /// ends at 320, the first 321 characters go and 4979 remain. If no entry ends after the cut
    /// but the last, exactly the excess is removed, so the newest message stays.
    /// </summary>
    void CutTooLongString()
    {
        if (m_kTmpSB.Length > 5000)
        {
            int iCut = m_kTmpSB.Length - 5000;
            string strCut = m_kTmpSB.ToString();
            int iFind = strCut.IndexOf("</color>\n", iCut);
            if (iFind != -1 && iFind + 9 < strCut.Length)
            {
                iCut = iFind + 9;
            }

            m_kTmpSB.Remove(0, iCut);
        }
    }


    //--------------------------
    public void TextOutNormal(string strText)
    {
        if (NORMAL_ENABLE == false)
        {
            return;
        }

        // Every entry ends with "</color>\n", the marker CutTooLongString looks for when it drops
        // old text.
        m_kTmpSB.Append("<color=#FFFFFF");
        m_kTmpSB.Append(">");
        m_kTmpSB.Append(strText);
        m_kTmpSB.Append("</color>\n");

        Refresh();
    }

    public void TextOutWarning(string strText)
    {
        if (WARNING_ENABLE == false)
        {
            return;
        }

        // Yellow span, same layout as a normal entry.
        m_kTmpSB.Append("<color=#FFFF00");
        m_kTmpSB.Append(">");
        m_kTmpSB.Append(strText);
        m_kTmpSB.Append("</color>\n");

        Refresh();
    }

    public void TextOutError(string strText)
    {
        if (ERROR_ENABLE == false)
        {
            return;
        }

        // Red span, same layout as a normal entry.
        m_kTmpSB.Append("<color=#FF0000");
        m_kTmpSB.Append(">");
        m_kTmpSB.Append(strText);
        m_kTmpSB.Append("</color>\n");

        Refresh();
    }

    public void TextOutSys(string strText)
    {
        if (SYS_ENABLE == false)
        {
            return;
        }

        // Green span, same layout as a normal entry.
        m_kTmpSB.Append("<color=#10FF40");
        m_kTmpSB.Append(">");
        m_kTmpSB.Append(strText);
        m_kTmpSB.Append("</color>\n");

        Refresh();
    }
}
