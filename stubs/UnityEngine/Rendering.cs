// Stand-in for the Unity engine: plain rendering. Cameras project, renderers keep their materials,
// materials their colours, animators their parameters; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>Projects through the camera onto a 1920 x 1080 screen; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float f = 540f / Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) * Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(960 + v.x / v.z * f, 540 + v.y / v.z * f, v.z);
        }
    }

    public class Material : Object
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        [System.NonSerialized] internal Renderer owner;

        public Material(string name) { this.name = name; }
        public Material(Material source) : this(source.name) { colors = new Dictionary<string, Color>(source.colors); }

        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(0, 0, 0, 0);
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_materials = new Material[0];
        internal MaterialPropertyBlock block;

        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = (Material[])value.Clone(); }
        public Material sharedMaterial { get => m_materials.FirstOrDefault(); set => m_materials = new[] { value }; }

        /// <summary>The first read makes the renderer its own copies, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                    if (m_materials[i] != null && m_materials[i].owner != this) m_materials[i] = new Material(m_materials[i]) { owner = this };
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }

        /// <summary>
        /// The block itself is kept, so later changes to it show through, whereas Unity copies its
        /// values at the call.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties;
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Any name is stored and read back, whereas Unity's animator takes only parameters its
        /// controller defines and warns on others.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100;
    }

    public class Sprite : Object { }

    public class Mesh : Object { }

    /// <summary>There is no editor: gizmos draw nothing.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Experimental.VFX
{
    /// <summary>Keeps its values and shows no particles.</summary>
    public class VisualEffect : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public int aliveParticleCount => 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        public void Play() { }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    /// <summary>
    /// Only None is defined, whereas Unity's enum lists the graphics formats.
    /// </summary>
    public enum GraphicsFormat { None }
}
