// Stand-in for the Unity engine's UI packages (UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.UI): events, pointer data and the UI components' state. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners added at run time are not copied with the object, as in Unity.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners;

        private List<UnityAction> Listeners => _listeners ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Listeners.Add(call);
        public void RemoveListener(UnityAction call) => Listeners.Remove(call);

        public void Invoke()
        {
            // Only listeners added with AddListener run here, whereas Unity also calls the
            // persistent listeners set up in the editor.
            foreach (UnityAction call in Listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    // Fields are [SerializeField] so that copies of game subclasses keep them, as in Unity.
    public class Graphic : MonoBehaviour
    {
        private static Material s_defaultMaterial;

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_defaultMaterial == null)
                    s_defaultMaterial = new Material(Shader.Find("UI/Default"));
                return s_defaultMaterial;
            }
        }

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultGraphicMaterial;
            set => m_Material = value;
        }

        /// <summary>
        /// Returns material unchanged, whereas Unity first passes it through the object's material
        /// modifier components, such as Mask.
        /// </summary>
        public virtual Material materialForRendering => material;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class InputField : MonoBehaviour
    {
    }
}
