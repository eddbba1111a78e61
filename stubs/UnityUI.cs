// Stand-in of Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and of
// TextMeshPro's TextMeshProUGUI: the components and events that MixTube's scripts use. The player
// (player/) clicks, types and sets them in place of the touch screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> ascoltatori = new List<Delegate>();

        public void RemoveAllListeners()
        {
            ascoltatori.Clear();
        }

        // come in Unity la copia tiene i collegamenti a metodi di oggetti, puntati nella copia
        internal UnityEventBase Copia(Dictionary<Object, Object> mappa)
        {
            var e = (UnityEventBase)MemberwiseClone();
            e.ascoltatori = ascoltatori.Where(d => d.Target is Object).Select(d => mappa.ContainsKey((Object)d.Target) ? Delegate.CreateDelegate(d.GetType(), mappa[(Object)d.Target], d.Method) : d).ToList();
            return e;
        }

        protected void Chiama(params object[] argomenti)
        {
            foreach (Delegate d in ascoltatori.ToList())
            {
                d.DynamicInvoke(argomenti);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            ascoltatori.Add(call);
        }

        public void Invoke()
        {
            Chiama();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            ascoltatori.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            Chiama(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Component
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool valore;

        public bool isOn
        {
            get { return valore; }
            set
            {
                if (valore != value)
                {
                    valore = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class InputField : Component
    {
        public Text textComponent;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        string valore = string.Empty;

        // il testo scritto si vede nel suo componente Text
        public string text
        {
            get { return valore; }
            set
            {
                if (valore != value)
                {
                    valore = value;
                    textComponent.text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : Component
    {
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        int valore;

        public int value
        {
            get { return valore; }
            // Any int is stored and reported as it is, with no clamping, unlike Unity's Dropdown,
            // which clamps the value to the range of its options list.
            set
            {
                if (valore != value)
                {
                    valore = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ScrollRect : Component
    {
        public Vector2 normalizedPosition;
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// An empty class in this stub, unlike Unity, whose PointerEventData carries the pointer's
    /// position, button and click count.
    /// </summary>
    public class PointerEventData
    {
    }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// This stub only logs the GameObject's name, unlike Unity's EventTrigger, which runs the
        /// callbacks registered for the PointerClick event.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("OnPointerClick " + gameObject.name);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // gameManagerMixTube ne ha lo using e non chiama nulla
    public static class SceneManager
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = string.Empty;

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
