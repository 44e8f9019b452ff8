/*
 * Sets up the game side for the example and the tests: a HUD text object, a player carrying a bow,
 * sword, mace and staff with the bow equipped, one creature whose blunt and slash modifiers depend
 * on its name, and the plug-in object, made last. Frame advances the stub clock by one 1/30 s
 * frame, which runs every Update, then hands the held Attack button to the player. Every object
 * made goes into Made, so the next Build destroys the whole old scene.
 */
using System.Collections.Generic;
using OdinsSecondHand;
using UnityEngine;
using static HitData.DamageModifier;
using static ItemDrop.ItemData.ItemType;
using static Skills.SkillType;

/// <summary>The game's and BepInEx's part: the HUD, the player with a bow out, a creature, the plug-in.</summary>
public static class Scene
{
    public static Player Player;
    public static Character Creature;
    public static TMPro.TMP_Text Line => GameObject.Find("OdinsSecondHand_Line")?.GetComponent<TMPro.TMP_Text>();
    private static readonly List<GameObject> Made = new();

    // Replaces the last scene. A Skeleton is weak to blunt, resists slash; an Abomination the reverse.
    public static void Build(string creature, float distance)
    {
        // Destroy runs the old components' OnDestroy, so the old creature leaves the character
        // list and no enemy from the previous scene is found.
        Made.ForEach(Object.Destroy);
        Made.Clear();
        TMPro.TMP_Text text = Make("Hud").AddComponent<TMPro.TextMeshProUGUI>();
        (text.font, text.fontSharedMaterial) = (new(), new());
        text.gameObject.AddComponent<Hud>();
        text.gameObject.AddComponent<MessageHud>().m_messageCenterText = text;

        Player = Player.m_localPlayer = Make("Player").AddComponent<Player>();
        Item("BowFineWood", "Fine bow", Bow, Bows, 0f, 0.5f, new() { m_pierce = 32 });
        Item("SwordBronze", "Bronze sword", OneHandedWeapon, Swords, 2.2f, 0.5f, new() { m_slash = 40 });
        Item("MaceIron", "Iron mace", OneHandedWeapon, Clubs, 2f, 1f, new() { m_blunt = 40 });
        Item("StaffFireball", "Staff of embers", TwoHandedWeapon, ElementalMagic, 0f, 0.5f, new() { m_fire = 60 });
        // Index 0 is the bow, the first item added; the tests reach the staff as index 3.
        Player.EquipItem(Player.GetInventory().GetAllItems()[0]);

        Creature = Make(creature).AddComponent<Character>();
        Creature.m_name = creature;
        Creature.m_damageModifiers = creature == "Skeleton" ? new() { m_blunt = Weak, m_slash = Resistant } : new() { m_blunt = Resistant, m_slash = Weak };
        Creature.transform.position = new(0f, 0f, distance);
        // Because it is made last, its components update after the player's in each frame.
        Make("BepInEx_Manager").AddComponent<Plugin>();
    }

    // A frame of 1/30 s, the Attack button passed on as the game's does.
    public static void Frame()
    {
        Time.Frame(1f / 30f);
        Player.SetControls(default, ZInput.GetButton("Attack"), ZInput.GetButton("Attack"), false, false, false, false, false, false, false, false);
    }

    private static GameObject Make(string name)
    {
        Made.Add(new GameObject(name));
        return Made[^1];
    }

    private static void Item(string prefab, string name, ItemDrop.ItemData.ItemType type, Skills.SkillType skill, float reach, float equip, HitData.DamageTypes damages)
    {
        ItemDrop.ItemData.SharedData shared = new() { m_name = name, m_itemType = type, m_skillType = skill, m_damages = damages, m_equipDuration = equip };
        shared.m_attack.m_attackRange = reach;
        Player.GetInventory().AddItem(new() { m_shared = shared, m_dropPrefab = Make(prefab) });
    }
}
