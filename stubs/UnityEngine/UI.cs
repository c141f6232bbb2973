// Stand-in for the Unity engine, not Unity itself: the UI and event-system components that src/
// calls. Nothing is drawn; a click is onClick.Invoke(), and the host says what the pointer is over.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public bool supportRichText = true;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class RawImage : Behaviour { }

    public class Scrollbar : Behaviour
    {
        public float size;
        public float value;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            List<Action> m_listCalls = new List<Action>();

            public void AddListener(Action call) { m_listCalls.Add(call); }

            public void Invoke()
            {
                foreach (Action call in m_listCalls.ToArray()) call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        // Set by the host: the object under the mouse (pointer -1) and under the touches, if any.
        public GameObject pointerOverObject;
        public GameObject touchOverObject;

        void Awake() { current = this; }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId)
        {
            GameObject go = pointerId < 0 ? pointerOverObject : touchOverObject;
            return go != null && go.activeInHierarchy;
        }
    }
}
