// Stand-in for the Unity engine, which these machines don't have: resources read from the
// Resources folder beside the program, and the assets, audio and GL calls that use them. It draws
// nothing and plays nothing; GL keeps the quads of the current frame and AudioSource what it plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Texture2D mainTexture;

        public bool SetPass(int pass)
        {
            GL.material = this;
            return true;
        }
    }

    public class Font : Object
    {
        public Material material;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public float volume = 1.0f;
        public AudioClip clip;
        public bool loop;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, null);
        }

        /// <summary>
        /// Reads Resources/path.* beside the program: a ScriptableObject type from JSON, a Font or
        /// Texture2D from an image, a text as TextAsset; null where there is no such file or it is
        /// not of that type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0)
            {
                return null;
            }
            Object asset;
            if (type != null && type.IsSubclassOf(typeof(ScriptableObject)))
            {
                asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(files[0]), type, new JsonSerializerOptions { IncludeFields = true });
            }
            else if (type == typeof(Font))
            {
                asset = new Font { material = new Material { name = path, mainTexture = new Texture2D { name = path } } };
            }
            else if (files[0].EndsWith(".png"))
            {
                asset = new Texture2D();
            }
            else
            {
                asset = new TextAsset { text = File.ReadAllText(files[0]) };
            }
            asset.name = path;
            return type == null || type.IsInstanceOfType(asset) ? asset : null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    /// <summary>
    /// Keeps the quads drawn in the current frame, with the material, texture and colour of each.
    /// </summary>
    public static class GL
    {
        public const int QUADS = 7;

        public class Quad
        {
            public Material Material;
            public Texture2D Texture;
            public Color Color;
            public readonly List<Vector3> Vertices = new List<Vector3>();
            public readonly List<Vector2> TexCoords = new List<Vector2>();
        }

        public static readonly List<Quad> Quads = new List<Quad>();

        internal static Material material;
        static Color color = UnityEngine.Color.white;
        static Vector2 texCoord;
        static Quad current;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
            current = null;
        }

        public static void End()
        {
            current = null;
        }

        public static void Color(Color c)
        {
            color = c;
        }

        public static void TexCoord2(float x, float y)
        {
            texCoord = new Vector2(x, y);
        }

        public static void Vertex3(float x, float y, float z)
        {
            if (current == null || current.Vertices.Count == 4)
            {
                current = new Quad { Material = material, Texture = material == null ? null : material.mainTexture, Color = color };
                Quads.Add(current);
            }
            current.Vertices.Add(new Vector3(x, y, z));
            current.TexCoords.Add(texCoord);
        }
    }
}
