// Stand-in for Unity (UnityEngine), not Unity itself: assets, components and services the scripts call.
// Sounds played, addresses opened and prints go to Engine.log for the host to show.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new Color { r = 1f, g = 1f, b = 1f, a = 1f };
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public bool enabled = true;
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            Engine.log.Add("play " + clip.name);
        }

        public void Stop()
        {
            Engine.log.Add("stop " + clip.name);
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // a phone-sized landscape screen
    public static class Screen
    {
        public static int width => 800;
        public static int height => 480;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        // the host presses a key: it is down during the next frame's Update
        public static void Press(KeyCode key)
        {
            down.Add(key);
        }
    }

    public static class Application
    {
        public static bool quitting;

        public static void Quit()
        {
            quitting = true;
        }

        public static void OpenURL(string url)
        {
            Engine.log.Add("open " + url);
        }
    }

    // kept in the file that the host names, one "key=value" a line, or in memory when it names none
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, int> values = new Dictionary<string, int>();

        public static void Open(string path)
        {
            file = path;
            values = path != null && File.Exists(path)
                ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                : new Dictionary<string, int>();
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            if (file != null)
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
