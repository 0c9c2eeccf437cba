// Unity UI stand-in (UnityEngine.UI, .Events, .EventSystems): the components that src/ and the host
// call. Nothing is drawn; a click is the host invoking the Button or Toggle.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text; }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public void SetNativeSize() { }
    }

    public struct SpriteState { public Sprite pressedSprite; }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public SpriteState spriteState;
    }

    public class ToggleGroup : Behaviour { }

    /// In a group (the toggles under it), turning one on turns the others off; each change raises
    /// onValueChanged.
    public class Toggle : Behaviour
    {
        bool on;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                for (int i = 0; value && group != null && i < group.transform.childCount; i++)
                {
                    var other = group.transform.GetChild(i).GetComponent<Toggle>();
                    if (other != null && other != this && other.group == group) other.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (var call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        void Awake() { current = this; }

        /// True when the frame's press was a UI click.
        public bool IsPointerOverGameObject() { return Input.OverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return Input.OverUI; }
    }
}
