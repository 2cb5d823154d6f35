// Stand-in for the Unity engine: the UI pieces the game uses (Image, Button, Canvas) and the
// UnityEvent behind Button.onClick. Nothing is drawn; the host clicks a Button by invoking its
// onClick (Host.ClickButton). In Unity these are MonoBehaviours; here they are plain Behaviours,
// so the engine sends them no script messages.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _Listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in _Listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Canvas : Behaviour
    {
    }
}
