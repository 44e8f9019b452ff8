/*
 * Runs the plugin's startup and teardown, and suppresses the local player's attack input for as
 * long as SecondHand asks it to. Awake binds every setting into static entries that other classes
 * read through their Value on each use. It then applies the Harmony patches and adds the
 * SecondHand component. ControlsPatch joins the two halves: each time Player.SetControls runs, it
 * checks SecondHand.Instance.HoldBackAttack and clears the attack flags when it is set. OnDestroy
 * removes the patches and the component again.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace OdinsSecondHand;

/// <summary>
/// Keeps the local player's attack input from going through while SecondHand holds it back.
/// </summary>
[HarmonyPatch(typeof(Player), nameof(Player.SetControls))]
internal static class ControlsPatch
{
    /// <summary>
    /// The ref parameters overwrite the arguments before SetControls runs. The prefix returns void,
    /// so the original method still runs with every other input unchanged.
    /// </summary>
    private static void Prefix(Player __instance, ref bool attack, ref bool attackHold)
    {
        // Only the local player is affected, so other characters' controls pass straight through.
        // The null check covers the time before SecondHand exists or after it is destroyed.
        if (__instance == Player.m_localPlayer
            && SecondHand.Instance != null
            && SecondHand.Instance.HoldBackAttack)
        {
            // Both the press flag and the hold flag are cleared, so this call passes no attack of
            // either kind.
            attack = false;
            attackHold = false;
        }
    }
}

/// <summary>
/// The attribute takes its id, name and version from the constants below.
/// </summary>
[BepInPlugin(Guid, Name, Version)]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// This string also serves as the Harmony id, so UnpatchSelf in OnDestroy removes only the
    /// patches made under it.
    /// </summary>
    public const string Guid = "talvira.valheim.odinssecondhand";
    public const string Name = "Odin's Second Hand";
    public const string Version = "0.1.1";

    /// <summary>
    /// This stays null until Awake runs. HudText, OnDestroy and the Scale component all log through
    /// it, so it must be set first.
    /// </summary>
    internal static ManualLogSource Log;

    /// <summary>
    /// These entries are static and read live through Value, so edits to the config apply without a
    /// restart. For example, Scale reads TextScale on every frame.
    /// </summary>
    internal static ConfigEntry<bool> Enabled;
    internal static ConfigEntry<bool> InstantSwap;
    internal static ConfigEntry<bool> AutoSwap;
    internal static ConfigEntry<float> SwapDistance;
    internal static ConfigEntry<float> ReachMargin;
    internal static ConfigEntry<bool> SwapBack;
    internal static ConfigEntry<float> SwapBackDelay;
    internal static ConfigEntry<bool> IncludeStaffs;
    internal static ConfigEntry<string> PreferredWeapon;
    internal static ConfigEntry<string> Exclude;
    internal static ConfigEntry<KeyboardShortcut> SwapKey;

    internal static ConfigEntry<bool> ShowRemarks;
    internal static ConfigEntry<float> RemarkCooldown;
    internal static ConfigEntry<float> TextScale;   // Odin's remarks

    internal static ConfigEntry<bool> DebugLog;

    private Harmony _harmony;
    private SecondHand _hand;

    private void Awake()
    {
        // This is assigned before anything below it runs, because the code created afterwards logs
        // through Plugin.Log.
        Log = Logger;

        Enabled = Config.Bind("General", "Enabled", true, "Master switch.");
        InstantSwap = Config.Bind("General", "InstantSwap", true,
                                  "On: swaps happen at once, the way the game equips items that have no equip time. Off: swaps use the game's own equip timer and animation, so a slow weapon takes as long to draw as it would from the hotbar.");
        AutoSwap = Config.Bind("Auto", "AutoSwap", true,
                               "While a bow or crossbow is in your hands, switch to your best melee weapon for the enemy the moment it comes close (see SwapDistance).");
        // Where an AcceptableValueRange is given, BepInEx keeps the stored value inside that
        // range. A SwapDistance of 20 becomes 15.
        SwapDistance = Config.Bind("Auto", "SwapDistance", 6f,
                                   new ConfigDescription("How close, in metres, an enemy gets before Odin swaps, 0 to 15, measured to the creature's edge. Higher draws steel sooner: 6 gives you a step or two before it reaches you. 0 = auto: the melee weapon's own reach plus ReachMargin, so a spear comes out further away than a knife. The bow comes back once nothing is this close.",
                                                         new AcceptableValueRange<float>(0f, 15f)));
        ReachMargin = Config.Bind("Auto", "ReachMargin", 1f,
                                  new ConfigDescription("Only used when SwapDistance is 0 (auto). Metres added to the melee weapon's own reach before Odin swaps, 0 to 5. Larger swaps sooner.",
                                                        new AcceptableValueRange<float>(0f, 5f)));
        SwapBack = Config.Bind("Auto", "SwapBack", true,
                               "After an automatic swap, hand the bow back once no enemy is close. If you're still holding the attack button, the bow carries on drawing.");
        SwapBackDelay = Config.Bind("Auto", "SwapBackDelay", 1.5f,
                                    new ConfigDescription("Seconds with no enemy close before the bow comes back, 0 to 10. 0 = straight away.",
                                                          new AcceptableValueRange<float>(0f, 10f)));
        IncludeStaffs = Config.Bind("Auto", "IncludeStaffs", false,
                                    "Also swap away from magic staffs (elemental and blood magic) when an enemy gets close. Bows and crossbows always swap.");
        PreferredWeapon = Config.Bind("Weapons", "PreferredWeapon", "",
                                      "Always take this weapon when you carry it, whatever the enemy. Its prefab name (MaceIron) or its name as the game shows it (Iron mace); several, separated by commas, are tried in order. Empty = Odin picks the best for each enemy.");
        Exclude = Config.Bind("Weapons", "Exclude", "",
                              "Weapons Odin never picks, separated by commas, by prefab name or shown name. Handy for the knife you keep for skinning.");
        SwapKey = Config.Bind("Keys", "SwapKey", KeyboardShortcut.Empty,
                              "Optional key: with a bow out, swap to the best melee weapon for the nearest enemy now; press again to get the bow back. A swap you make with this key isn't undone by itself. Unbound by default.");

        ShowRemarks = Config.Bind("Messages", "ShowRemarks", true,
                                  "Odin says a word when he swaps for you, often about why he picked that weapon.");
        RemarkCooldown = Config.Bind("Messages", "RemarkCooldown", 20f,
                                     new ConfigDescription("Seconds between remarks, 0 to 300. Swaps in between happen quietly.",
                                                           new AcceptableValueRange<float>(0f, 300f)));
        TextScale = Config.Bind("Messages", "TextScale", 1.0f,
                                new ConfigDescription("Size of Odin's remarks, 0.5 to 2. 1 = sized to match the game's own HUD, which already follows your screen height and the game's GUI scale setting.",
                                                      new AcceptableValueRange<float>(0.5f, 2f)));

        DebugLog = Config.Bind("Debug", "DebugLog", false,
                               "Write each swap to the BepInEx log: the enemy, every weapon Odin weighed and its damage against it, the reach and the equip times.");

        // All settings are bound before patching and before SecondHand is added, so neither can
        // meet an unbound entry on its first call.
        _harmony = new Harmony(Guid);
        // PatchAll finds every class in this assembly marked with [HarmonyPatch], ControlsPatch
        // included.
        _harmony.PatchAll(typeof(Plugin).Assembly);

        // The component sits on the plugin's own GameObject, and the reference is kept so that
        // OnDestroy can remove it.
        _hand = gameObject.AddComponent<SecondHand>();
        Logger.LogInfo(Name + " " + Version + " loaded. Odin is minding your back.");
    }

    private void OnDestroy()
    {
        // The null-conditional call covers the case where Awake stopped before creating the
        // Harmony instance.
        _harmony?.UnpatchSelf();
        if (_hand != null) { Destroy(_hand); }
    }
}
