// Stands in for the engine's camera, screen, renderers, particles, sound and log: plain state that the
// start reads, with what is played recorded for it to print.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 800; } }
        public static int height { get { return 600; } }
    }

    // Looks straight down -y, with the screen's up along +z; the view is 20 units high.
    public class Camera : Component
    {
        public static Camera main { get { return (Camera) Object.FindObjectOfType(typeof(Camera)); } }

        float unitsPerPixel { get { return 20f / Screen.height; } }

        // z is the depth below the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y - p.z, c.z + (p.y - Screen.height / 2f) * unitsPerPixel);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.z - c.z) / unitsPerPixel + Screen.height / 2f, c.y - p.y);
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public Material() { }
        internal Material(Material source) { m_floats = new Dictionary<string, float>(source.m_floats); }

        public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; m_floats.TryGetValue(propertyName, out v); return v; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;

        // Each renderer has its own material, made when first asked for.
        public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }

        internal override Component CloneTo(GameObject g)
        {
            Renderer r = (Renderer) base.CloneTo(g);
            r.m_material = m_material == null ? null : new Material(m_material);
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        internal float m_startWidth, m_endWidth;
        internal Vector3 m_start, m_end;

        public void SetWidth(float start, float end) { m_startWidth = start; m_endWidth = end; }
        public void SetPosition(int index, Vector3 position) { if (index == 0) m_start = position; else m_end = position; }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;

        // What was played since the start last printed it.
        public static readonly List<string> played = new List<string>();

        public void Play() { Record("play", clip); }
        public void Stop() { Record("stop", clip); }
        public void PlayOneShot(AudioClip shot) { Record("play one shot", shot); }

        void Record(string what, AudioClip c) { played.Add(gameObject.name + ": " + what + " " + (c ? c.name : "nothing")); }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }
}
