// Stand-in for the Unity engine, UnityEngine.UI and TextMeshPro, with the host's frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public static void Destroy(Object o)
        {
            // This stub destroys at once and calls OnDestroy here; Unity delays destruction until
            // after the current frame's updates.
            if (o is GameObject g) { g.components.ToList().ForEach(Destroy); GameObject.scene.Remove(g); }
            else if (o is Component c && c.gameObject.components.Remove(c)) { c.Call("OnDestroy"); }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new();
        internal readonly List<Component> components = new();
        public readonly Transform transform = new RectTransform();
        public bool activeSelf = true;
        /// <summary>
        /// The component types passed are ignored here; Unity adds them to the new object.
        /// </summary>
        public GameObject(string name, params Type[] components) { this.name = name; transform.gameObject = this; scene.Add(this); }
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// This also finds inactive objects; Unity's GameObject.Find returns only active ones.
        /// </summary>
        public static GameObject Find(string name) => scene.Find(g => g.name == name);
        public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); c.Call("Awake"); return c; }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }
    public class Transform : Component { public Vector3 position; public void SetParent(Transform parent, bool worldPositionStays) { } }
    public class RectTransform : Transform { public Vector2 pivot, anchoredPosition, anchorMin, anchorMax, sizeDelta; }
    public class Canvas : Component { public RenderMode renderMode; public int sortingOrder; }
    public enum RenderMode { ScreenSpaceOverlay }
    public class Material : Object { }
    public record struct Vector2(float x, float y) { public static Vector2 zero; }
    public record struct Vector3(float x, float y, float z)
    {
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt(new[] { a.x - b.x, a.y - b.y, a.z - b.z }.Sum(d => d * d));
    }
    public record struct Color(float r, float g, float b, float a = 1f);
    public record struct Color32(byte r, byte g, byte b, byte a);

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp01(float f) => Math.Max(0f, Math.Min(1f, f));
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); return from + (to - from) * t * t * (3f - 2f * t); }
    }

    public static class Time
    {
        public static float deltaTime, time;
        // The host's frame.
        public static void Frame(float seconds)
        {
            (deltaTime, time) = (seconds, time + seconds);
            GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList().ForEach(c => c.Call("Update"));
            Input.pressed.Clear();
        }
    }

    public static class Screen { public static int width = 1920, height = 1080; }
    public static class Input
    {
        public static readonly HashSet<string> pressed = new();
        public static bool GetKeyDown(string name) => pressed.Contains(name);
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Component { public ScaleMode uiScaleMode; public float scaleFactor = 1f; public enum ScaleMode { ConstantPixelSize } }
}

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }
    public class TMP_Text : MonoBehaviour
    {
        public string text; public TMP_FontAsset font; public Material fontSharedMaterial; public float fontSize, outlineWidth;
        public Color color; public Color32 outlineColor; public TextAlignmentOptions alignment;
        public TextWrappingModes textWrappingMode; public bool raycastTarget;
    }
    public class TextMeshProUGUI : TMP_Text { }
    public enum TextAlignmentOptions { Center }
    public enum TextWrappingModes { Normal }
}
