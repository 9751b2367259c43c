// Stand-in for the Unity engine: uGUI, TextMeshPro and UI Toolkit, without drawing or layout.
// Controls raise onValueChanged when their value changes; VisualTreeAsset.Load is the host's call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Slider : MonoBehaviour
    {
        float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => current;
            set { if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class Toggle : MonoBehaviour
    {
        bool on = true;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int current;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        // -1: nothing chosen, as when a placeholder shows.
        public int value
        {
            get => current;
            set { if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }

        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> labels) => options.AddRange(labels.Select(l => new OptionData(l)));
    }
}

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public enum LengthUnit { Pixel, Percent }

    public struct Length
    {
        public float value;
        public LengthUnit unit;

        public Length(float value, LengthUnit unit = LengthUnit.Pixel) { this.value = value; this.unit = unit; }

        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
    }

    public struct Scale
    {
        public Vector3 value;
        public Scale(Vector2 scale) { value = scale; }
    }

    // The inline style: it keeps what is set so that it can be read back.
    public class Style
    {
        public DisplayStyle display;
        public Length width, left, top, right;
        public float opacity = 1f;
        public Scale scale = new Scale(new Vector2(1f, 1f));
    }

    public class VisualElement
    {
        internal readonly List<VisualElement> children = new List<VisualElement>();
        public string name;
        public Style style { get; } = new Style();

        // No layout here: the box starts at the element's left and top and has no size.
        public Rect worldBound => new Rect(style.left.value, style.top.value, 0f, 0f);

        // The stand-in draws at screen scale, so no panel object is needed (see RuntimePanelUtils).
        public IPanel panel => null;

        public IEnumerable<VisualElement> Children() => children;

        // The first descendant of type T with that name, depth first.
        public T Q<T>(string name) where T : VisualElement =>
            children.Select(c => c is T t && c.name == name ? t : c.Q<T>(name)).FirstOrDefault(found => found != null);
    }

    public interface IPanel { }

    public static class RuntimePanelUtils
    {
        // Panels here are at screen scale: a top-left screen point is already a panel point.
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition) => screenPosition;
    }

    public class TextElement : VisualElement
    {
        public string text = "";
    }

    public class Label : TextElement { }

    public class Button : TextElement
    {
        public Action clicked;
    }

    public class VisualTreeAsset : Object
    {
        XElement uxml;

        // Host: reads a .uxml file of VisualElement, Label and Button elements with name and text.
        public static VisualTreeAsset Load(string path) => new VisualTreeAsset { uxml = XElement.Load(path), name = path };

        public VisualElement CloneTree() => Build(uxml);

        static VisualElement Build(XElement element)
        {
            VisualElement built = element.Name.LocalName switch
            {
                "Label" => new Label(),
                "Button" => new Button(),
                _ => new VisualElement(),
            };
            built.name = (string)element.Attribute("name");
            if (built is TextElement text) text.text = (string)element.Attribute("text") ?? "";
            built.children.AddRange(element.Elements().Select(Build));
            return built;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;
        VisualElement root;

        public VisualElement rootVisualElement => root ??= visualTreeAsset.CloneTree();
    }
}
