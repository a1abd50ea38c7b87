// Part of the stand-in for the Unity engine: UnityEngine.UI data holders (Text, Image, layout) and a
// ScrollRect that follows pointer drags with inertia.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
    }

    public class TextGenerator
    {
        readonly UI.Text owner;
        internal TextGenerator(UI.Text owner) { this.owner = owner; }
        // Without glyph layout the best fit is the largest size allowed.
        public int fontSizeUsedForBestFit => owner.resizeTextForBestFit ? owner.resizeTextMaxSize : owner.fontSize;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
        [NonSerialized] TextGenerator generator;
        public TextGenerator cachedTextGenerator => generator ??= new TextGenerator(this);
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Only Flexible exists here; Unity also has FixedColumnCount and FixedRowCount.
        /// </summary>
        public enum Constraint { Flexible }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
    }

    // Drags start on a press inside the viewport as the main camera shows it (anywhere when it has no size);
    // the pointer's pixels move the content over its scrollable length (content minus viewport, on
    // screen; the screen's size when unknown); the velocity (pixels per second, smoothed) decays after release.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : Behaviour
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public float decelerationRate = 0.135f;
        public Vector2 velocity;
        /// <summary>
        /// These are plain fields that Move changes without ever shifting content, unlike Unity,
        /// where setting a normalized position moves the content.
        /// </summary>
        public float horizontalNormalizedPosition, verticalNormalizedPosition;
        [NonSerialized] bool dragging;
        [NonSerialized] Vector3 last;

        RectTransform View => viewport != null ? viewport : transform as RectTransform;

        static Rect ScreenRect(RectTransform t)
        {
            var cam = Camera.main;
            if (t == null || cam == null || t.sizeDelta.x == 0 || t.sizeDelta.y == 0) return default;
            Rect r = t.rect;
            Vector3 a = cam.WorldToScreenPoint(t.TransformPoint(new Vector3(r.x, r.y, 0)));
            Vector3 b = cam.WorldToScreenPoint(t.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0)));
            return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }

        void Move(Vector2 px)
        {
            Rect v = ScreenRect(View), c = ScreenRect(content);
            float rx = c.width - v.width, ry = c.height - v.height;
            if (rx <= 0) rx = Screen.width;
            if (ry <= 0) ry = Screen.height;
            if (horizontal) horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - px.x / rx);
            if (vertical) verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - px.y / ry);
        }

        internal override bool Ticks => true;
        internal override void Tick(float dt)
        {
            if (!enabled) return;
            Vector3 m = Input.mousePosition;
            if (Input.down)
            {
                Rect r = ScreenRect(View);
                dragging = r.width == 0 || r.Contains(m);
                last = m;
                if (dragging) velocity = Vector2.zero;
            }
            if (dragging && Input.held)
            {
                Vector2 d = m - last;
                last = m;
                var v = new Vector2(horizontal ? d.x / dt : 0, vertical ? d.y / dt : 0);
                velocity = Vector2.Lerp(velocity, v, dt * 10f);
                Move(d);
                return;
            }
            dragging = false;
            if (!inertia) { velocity = Vector2.zero; return; }
            if (velocity == Vector2.zero) return;
            velocity *= (float)Math.Pow(decelerationRate, dt);
            if (velocity.magnitude < 1f) velocity = Vector2.zero;
            Move(velocity * dt);
        }
    }
}
