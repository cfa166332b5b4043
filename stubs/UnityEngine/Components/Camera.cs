// Stand-in for the game engine: Camera. Nothing renders (Render does nothing), but the projection is
// real: points map between world and screen through the camera's transform (looking along its +Z),
// its orthographic size or 60 degree field of view, and its viewport rect on the screen (or on its
// target texture).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();

        public Camera()
        {
            all.Add(this);
        }

        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        private const float nearClipPlane = 0.3f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }

        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        // The viewport: the part of the screen the camera covers, in 0..1 units.
        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                // Kept inside the unit square, as the engine does.
                float xMin = Mathf.Clamp01(value.xMin), yMin = Mathf.Clamp01(value.yMin);
                float xMax = Mathf.Clamp01(value.xMax), yMax = Mathf.Clamp01(value.yMax);
                m_Rect = Rect.MinMaxRect(xMin, yMin, Math.Max(xMin, xMax), Math.Max(yMin, yMax));
            }
        }

        private Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        private float aspect
        {
            get
            {
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
        }

        // The enabled camera tagged "MainCamera" (the first one made), or null.
        public static Camera main
        {
            get
            {
                Prune();
                foreach (Camera c in all)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // The enabled cameras of active objects.
        public static Camera[] allCameras
        {
            get
            {
                Prune();
                return all.FindAll(c => c.isActiveAndEnabled).ToArray();
            }
        }

        private static void Prune() { all.RemoveAll(c => c == null); }

        // Draws nothing: there is no renderer.
        public void Render() { }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z), halfW = halfH * aspect;
            Rect p = pixelRect;
            float nx = halfW != 0f ? local.x / halfW : 0f;
            float ny = halfH != 0f ? local.y / halfH : 0f;
            return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, local.z);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            float nx = p.width != 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
            float ny = p.height != 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
            float halfH = HalfHeightAt(position.z), halfW = halfH * aspect;
            var local = new Vector3(nx * halfW, ny * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        // The ray through a screen point, for the UI's hit tests.
        internal void ScreenPointToRay(Vector2 screen, out Vector3 origin, out Vector3 direction)
        {
            if (orthographic)
            {
                origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane));
                direction = transform.rotation * Vector3.forward;
            }
            else
            {
                origin = transform.position;
                direction = (ScreenToWorldPoint(new Vector3(screen.x, screen.y, 1f)) - origin).normalized;
            }
        }

        // Half the height of the view at a distance in front of the camera.
        private float HalfHeightAt(float distance)
        {
            if (orthographic) return orthographicSize;
            return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }
    }
}
