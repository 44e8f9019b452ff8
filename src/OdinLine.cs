using UnityEngine;

namespace OdinsSecondHand;

/// <summary>
/// Odin's remark: a single gold line, centred up the screen. Fades in, holds, fades out.
/// Per-frame work only while a line is showing.
/// </summary>
internal class OdinLine : MonoBehaviour
{
    /// <summary>
    /// Used as the anchor's y; the rect's centre pivot sits here.
    /// </summary>
    private const float ScreenY = 0.72f;            // of the screen height, up from the bottom edge

    // Font size before the canvas scaling.
    private const float TextSize = 21f;

    // Gold.
    private static readonly Color Tint = new(1.00f, 0.86f, 0.62f);

    private const float FadeIn = 0.2f;
    private const float Hold = 2.5f;
    private const float FadeOut = 0.8f;

    private TMPro.TMP_Text _text;
    /// <summary>
    /// Update does nothing while this is below zero.
    /// </summary>
    private float _elapsed = -1f;               // seconds shown; -1 when idle

    /// <summary>Shows the line, restarting the fade-in if one is already up: one line at a time.</summary>
    public void Show(string line)
    {
        if (!EnsureText())
        {
            return;
        }

        _text.text = line;
        _elapsed = 0f;
        // Alpha is zeroed before activation, so the first frame never flashes at full opacity.
        SetAlpha(0f);
        _text.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_elapsed < 0f || _text == null)
        {
            return;
        }

        _elapsed += Time.deltaTime;
        // 0.2 + 2.5 + 0.8 = 3.5 seconds from start to gone.
        float total = FadeIn + Hold + FadeOut;
        if (_elapsed >= total)
        {
            _elapsed = -1f;
            _text.gameObject.SetActive(false);
            return;
        }

        // At 0.1 s this is min(0.5, 1) = 0.5. Through the hold it is 1. At 3.1 s it is (3.5 - 3.1)
        // / 0.8 = 0.5.
        float alpha = Mathf.Min(Mathf.Clamp01(_elapsed / FadeIn), Mathf.Clamp01((total - _elapsed) / FadeOut));
        if (!HudVisible())
        {
            alpha = 0f;                             // hide UI keeps the clock; the remark fades to nothing
        }

        // Eases the linear ramps at both ends.
        SetAlpha(Mathf.SmoothStep(0f, 1f, alpha));
    }

    private void SetAlpha(float alpha)
    {
        Color c = Tint;
        c.a = alpha;
        _text.color = c;
    }

    /// <summary>Builds the text the first time a line is shown.</summary>
    private bool EnsureText()
    {
        if (_text != null)
        {
            return true;
        }

        _text = HudText.Create("OdinsSecondHand_Line", transform);
        // The HUD isn't ready yet. The line is dropped and the next Show tries again.
        if (_text == null)
        {
            return false;
        }

        var rt = (RectTransform)_text.transform;
        rt.anchorMin = new Vector2(0.5f, ScreenY);
        rt.anchorMax = new Vector2(0.5f, ScreenY);
        // The box is 1400 by 160 before canvas scaling, and normal wrapping breaks lines at its
        // width.
        rt.sizeDelta = new Vector2(1400f, 160f);
        _text.fontSize = TextSize;

        return true;
    }

    /// <summary>False while the HUD is hidden, including the player's own hide.</summary>
    private static bool HudVisible()
    {
        return Hud.instance != null && !Hud.IsUserHidden() && Hud.instance.IsVisible();
    }

    private void OnDestroy()
    {
        if (_text != null)
        {
            // The text lives under the shared canvas, not under this object, so it has to be
            // destroyed explicitly.
            Destroy(_text.gameObject);
        }
    }
}
