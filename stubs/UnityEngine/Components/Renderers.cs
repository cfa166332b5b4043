// Stand-in for the game engine: the renderers. Nothing draws; a renderer keeps whether it is
// enabled and its materials. Reading material gives the renderer its own copy of the shared
// material (made once), as the engine does; a renderer with no material gets a blank one.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_SharedMaterials;
        [NonSerialized] private bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return SharedArray().Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                SharedArray();
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
                m_Instanced = false;
            }
        }

        public Material material
        {
            get
            {
                Instance();
                return m_SharedMaterials[0];
            }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = true;
            }
        }

        // The world box the renderer covers: at the object, of no size, since nothing is drawn.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        private Material[] SharedArray()
        {
            if (m_SharedMaterials == null) m_SharedMaterials = new Material[0];
            return m_SharedMaterials;
        }

        // Replaces the shared materials by this renderer's own copies, once.
        private void Instance()
        {
            SharedArray();
            if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
            if (m_Instanced) return;
            for (int i = 0; i < m_SharedMaterials.Length; i++)
            {
                Material shared = m_SharedMaterials[i];
                Material own = shared != null ? new Material(shared) : new Material((Shader)null);
                own.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
                m_SharedMaterials[i] = own;
            }
            m_Instanced = true;
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }
}
