// Stand-in for HarmonyX's UnpatchSelf (BepInEx's Harmony), over Lib.Harmony.
namespace HarmonyLib;

public static class HarmonyX
{
    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
