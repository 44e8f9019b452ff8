/*
 * Drives the plug-in through the stub scene in 1/30 s frames. SwapFor rebuilds the scene, applies
 * one setting and runs 0.1 s with the creature at a given distance; MoveTo moves the creature,
 * runs on and returns the weapon in hand. Distances are to the creature's centre, so the edge the
 * plug-in measures is 0.5 m nearer.
 */
using System;
using System.IO;
using OdinsSecondHand;
using UnityEngine;
using Xunit;

// One class, run in turn: the game's state is static.
public class SecondHandTests
{
    // The creature's centre: its edge is 0.5 m nearer.
    private static string MoveTo(float distance, float seconds = 0.1f)
    {
        Scene.Creature.transform.position = new(0f, 0f, distance);
        // 0.1 s is 3 frames; other spans round to the nearest frame.
        for (int i = 0; i < Math.Round(seconds * 30f); i++) { Scene.Frame(); }
        return Scene.Player.GetCurrentWeapon().m_shared.m_name;
    }

    private static string SwapFor(Action settings = null, string creature = "Skeleton", float distance = 3f)
    {
        ZInput.held.Clear();
        Scene.Build(creature, distance);
        // The setting is applied after Build but before any frame, so the first Update already
        // sees it.
        settings?.Invoke();
        return MoveTo(distance);
    }

    private static void EquipStaff() => Scene.Player.EquipItem(Scene.Player.GetInventory().GetAllItems()[3]);

    [Fact]
    public void AutoSwapWithinSwapDistanceWhileEnabled()
    {
        // Edges at 6.1 m and 5.9 m fall on either side of the 6 m reach that the debug-log test
        // expects.
        Assert.Equal("Fine bow", SwapFor(distance: 6.6f));
        Assert.Equal("Iron mace", MoveTo(6.4f));
        Assert.Equal("Fine bow", SwapFor(() => Plugin.Enabled.Value = false));
    }

    [Fact]
    public void BestWeaponRules()
    {
        Assert.Equal("Bronze sword", SwapFor(creature: "Abomination"));
        // Flint knife isn't carried, so "swordbronze" wins over the mace, which does more against
        // a Skeleton.
        Assert.Equal("Bronze sword", SwapFor(() => Plugin.PreferredWeapon.Value = "Flint knife, swordbronze ,Iron mace"));
        Assert.Equal("Bronze sword", SwapFor(() => Plugin.Exclude.Value = "iron MACE"));
        Assert.Equal("Fine bow", SwapFor(() => Plugin.SwapDistance.Value = 0f, distance: 3.6f));   // reach 2 + 1
        Assert.Equal("Iron mace", MoveTo(3.4f));
        // Without IncludeStaffs a staff isn't ranged, so nothing swaps.
        Assert.Equal("Staff of embers", SwapFor(EquipStaff));
        Assert.Equal("Iron mace", SwapFor(() => { EquipStaff(); Plugin.IncludeStaffs.Value = true; }));
    }

    [Fact]
    public void SwapBackAfterTheDelay()
    {
        SwapFor();
        // One second away is too short, and coming back to 3 m restarts the wait.
        MoveTo(20f, 1f);
        MoveTo(3f);
        // A dead creature is no enemy, so the wait runs from here: it is still the mace after 1.4
        // s and the bow by 1.6 s.
        Scene.Creature.m_health = 0f;
        Assert.Equal("Iron mace", MoveTo(3f, 1.4f));
        Assert.Equal("Fine bow", MoveTo(3f, 0.2f));
    }

    [Fact]
    public void HoldBackAttackUntilLetGoOrSwapBack()
    {
        SwapFor(() => ZInput.held.Add("Attack"));
        Assert.False(Scene.Player.m_attack || Scene.Player.m_attackHold);
        MoveTo(20f, 2f);
        Assert.True(Scene.Player.m_attack && Scene.Player.m_attackHold);
        MoveTo(3f);
        ZInput.held.Clear();
        MoveTo(3f);
        Assert.False(SecondHand.Instance.HoldBackAttack);
    }

    [Fact]
    public void SwapKeyAtAnyDistanceAndBack()
    {
        SwapFor(() => Plugin.SwapKey.Value = new("G"), "Abomination", 20f);
        // Input.pressed is cleared after each frame, so each Add is one press, and a key swap
        // outlasts the delay.
        Input.pressed.Add("G");
        // Against the Abomination, the sword's 40 slash ×1.5 = 60 beats the mace's 40 blunt ×0.5 =
        // 20.
        Assert.Equal("Bronze sword", MoveTo(20f, 3f));
        Input.pressed.Add("G");
        Assert.Equal("Fine bow", MoveTo(20f));
    }

    [Fact]
    public void InstantSwapOffTakesTheEquipTime()
    {
        SwapFor(() => Plugin.InstantSwap.Value = false);
        // The equip is queued in the first frame, so about 0.9 s later it is still the bow.
        Assert.Equal("Fine bow", MoveTo(3f, 0.8f));
        Assert.Equal("Iron mace", MoveTo(3f, 0.2f));    // the mace takes 1 s
    }

    [Fact]
    public void RemarksFadeKeepToTheCooldownAndFollowTextScale()
    {
        (Screen.width, Screen.height) = (2560, 1440);
        GuiScaler.SetScale(1.5f);
        SwapFor(() => Plugin.TextScale.Value = 2f);
        TMPro.TMP_Text line = Scene.Line;
        Assert.Equal("Skeleton fears blunt. The Iron mace!", line.text);
        Assert.InRange(line.color.a, 0.01f, 0.99f);
        MoveTo(3f);
        Assert.Equal(4f, GameObject.Find("OdinsSecondHand_Canvas").GetComponent<UnityEngine.UI.CanvasScaler>().scaleFactor, 3);
        MoveTo(20f, 3.5f);
        MoveTo(3f);
        Assert.False(line.gameObject.activeSelf);
        SwapFor(() => Plugin.PreferredWeapon.Value = "SwordBronze");
        Assert.Equal("Steel, now. The Bronze sword.", Scene.Line.text);
        SwapFor(() => Plugin.ShowRemarks.Value = false);
        Assert.Null(Scene.Line);
    }

    [Fact]
    public void DebugLogOnlyWhenOn()
    {
        var log = new StringWriter();
        Console.SetOut(log);
        SwapFor();
        Assert.DoesNotContain("damage", log.ToString());
        SwapFor(() => Plugin.DebugLog.Value = true);
        // The sword's 40 slash is halved by the Skeleton's resistance.
        Assert.Contains("Bronze sword: 20 damage, reach 6 m, equip 0.5 s.", log.ToString());
    }
}
