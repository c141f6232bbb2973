/*
 * Activates or deactivates an object only when its own flag differs.
 */
using UnityEngine;

public class GameUtility
{
    // 状态不同时才切换显示
    public static void SetActiveSelf(GameObject obj, bool active)
    {
        if (obj.activeSelf != active)
        {
            obj.SetActive(active);
        }
    }
}
