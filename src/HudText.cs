using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace OdinsSecondHand;

/// <summary>
/// A text layer of its own, drawn over Valheim's UI, using a copy of the game's own font material.
/// It is a screen-space overlay canvas, so it is always rendered.
/// </summary>
internal static class HudText
{
    /// <summary>
    /// One canvas shared by every text Create builds; it is made once and reused.
    /// </summary>
    private static Canvas _canvas;

    public static TMP_Text Create(string name, Transform owner)
    {
        // MessageHud's centre text carries the game's own font material. Copying it keeps the
        // look of the game's notices on screen.
        TMP_Text source = MessageHud.instance != null ? MessageHud.instance.m_messageCenterText : null;
        // Null while MessageHud isn't up yet or has no font, so callers must expect null. OdinLine
        // simply tries again on its next Show.
        if (source == null || source.font == null || !EnsureCanvas(owner))
        {
            return null;
        }

        var go = new GameObject(name, typeof(RectTransform));
        // With worldPositionStays false, the new RectTransform keeps its local defaults under the
        // canvas.
        go.transform.SetParent(_canvas.transform, false);

        var text = go.AddComponent<TextMeshProUGUI>();
        text.font = source.font;
        text.fontSharedMaterial = source.fontSharedMaterial;
        text.alignment = TextAlignmentOptions.Center;
        text.textWrappingMode = TextWrappingModes.Normal;
        // Off, so the text never blocks clicks meant for the UI beneath it.
        text.raycastTarget = false;
        text.outlineWidth = 0.15f;                  // edging for legibility over the world
        text.outlineColor = new Color32(0, 0, 0, 200);

        RectTransform rt = (RectTransform)go.transform;
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
        return text;
    }

    /// <summary>
    /// The screen-space layer, at constant pixel size. Its scale factor is set by the Scale
    /// component from the screen size, the game's GUI scale and the TextScale setting.
    /// </summary>
    private static bool EnsureCanvas(Transform owner)
    {
        // The canvas hangs under the first owner passed in, and later owners are ignored. If that
        // owner is destroyed, Unity's null check treats _canvas as null and a new canvas is built.
        if (_canvas != null)
        {
            return true;
        }

        var go = new GameObject("OdinsSecondHand_Canvas");
        go.transform.SetParent(owner, false);
        _canvas = go.AddComponent<Canvas>();
        _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        _canvas.sortingOrder = 5000;                // over the vanilla UI

        var scaler = go.AddComponent<CanvasScaler>();
        // Constant pixel size leaves scaleFactor, written by Scale, as the only thing setting the
        // text size.
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
        go.AddComponent<Scale>().Scaler = scaler;

        Plugin.Log.LogInfo("On-screen text layer created.");
        return true;
    }

    /// <summary>Re-fits the canvas onto the screen every frame, in case of a resolution change.</summary>
    private sealed class Scale : MonoBehaviour
    {
        /// <summary>The resolution the text is tuned at.</summary>
        private const float ReferenceWidth = 1920f;
        private const float ReferenceHeight = 1080f;

        // The game's GUI scale, a private static field of GuiScaler. It is looked up rather
        // than assumed: if it isn't there, text just follows the screen size.
        private static readonly AccessTools.FieldRef<float> GameGuiScale = TryFindGuiScale();

        internal CanvasScaler Scaler;
        private float _logged = -1f;

        private static AccessTools.FieldRef<float> TryFindGuiScale()
        {
            System.Reflection.FieldInfo field = AccessTools.Field(typeof(GuiScaler), "m_largeGuiScale");
            // A static float is required because StaticFieldRefAccess<float> can't bind to
            // anything else. On any mismatch the scale falls back to 1.
            if (field == null || field.FieldType != typeof(float) || !field.IsStatic)
            {
                Plugin.Log.LogWarning("Couldn't find the game's GUI scale; text follows the screen size only.");
                return null;
            }

            return AccessTools.StaticFieldRefAccess<float>(field);
        }

        private void Update()
        {
            if (Scaler == null)
            {
                return;
            }

            // At 1920x1080 with the game's GUI scale and TextScale at 1 this is exactly 1.
            float guiScale = GameGuiScale != null ? GameGuiScale() : 1f;
            // Zero or negative would shrink the text to nothing or flip it, so it is treated as 1.
            if (guiScale <= 0f)
            {
                guiScale = 1f;
            }

            // The smaller ratio wins: at 2560x1080 it is min(1.333, 1) = 1, at 3840x2160 it is 2,
            // and TextScale 1.5 at 1920x1080 gives 1.5.
            float factor = Mathf.Min(Screen.width / ReferenceWidth, Screen.height / ReferenceHeight)
                           * guiScale * Plugin.TextScale.Value;
            // Only written when the factor has actually moved.
            if (Mathf.Abs(Scaler.scaleFactor - factor) > 0.0001f)
            {
                Scaler.scaleFactor = factor;
            }

            // _logged starts at -1, so the first frame with DebugLog on always logs. After that it
            // logs only when the factor changes.
            if (Plugin.DebugLog.Value && Mathf.Abs(_logged - factor) > 0.0001f)
            {
                _logged = factor;
                Plugin.Log.LogInfo($"Text scale {factor:0.###}: screen {Screen.width}x{Screen.height}, " +
                                   $"game GUI scale {guiScale:0.##}, TextScale {Plugin.TextScale.Value:0.##}.");
            }
        }
    }
}
