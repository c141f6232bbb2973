/*
 * Tells the debug console when the pointer is on its scroll bar. Entering stops Refresh from
 * moving the bar, and releasing or leaving lets it move again, so the user can scroll back while
 * messages keep arriving.
 */
using UnityEngine.EventSystems;

public class IxForDebugConsoleScrollbar : EventTrigger
{
    public IxForDebugConsoleScrollbar()
    {
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (IxDebugConsole.ms_kSig != null)
        {
            IxDebugConsole.ms_kSig.needRefreshScrollBarPos = false;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (IxDebugConsole.ms_kSig != null)
        {
            IxDebugConsole.ms_kSig.needRefreshScrollBarPos = true;
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (IxDebugConsole.ms_kSig != null)
        {
            IxDebugConsole.ms_kSig.needRefreshScrollBarPos = true;
        }
    }
}
