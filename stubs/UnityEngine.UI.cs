// Stand-in for the engine's UI package (UnityEngine.UI): Text, Image, Button and Outline with only
// the members the scripts and the host call. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1);
        public float fillAmount { get; set; } = 1;
    }

    public class Outline : Behaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();

            /// <summary>The host's click: runs the listeners added so far, each as an engine callback.</summary>
            public void Invoke()
            {
                foreach (var listener in listeners.ToArray()) Engine.Guard(listener);
            }
        }
    }
}
