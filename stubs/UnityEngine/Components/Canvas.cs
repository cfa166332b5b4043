// Stand-in for the game engine: Canvas (the root of a UI tree), TextMesh (3D text) and Animator.
// They keep state only: nothing is laid out, drawn or animated. An Animator has no controller here,
// so a trigger set on it stays set and Play only records the state asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }

        // Pixels per UI unit; CanvasScaler sets it.
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class TextMesh : Component
    {
        private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get; set; }
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] private readonly HashSet<string> triggers = new HashSet<string>();

        // The state last asked for by Play.
        internal string CurrentState { get; private set; }

        public void Play(string stateName) { CurrentState = stateName; }

        public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; }

        public void SetTrigger(string name) { triggers.Add(name); }
    }
}
