// Unity stand-in: the built-in components and assets that src/ uses. Nothing is drawn or heard:
// each holds its values for the host to print; Texture2D encodes blank PNGs with StbImageWriteSharp.
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// A plain perspective from the camera's position looking along -z, on the 720 x 1280 Screen.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get { return PlayerLoop.Components<Camera>().Find(c => c.gameObject.tag == "MainCamera"); }
        }

        float PixelsPerUnit(float distance)
        {
            return Screen.height / (2 * distance * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float d = eye.z - position.z, k = PixelsPerUnit(d);
            return new Vector3(Screen.width / 2f + (position.x - eye.x) * k, Screen.height / 2f + (position.y - eye.y) * k, d);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float k = PixelsPerUnit(position.z);
            return new Vector3(eye.x + (position.x - Screen.width / 2f) / k, eye.y + (position.y - Screen.height / 2f) / k, eye.z - position.z);
        }
    }

    public class Material : Object { }
    public class Font : Object { public Material material = new Material(); }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Renderer : Component { public Material sharedMaterial; }
    public class SpriteRenderer : Renderer { public Sprite sprite; }
    public class CanvasGroup : Behaviour { public float alpha = 1; }

    public enum TextAnchor { MiddleCenter }
    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color32 color;
    }

    /// Play only records.
    public class Animation : Behaviour
    {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    /// Play and Stop only record; no sound is made.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum TextureFormat { RGB24 }
    public class Texture2D : Object
    {
        readonly int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// A blank (black) image of the texture's size.
        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(new byte[width * height * 3], width, height, ColorComponents.RedGreenBlue, stream);
                return stream.ToArray();
            }
        }
    }
}
