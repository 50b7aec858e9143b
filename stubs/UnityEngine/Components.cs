// Stand-in for Unity's renderers, particles, audio, canvas and UI text, written for this project from the
// calls in src/, not Unity's code: they hold state only.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material material
        {
            get { return materials[0]; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[] { new Material() };
                }
                return m_Materials;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 5f;
        [SerializeField]
        private float m_StartLifetime = 5f;

        public MainModule main
        {
            get { return new MainModule(m_Duration, m_StartLifetime); }
        }

        public struct MainModule
        {
            public MainModule(float duration, float startLifetime)
            {
                this.duration = duration;
                this.startLifetime = new MinMaxCurve(startLifetime);
            }

            public float duration { get; }
            public MinMaxCurve startLifetime { get; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; }
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;

        public void Play()
        {
        }
    }

    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = string.Empty;
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
