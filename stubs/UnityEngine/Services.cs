// Stand-in for Unity's services: Debug (to the console), PlayerPrefs (in memory), Resources (text
// files under the program's Resources folder, other assets registered by Host), Input (fed by
// Host), KeyCode and Application.Quit (recorded in Host.Quit).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            // Only the type name and message are written, without the stack trace that Unity logs.
            Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message);
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// path has no extension, as in Unity: a text file of that name is read as a TextAsset.
        /// </summary>
        public static Object Load(string path)
        {
            Object asset;
            if (assets.TryGetValue(path, out asset))
            {
                return asset;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                {
                    return new TextAsset(File.ReadAllText(file));
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyUp(KeyCode key)
        {
            return Host.keysUp.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            // Only the left button, 0, is tracked; Unity also reports buttons 1 and 2.
            return button == 0 && Host.pointerHeld;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // The call only logs and sets Host.Quit, and frames keep running, whereas a Unity
            // player shuts down.
            Debug.Log("Application.Quit");
            Host.Quit = true;
        }
    }
}
