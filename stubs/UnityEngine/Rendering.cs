// Stand-in for Unity's 2D and UI parts and TextMesh Pro (not their code): they hold what a renderer would
// draw, and the Player's `look` prints it. Images are decoded with StbImageSharp.
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Decodes PNG or JPEG bytes and takes the image's size; false for bytes it can't decode.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                (width, height) = (image.Width, image.Height);
                return true;
            }
            catch { return false; }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { rect = rect, name = "" };
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
        public bool enabled = true;
        public SpriteDrawMode drawMode;
        Vector2? drawSize;

        /// <summary>The sprite's size in world units (100 pixels a unit) until it is set.</summary>
        public Vector2 size
        {
            get => drawSize ?? (sprite == null ? Vector2.zero : new Vector2(sprite.rect.width / 100, sprite.rect.height / 100));
            set => drawSize = value;
        }
    }

    public class Animator : Component
    {
        /// <summary>Triggers set and not yet reset; no animation plays here to consume them.</summary>
        public HashSet<string> triggers { get; private set; } = new();
        internal override void Cloned() => triggers = new HashSet<string>(triggers);
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public float alpha = 1;
    }

    public class TMP_Dropdown : UnityEngine.MonoBehaviour
    {
        /// <summary>-1 while a placeholder shows and nothing is chosen.</summary>
        public int value;
    }
}

// Namespaces the scripts import and use nothing from.
namespace TepaOSC { internal class Placeholder { } }
namespace UnityEngine.Audio { internal class Placeholder { } }
namespace UnityEngine.Playables { internal class Placeholder { } }
