// Stand-in for Valheim's own classes, in the global namespace as in the game.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    private static readonly List<Character> s_characters = new();
    public string m_name;
    public float m_health = 100f;
    public HitData.DamageModifiers m_damageModifiers;
    protected void Awake() => s_characters.Add(this);
    protected void OnDestroy() => s_characters.Remove(this);
    public static List<Character> GetAllCharacters() => s_characters;
    public HitData.DamageModifiers GetDamageModifiers() => m_damageModifiers;
    /// <summary>
    /// A fixed radius here; the game reads it from the character's collider.
    /// </summary>
    public float GetRadius() => 0.5f;
    public bool IsDead() => m_health <= 0f;
    public bool IsPlayer() => this is Player;
}

public class Humanoid : Character
{
    private readonly Inventory m_inventory = new();
    private ItemDrop.ItemData m_weapon;
    public Inventory GetInventory() => m_inventory;
    public ItemDrop.ItemData GetCurrentWeapon() => m_weapon;
    public void EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true) => m_weapon = item;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public bool m_attack, m_attackHold;
    private ItemDrop.ItemData m_queuedItem;
    private float m_equipTimer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool secondaryAttackHold, bool block, bool blockHold,
                            bool jump, bool crouch, bool run, bool autoRun, bool dodge = false) => (m_attack, m_attackHold) = (attack, attackHold);

    public void QueueEquipAction(ItemDrop.ItemData item) => (m_queuedItem, m_equipTimer) = (item, 0f);

    private void Update()
    {
        if (m_queuedItem != null && (m_equipTimer += Time.deltaTime) >= m_queuedItem.m_shared.m_equipDuration) { EquipItem(m_queuedItem); m_queuedItem = null; }
    }
}

public class ItemDrop
{
    public class ItemData
    {
        public SharedData m_shared = new();
        public GameObject m_dropPrefab;
        public HitData.DamageTypes GetDamage() => m_shared.m_damages;
        public class SharedData { public string m_name; public ItemType m_itemType; public Skills.SkillType m_skillType; public HitData.DamageTypes m_damages; public Attack m_attack = new(); public float m_equipDuration; }
        public enum ItemType { OneHandedWeapon, Bow, TwoHandedWeapon }
    }
}

public class Attack { public float m_attackRange; }
public class Skills { public enum SkillType { Swords, Knives, Clubs, Polearms, Spears, Axes, Bows, Unarmed, ElementalMagic, BloodMagic, Crossbows } }

public class HitData
{
    public struct DamageTypes { public float m_damage, m_blunt, m_slash, m_pierce, m_fire, m_frost, m_lightning, m_poison, m_spirit; }
    public struct DamageModifiers { public DamageModifier m_blunt, m_slash, m_pierce, m_fire, m_frost, m_lightning, m_poison, m_spirit; }
    public enum DamageModifier { Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak, SlightlyResistant, SlightlyWeak }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new();
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public void AddItem(ItemDrop.ItemData item) => m_inventory.Add(item);
}

/// <summary>
/// Here any player and any non-player count as enemies; the game decides by faction.
/// </summary>
public class BaseAI { public static bool IsEnemy(Character a, Character b) => a.IsPlayer() != b.IsPlayer(); }
public class MessageHud : MonoBehaviour { public static MessageHud instance; public TMPro.TMP_Text m_messageCenterText; private void Awake() => instance = this; }

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public bool m_userHidden;
    private void Awake() => instance = this;
    public static bool IsUserHidden() => instance.m_userHidden;
    public bool IsVisible() => gameObject.activeSelf;
}

public class GuiScaler { private static float m_largeGuiScale = 1f; public static void SetScale(float scale) => m_largeGuiScale = scale; }
/// <summary>
/// Returns the text unchanged; the game's Localize translates $-prefixed tokens.
/// </summary>
public class Localization { public static Localization instance = new(); public string Localize(string text) => text; }
public class ZInput { public static readonly HashSet<string> held = new(); public static bool GetButton(string name) => held.Contains(name); }
