/*
 * Each frame, while a bow or crossbow is in hand (or a staff, with IncludeStaffs), it finds the
 * nearest living enemy and equips the best melee weapon once that enemy's edge is within the
 * weapon's reach, or at once on the swap key, and keeps the ranged weapon in _ranged. The key puts
 * the ranged weapon back; with SwapBack on, an automatic swap also goes back after SwapBackDelay
 * seconds with no enemy within the drawn weapon's reach. HoldBackAttack marks an Attack button
 * already held at the swap, and a swap may show a line through OdinLine, limited by
 * RemarkCooldown.
 */
using System;
using System.Linq;
using UnityEngine;
using static ItemDrop.ItemData.ItemType;
using static Skills.SkillType;

namespace OdinsSecondHand;

/// <summary>With a bow out and an enemy close, draws the best melee weapon for it; the bow comes back once nothing is.</summary>
internal class SecondHand : MonoBehaviour
{
    public static SecondHand Instance;

    /// <summary>
    /// A weapon counts as melee only with one of these skills and a one- or two-handed type, so a
    /// staff is never drawn as the melee weapon.
    /// </summary>
    private static readonly Skills.SkillType[] MeleeSkills = { Swords, Knives, Clubs, Polearms, Spears, Axes, Unarmed };

    // By HitData.DamageModifier, in the game's order.
    private static readonly float[] Factors = { 1f, 0.5f, 1.5f, 0f, 0f, 0.25f, 2f, 0.75f, 1.25f };

    /// <summary>Set while the Attack button held for the draw mustn't swing.</summary>
    public bool HoldBackAttack { get; private set; }

    private OdinLine _line;
    private ItemDrop.ItemData _ranged, _drawn;  // _ranged is null while no swap of Odin's stands
    private bool _byKey;                        // a key swap isn't undone by itself
    private float _clear;                       // seconds with nothing within reach
    private float _lastRemark = float.NegativeInfinity;

    private void Awake()
    {
        Instance = this;
        _line = gameObject.AddComponent<OdinLine>();
    }

    private void OnDestroy()
    {
        Instance = null;
        Destroy(_line);
    }

    private void Update()
    {
        Player player = Player.m_localPlayer;
        // This is checked before the early return, so the hold ends once both attack buttons are
        // up or the plug-in is switched off.
        if (!AttackHeld() || !Plugin.Enabled.Value) { HoldBackAttack = false; }
        if (!Plugin.Enabled.Value || player == null || player.IsDead()) { return; }

        ItemDrop.ItemData current = player.GetCurrentWeapon();
        // A queued equip leaves the ranged weapon as current, and that still matches _ranged, so a
        // swap that is waiting out its equip time is kept.
        if (current != _drawn && current != _ranged) { _ranged = null; }     // the player changed weapons himself

        // Enemies are ranked by distance to their edge; enemy is null if none is alive, and below
        // that counts as nothing close.
        Character enemy = Character.GetAllCharacters().Where(c => !c.IsDead() && BaseAI.IsEnemy(player, c)).OrderBy(c => Distance(player, c)).FirstOrDefault();
        bool key = Plugin.SwapKey.Value.IsDown();
        // The key works at any distance, even with no enemy; the automatic swap needs AutoSwap and
        // the enemy within the best weapon's reach. Nothing swaps while a swap stands or while the
        // weapon in hand isn't ranged.
        if (_ranged == null && IsRanged(current) && (key || Plugin.AutoSwap.Value && enemy != null && Best(player, enemy) is { } best && Distance(player, enemy) <= Reach(best)))
        {
            SwapTo(player, current, enemy, key);
        }
        else if (_ranged != null && key)
        {
            SwapBack(player, "the swap key");
        }
        else if (_ranged != null && !_byKey && Plugin.SwapBack.Value)
        {
            bool close = enemy != null && Distance(player, enemy) <= Reach(_drawn);
            _clear = close ? 0f : _clear + Time.deltaTime;      // an enemy within reach starts the wait over
            if (!close && _clear >= Plugin.SwapBackDelay.Value) { SwapBack(player, $"nothing close for {_clear:0.#} s"); }
        }
    }

    private void SwapTo(Player player, ItemDrop.ItemData ranged, Character enemy, bool byKey)
    {
        // A key press reaches here without Best having been checked, so with no melee weapon
        // carried the press does nothing.
        ItemDrop.ItemData best = Best(player, enemy);
        if (best == null) { return; }

        if (Plugin.DebugLog.Value)
        {
            Plugin.Log.LogInfo(enemy != null ? $"{Shown(enemy.m_name)} at {Distance(player, enemy):0.0} m." : "No enemy near.");
            foreach (ItemDrop.ItemData w in Melee(player))
            {
                Plugin.Log.LogInfo($"  {Shown(w.m_shared.m_name)}: {Damage(w, enemy):0.#} damage, reach {Reach(w):0.#} m, equip {w.m_shared.m_equipDuration:0.##} s.");
            }

            Plugin.Log.LogInfo($"Odin takes the {Shown(best.m_shared.m_name)}.");
        }

        (_ranged, _drawn, _byKey, _clear) = (ranged, best, byKey, 0f);
        Equip(player, best);
        // Only a button already down at this moment is held back; Update drops the hold once it is
        // let go.
        HoldBackAttack = AttackHeld();
        // The swap is already done, so ShowRemarks and the cooldown only hold back the line.
        if (!Plugin.ShowRemarks.Value || Time.time - _lastRemark < Plugin.RemarkCooldown.Value) { return; }

        _lastRemark = Time.time;
        string weapon = Shown(best.m_shared.m_name);
        // This takes the first type, in Types' order, that the weapon deals and the enemy takes
        // more than normal from; for example, the mace's 40 blunt against a Skeleton weak to blunt
        // (1.5) gives "blunt". With no enemy all modifiers are Normal, so feared stays null and
        // enemy is not read on the next line.
        string feared = Types(best.GetDamage(), enemy?.GetDamageModifiers() ?? default).FirstOrDefault(t => t.Damage > 0f && Factors[(int)t.Modifier] > 1f).Name;
        _line.Show(feared != null ? $"{Shown(enemy.m_name)} fears {feared}. The {weapon}!" : $"Steel, now. The {weapon}.");
    }

    private void SwapBack(Player player, string why)
    {
        if (Plugin.DebugLog.Value) { Plugin.Log.LogInfo($"{Shown(_ranged.m_shared.m_name)} back in hand: {why}."); }
        Equip(player, _ranged);
        _ranged = null;
        HoldBackAttack = false;                 // a held button carries on drawing the bow
    }

    private static void Equip(Player player, ItemDrop.ItemData item)
    {
        if (Plugin.InstantSwap.Value) { player.EquipItem(item); }
        else { player.QueueEquipAction(item); }
    }

    private static bool AttackHeld() => ZInput.GetButton("Attack") || ZInput.GetButton("JoyAttack");

    private static bool IsRanged(ItemDrop.ItemData item) =>
        item?.m_shared.m_skillType is Bows or Crossbows || (Plugin.IncludeStaffs.Value && item?.m_shared.m_skillType is ElementalMagic or BloodMagic);

    // To the enemy's edge.
    private static float Distance(Player player, Character c) => Vector3.Distance(player.transform.position, c.transform.position) - c.GetRadius();

    private static ItemDrop.ItemData[] Melee(Player player) =>
        player.GetInventory().GetAllItems()
              .Where(i => i.m_shared.m_itemType is OneHandedWeapon or TwoHandedWeapon
                          && MeleeSkills.Contains(i.m_shared.m_skillType) && !Names(Plugin.Exclude.Value).Any(n => Named(i, n)))
              .ToArray();

    /// <summary>The first preferred weapon carried, else the one that does most against the enemy.</summary>
    private static ItemDrop.ItemData Best(Player player, Character enemy)
    {
        ItemDrop.ItemData[] melee = Melee(player);
        // Preferred names are tried in list order, each against the melee weapons in inventory
        // order, so the list beats damage. Failing that, the highest Damage wins, and ties keep
        // inventory order. With no melee weapon the result is null.
        return Names(Plugin.PreferredWeapon.Value).Select(n => melee.FirstOrDefault(i => Named(i, n))).FirstOrDefault(i => i != null)
               ?? melee.OrderByDescending(i => Damage(i, enemy)).FirstOrDefault();
    }

    // With no enemy, every modifier is Normal.
    private static float Damage(ItemDrop.ItemData weapon, Character enemy) =>
        weapon.GetDamage().m_damage + Types(weapon.GetDamage(), enemy?.GetDamageModifiers() ?? default).Sum(t => t.Damage * Factors[(int)t.Modifier]);

    private static (string Name, float Damage, HitData.DamageModifier Modifier)[] Types(HitData.DamageTypes d, HitData.DamageModifiers m) =>
    [
        ("blunt", d.m_blunt, m.m_blunt), ("slash", d.m_slash, m.m_slash), ("pierce", d.m_pierce, m.m_pierce), ("fire", d.m_fire, m.m_fire),
        ("frost", d.m_frost, m.m_frost), ("lightning", d.m_lightning, m.m_lightning), ("poison", d.m_poison, m.m_poison), ("spirit", d.m_spirit, m.m_spirit),
    ];

    /// <summary>
    /// A positive SwapDistance overrides every weapon's range; otherwise, for example, the mace's 2
    /// m range plus a 1 m margin gives 3 m.
    /// </summary>
    private static float Reach(ItemDrop.ItemData weapon) =>
        Plugin.SwapDistance.Value > 0f ? Plugin.SwapDistance.Value : weapon.m_shared.m_attack.m_attackRange + Plugin.ReachMargin.Value;

    private static string[] Names(string list) => list.Split(',').Select(n => n.Trim()).ToArray();

    private static bool Named(ItemDrop.ItemData item, string name) =>
        new[] { item.m_dropPrefab.name, Shown(item.m_shared.m_name) }.Contains(name, StringComparer.OrdinalIgnoreCase);

    private static string Shown(string name) => Localization.instance.Localize(name);
}
