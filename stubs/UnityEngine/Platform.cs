// Stand-in for the Unity engine: the phone as the app's scripts see it (saved settings, network, keys, time, screen, log).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // saved in the file that PLAYERPREFS names (playerprefs.json by default), so a device keeps them across restarts
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> all
        {
            get
            {
                string f = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json";
                if (f != file)
                {
                    file = f;
                    prefs = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static void save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static bool HasKey(string key) => all.ContainsKey(key);

        public static string GetString(string key) => all.TryGetValue(key, out string value) ? value : string.Empty;

        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;

        public static void SetString(string key, string value)
        {
            all[key] = value;
            // Each change is written to the file at once, where Unity writes on PlayerPrefs.Save
            // or on quit.
            save();
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void DeleteKey(string key)
        {
            all.Remove(key);
            save();
        }

        public static void DeleteAll()
        {
            all.Clear();
            save();
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // the start takes the phone off the network and back
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            // The URL is only recorded, unlike Unity, which hands it to the system.
            Player.opened.Add(url);
        }

        public static void Quit()
        {
            Player.quit = true;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Player.keys.Contains(key);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed for every frame, unlike Unity, which measures each frame.
        /// </summary>
        public static float deltaTime = 0.1f;
    }

    public static class Screen
    {
        public static int width = 750;
        public static int height = 1334;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
