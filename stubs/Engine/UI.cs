// Stand-in for Unity's UI: UnityEngine.Events (UnityAction, UnityEvent), UnityEngine.EventSystems
// (drag handler interfaces) and UnityEngine.UI (Graphic, Text with a simple text measure,
// TextGenerator, Image, Button, ScrollRect, Scrollbar, GridLayoutGroup, ContentSizeFitter). No
// layout or drawing is done: the components hold their values.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }

        /// <summary>For Instantiate: keeps the listeners whose target is an object of the copied
        /// tree (standing in for listeners wired in the editor), re-bound to its copy. Listeners
        /// added at run time on other targets, and lambdas, are not copied, as in Unity.</summary>
        internal UnityEvent CopyFor(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (UnityAction call in calls)
                if (call.Target is Object target && map.TryGetValue(target, out Object mapped))
                    copy.calls.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method));
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    /// <summary>Measure: rich-text tags are not counted; a CJK/full-width character is fontSize
    /// wide, any other character fontSize / 2; a line is fontSize * 1.2 high. preferredWidth is
    /// the widest '\n'-separated line, unwrapped. preferredHeight wraps each line at the rect width
    /// (ceil(line width / rect width) lines) when that width is above 0 and the object's
    /// ContentSizeFitter (if any) does not fit the width to PreferredSize.</summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;

        public float preferredWidth { get { return TextGenerator.Width(text, fontSize); } }

        public float preferredHeight
        {
            get
            {
                float wrap = rectTransform.sizeDelta.x;
                ContentSizeFitter fitter = GetComponent<ContentSizeFitter>();
                if (fitter != null && fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize) wrap = 0;
                return TextGenerator.Lines(text, fontSize, wrap) * fontSize * 1.2f;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };
        }
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        static readonly Regex RichTags = new Regex(@"</?(color|b|i|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        /// <summary>The same measure as Text.preferredWidth.</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings) { return Width(str, settings.fontSize); }

        static string[] SplitLines(string s) { return RichTags.Replace(s ?? "", "").Split('\n'); }

        static float LineWidth(string line, int fontSize)
        {
            float w = 0;
            foreach (char c in line) w += c >= '\u2E80' ? fontSize : fontSize * 0.5f;
            return w;
        }

        internal static float Width(string s, int fontSize)
        {
            float w = 0;
            foreach (string line in SplitLines(s)) w = Math.Max(w, LineWidth(line, fontSize));
            return w;
        }

        internal static int Lines(string s, int fontSize, float wrapWidth)
        {
            if (string.IsNullOrEmpty(s)) return 0;
            int n = 0;
            foreach (string line in SplitLines(s))
                n += wrapWidth > 0 ? Math.Max(1, Mathf.CeilToInt(LineWidth(line, fontSize) / wrapWidth)) : 1;
            return n;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
        public bool interactable { get; set; } = true;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool inertia { get; set; } = true;
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class Scrollbar : Behaviour
    {
        public float size { get; set; }
        public float value { get; set; }
    }

    public class GridLayoutGroup : Behaviour
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }

        public RectOffset padding { get; set; } = new RectOffset();
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public TextAnchor childAlignment { get; set; }
    }

    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}
