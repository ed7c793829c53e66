// Stand-in for Unity's camera, sprites, sound and lines: they hold what the scripts set; nothing is drawn or heard.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public const int screenWidth = 1280, screenHeight = 720;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main => Engine.SceneObjects.Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>An orthographic view of a fixed screen: (0,0) bottom left, (1,1) top right, z the depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float height = 2 * orthographicSize, width = height * screenWidth / screenHeight;
            return new Vector3((p.x - c.x) / width + 0.5f, (p.y - c.y) / height + 0.5f, p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * screenWidth, v.y * screenHeight, v.z);
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Material material;
        public float startWidth, endWidth;
        Vector3[] positions = new Vector3[0];

        public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, value); } }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f, pitch = 1f;
        public int timesPlayed;
        public void Play() => timesPlayed++;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    // A renderer effect: nothing is drawn, the field holds its strength.
    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour
    {
        public float chromaticAberration;
    }
}
