// Stand-in for the engine's EventSystems: RaycastAll returns the active objects with an Image whose
// rectangle holds the pointer, top-most (drawn last) first. A rectangle is the anchoredPosition
// summed up the parents, the canvas centred on the screen, with sizeDelta as its size.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new List<RaycastResult>();
            foreach (var root in Engine.roots.ToArray()) Collect(root.transform, 0, 0, eventData.position, hits);
            hits.Reverse();
            raycastResults.AddRange(hits);
        }

        static void Collect(Transform t, float x, float y, Vector2 point, List<RaycastResult> hits)
        {
            if (!t.gameObject.active) return;
            var rect = (RectTransform)t;
            x += rect.anchoredPosition.x;
            y += rect.anchoredPosition.y;
            var image = t.GetComponent<Image>();
            if (image != null && image.enabled
                && Math.Abs(point.x - Screen.width / 2f - x) < rect.sizeDelta.x / 2
                && Math.Abs(point.y - Screen.height / 2f - y) < rect.sizeDelta.y / 2)
                hits.Add(new RaycastResult { gameObject = t.gameObject });
            foreach (var child in t.children) Collect(child, x, y, point, hits);
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
