// Stand-in for Unity's UnityEngine.UI controls (Button, Toggle, Slider, Scrollbar, InputField): state holders whose
// events fire as in Unity; a click arrives through IPointerClickHandler.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// colors and targetGraphic are only held here: nothing tints targetGraphic on hover, press
        /// or disable, unlike Unity's color transition.
        /// </summary>
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;

        /// <summary>
        /// Only the interactable field counts here; Unity also makes this false when a parent
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (group != null) { group.RegisterToggle(this); if (on) group.NotifyToggleOn(this); }
                onValueChanged.Invoke(on);
            }
        }

        void OnEnable() { if (group != null) group.RegisterToggle(this); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            if (isOn && group != null && !group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        readonly System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle>();

        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }

        public void NotifyToggleOn(Toggle t)
        {
            foreach (Toggle other in toggles.ToArray())
                if (other != t) other.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        public bool wholeNumbers;
        float current;

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public float normalizedValue
        {
            get => minValue == maxValue ? 0f : (current - minValue) / (maxValue - minValue);
            set => this.value = minValue + (maxValue - minValue) * value;
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged = new ScrollEvent();
        float sizeValue = 0.2f, current;

        public float size { get => sizeValue; set => sizeValue = Mathf.Clamp01(value); }

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp01(value);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>
        /// onEndEdit is never invoked here, as there is no editing session, unlike Unity, which
        /// fires it when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        string current = "";

        public string text
        {
            get => current;
            set
            {
                string v = value ?? "";
                if (current == v) return;
                current = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
