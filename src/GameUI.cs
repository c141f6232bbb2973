/*
 * Holds one alert dialog and one loading screen, each built from a Resources prefab by InitBaseUI,
 * and forwards the static calls to them. InitBaseUI has to run before any other method here,
 * because the others use the stored components directly. Showing and hiding the loading screen
 * toggle its object's active state, while the text and progress are written straight to the
 * component.
 */
using UnityEngine;

/// <summary>
/// 启动器的基础界面：对话框（UIAlert）和加载界面（UIGameLoading）
/// </summary>
public class GameUI
{
    private static UIAlert mAlert;
    private static UIGameLoading mGameLoading;

    // 从Resources创建对话框和加载界面，只创建一次
    public static void InitBaseUI()
    {
        if (mAlert == null)
        {
            mAlert = (Object.Instantiate(Resources.Load("UIAlert")) as GameObject).GetComponent<UIAlert>();
        }
        if (mGameLoading == null)
        {
            mGameLoading = (Object.Instantiate(Resources.Load("UIGameLoading")) as GameObject).GetComponent<UIGameLoading>();
        }
    }

    public static void Alert(string msg, string title, int buttons, UIAlert.CloseHandler closeHandler, string okLabel = null, string cancelLabel = null)
    {
        mAlert.Alert(msg, title, buttons, closeHandler, okLabel, cancelLabel);
    }

    public static void ShowGameLoading(string text)
    {
        mGameLoading.loadingText = text;
        GameUtility.SetActiveSelf(mGameLoading.gameObject, true);
    }

    public static void SetLoadingProgress(float progress)
    {
        mGameLoading.progress = progress;
    }

    public static void HideGameLoading()
    {
        GameUtility.SetActiveSelf(mGameLoading.gameObject, false);
    }
}
