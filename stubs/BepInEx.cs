// Stand-in for the BepInEx mod loader; every setting keeps its default.
using System;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute { public string Name = name; }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected readonly ManualLogSource Logger;
        protected readonly ConfigFile Config = new();
        protected BaseUnityPlugin() => Logger = new ManualLogSource(((BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))).Name);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        /// <summary>
        /// Section, key and description are ignored, and each call gives a new entry holding the
        /// default; BepInEx instead returns the value saved in the config file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => new() { Value = defaultValue };
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description) => new() { Value = defaultValue };
    }

    public class ConfigEntry<T> { public T Value; }
    public class ConfigDescription(string description, AcceptableValueBase acceptableValues = null);
    public abstract class AcceptableValueBase;
    public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase;

    public struct KeyboardShortcut(string mainKey)
    {
        public static readonly KeyboardShortcut Empty = new();
        public bool IsDown() => mainKey != null && UnityEngine.Input.GetKeyDown(mainKey);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string name)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{name}] {data}");
    }
}
