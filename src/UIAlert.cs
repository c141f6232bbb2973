/*
 * Shows a dialog with a title, a message and up to two buttons, and reports which one was clicked.
 * Alert fills the texts, stores the close handler and its argument, and places the buttons from a
 * bit mask. A click on either button goes through OnAlertClose, which hides the dialog and then
 * calls the stored handler. Awake must run before Alert, because Alert writes into the button Text
 * components that Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 系统对话框,通过该类可以弹出一个对话框
/// </summary>
public class UIAlert : MonoBehaviour
{
    /// <summary>
    /// 按钮标记，确认按钮显示
    /// </summary>
    public static int OK = 1;

    /// <summary>
    /// 按钮标记，取消按钮显示
    /// </summary>
    public static int CANCEL = 2;
    /// <summary>
    /// 默认为 OK | CANCEL
    /// </summary>
    protected int mButtons = OK | CANCEL;

    /// <summary>
    /// 确认按钮和取消按钮
    /// </summary>
    public RectTransform okButton;
    public RectTransform cancelButton;

    /// <summary>
    /// 确认按钮上的文字Text
    /// </summary>
    protected Text mOkButtonText;
    /// <summary>
    /// 取消按钮上的文字Text
    /// </summary>
    protected Text mCancelButtonText;

    /// <summary>
    /// 对话框标题文本
    /// </summary>
    public Text titleText;
    /// <summary>
    /// 对话框的内容文本
    /// </summary>
    public Text contentText;
    /// <summary>
    /// 模式窗口的遮罩图片
    /// </summary>
    public Image modelImage;

    /// <summary>
    /// 是否是模式窗口
    /// </summary>
    protected bool mModel;

    /// <summary>
    /// 确认按钮默认文字
    /// </summary>
    protected string mOKLabel = "确定";
    /// <summary>
    /// 取消按钮默认文字
    /// </summary>
    protected string mCancelLabel = "取消";

    /// <summary>
    /// close对话框后的回调
    /// </summary>
    protected CloseHandler mCloseHandler;

    /// <summary>
    /// 回调函数的参数
    /// </summary>
    protected object mArgs;

    /// <summary>
    /// Caches each button's child Text and turns the dialog off through GameUtility.SetActiveSelf.
    /// Calling Alert before this runs would fail on the still-null Text fields.
    /// </summary>
    void Awake()
    {
        okButton.GetComponent<Button>().onClick.AddListener(OnButtonOKClick);
        cancelButton.GetComponent<Button>().onClick.AddListener(OnButtonCancelClick);

        mOkButtonText = okButton.GetComponentInChildren<Text>();
        mCancelButtonText = cancelButton.GetComponentInChildren<Text>();

        GameUtility.SetActiveSelf(this.gameObject, false);
    }

    protected void OnButtonCancelClick()
    {
        OnAlertClose(CANCEL);
    }

    protected void OnButtonOKClick()
    {
        OnAlertClose(OK);
    }

    protected void Reset()
    {

    }

    /// <summary>
    /// 设置button的label
    /// </summary>
    /// <param name="oklabel"></param>
    /// <param name="cancellabel"></param>
    public void SetLabels(string oklabel, string cancellabel)
    {
        // These become the fallback labels for later Alert calls that pass null. They do not
        // change a dialog that is already showing.
        mOKLabel = oklabel;
        mCancelLabel = cancellabel;
    }

    /// <summary>
    /// 启动一个对话框
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="title"></param>
    /// <param name="buttons"></param>
    /// <param name="closeHandler"></param>
    /// <param name="okLabel"></param>
    /// <param name="cancelLabel"></param>
    /// <param name="args"></param>
    /// <param name="model"></param>
    public void Alert(string msg, string title, int buttons, CloseHandler closeHandler, 
        string okLabel = null, string cancelLabel = null, object args = null, bool model = true)
    {
        // Only null falls back to the stored default. An empty string is used as given and shows a
        // blank label.
        mOkButtonText.text = okLabel ?? mOKLabel;
        mCancelButtonText.text = cancelLabel ?? mCancelLabel;
        titleText.text = title;
        contentText.text = msg;

        // This replaces any earlier handler. If a previous Alert was never closed, its handler is
        // never called.
        mCloseHandler = closeHandler;
        mArgs = args;
        // buttons is a bit mask. For example, 3 (OK|CANCEL) shows both buttons, 1 shows OK alone
        // centred, and 2 shows Cancel alone centred.
        mButtons = buttons;

        mModel = model;
        modelImage.enabled = model;

        //设定button的位置
        if ((mButtons & OK) == OK && (mButtons & CANCEL) == CANCEL)
        {
            GameUtility.SetActiveSelf(okButton.gameObject, true);
            GameUtility.SetActiveSelf(cancelButton.gameObject, true);

            // With both buttons shown, they are placed at x = -100 and x = 100, and each keeps its
            // own y.
            okButton.anchoredPosition = new Vector2(-100, okButton.anchoredPosition.y);
            cancelButton.anchoredPosition = new Vector2(100, cancelButton.anchoredPosition.y);
        }
        else if ((mButtons & OK) == OK)
        {
            GameUtility.SetActiveSelf(okButton.gameObject, true);
            GameUtility.SetActiveSelf(cancelButton.gameObject, false);

            // A lone button is centred at x = 0.
            okButton.anchoredPosition = new Vector2(0, okButton.anchoredPosition.y);
        }
        else if ((mButtons & CANCEL) == CANCEL)
        {
            GameUtility.SetActiveSelf(okButton.gameObject, false);
            GameUtility.SetActiveSelf(cancelButton.gameObject, true);

            cancelButton.anchoredPosition = new Vector2(0, cancelButton.anchoredPosition.y);
        }

        // If buttons has neither bit set, for example 0 or 4, no branch runs. Both buttons then
        // keep whatever visibility and position an earlier Alert left.
        GameUtility.SetActiveSelf(this.gameObject, true);
    }

    /// <summary>
    /// 关闭会话
    /// </summary>
    /// <param name="buttonFlag"></param>
    protected void OnAlertClose(int buttonFlag)
    {
        // The dialog is hidden before the handler runs, so a handler can call Alert again to show
        // new content without it being hidden afterwards.
        GameUtility.SetActiveSelf(this.gameObject, false);
        if (mCloseHandler != null)
        {
            // The handler gets the flag of the clicked button and the args from the most recent
            // Alert.
            mCloseHandler(buttonFlag, mArgs);
        }
    }

    /// <summary>
    /// flag is OK or CANCEL, depending on which button closed the dialog.
    /// </summary>
    public delegate void CloseHandler(int flag, object args);
}
