// Stand-in of the Unity engine, not the engine itself: plain holders for what the game's scripts set
// and read on texts, sliders, sounds, particles and colliders. Nothing is drawn or played.

namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public void Play() { }
    }

    public class Texture : Object { }

    public class Material
    {
        public Texture mainTexture;
        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex") mainTexture = value;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
    }

    public class ParticleSystem : Component
    {
        public class MainModule { public float duration = 1; }
        public MainModule main = new MainModule();
    }

    public class BoxCollider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) => this.text = text;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Slider : Component
    {
        public float value;
        public float maxValue = 1;
    }
}
