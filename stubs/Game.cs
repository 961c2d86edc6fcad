// Stand-in for the game's own classes that the plug-in uses; the game can't be had here. The host
// (example/ or a test) builds the scene and sets the instances, the local player and the held keys.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class Container : MonoBehaviour
{
    public string m_name = "Chest";
    public bool m_checkGuardStone = true;
    public bool m_private; // opens to its builder only
    public bool m_inUse;
    public ZNetView m_nview;
    public Piece m_piece;
    public Wagon m_wagon;
    private Inventory m_inventory;

    // The inventory is made only when the object has a valid ZNetView.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_piece = GetComponent<Piece>();
        m_inventory = m_nview && m_nview.IsValid() ? new Inventory(8) : null;
    }

    public Inventory GetInventory() => m_inventory;
    public bool CheckAccess(long playerID) => !m_private || (m_piece && m_piece.m_creator == playerID);
    public bool IsInUse() => m_inUse;
    public void Load() { } // the inventory stays in memory: nothing to read from the ZDO
}

public class Wagon : MonoBehaviour
{
    public bool m_inUse;
    public bool InUse() => m_inUse;
}

public class Inventory(int slots)
{
    private readonly List<ItemDrop.ItemData> m_inventory = [];
    public Action m_onChanged;

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    // Fills stacks of the same name up to their max stack size, then free slots. Where not all of
    // the item fits, adds what fits, lowers item.m_stack by that and returns false.
    public bool AddItem(ItemDrop.ItemData item)
    {
        var shared = item.m_shared;
        foreach (var stack in m_inventory.FindAll(i => i.m_shared.m_name == shared.m_name))
        {
            var amount = Math.Min(item.m_stack, stack.m_shared.m_maxStackSize - stack.m_stack);
            stack.m_stack += amount;
            item.m_stack -= amount;
        }

        for (; item.m_stack > shared.m_maxStackSize && m_inventory.Count < slots; item.m_stack -= shared.m_maxStackSize)
        {
            m_inventory.Add(new ItemDrop.ItemData { m_shared = shared, m_stack = shared.m_maxStackSize });
        }

        var added = item.m_stack == 0 || m_inventory.Count < slots;
        if (item.m_stack > 0 && added)
        {
            m_inventory.Add(item);
        }

        Changed();
        return added;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        var removed = m_inventory.Remove(item);
        Changed();
        return removed;
    }

    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);
    public bool ContainsItemByName(string name) => m_inventory.Exists(i => i.m_shared.m_name == name);
    public void Changed() => m_onChanged?.Invoke();
}

public class ItemDrop
{
    public class ItemData
    {
        public SharedData m_shared = new();
        public int m_stack = 1;
        public bool m_equipped;

        public class SharedData
        {
            public string m_name;
            public int m_maxStackSize = 1;
            public bool m_questItem;
        }
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    public bool m_teleporting;
    public readonly List<string> m_messages = []; // every message shown
    private readonly Inventory m_inventory = new(32);

    public Inventory GetInventory() => m_inventory;
    public bool IsTeleporting() => m_teleporting;
    public bool IsItemEquiped(ItemDrop.ItemData item) => item.m_equipped;

    public void Message(MessageHud.MessageType type, string msg)
    {
        Console.WriteLine(msg);
        m_messages.Add(msg);
    }
}

public class InventoryGrid(Inventory inventory)
{
    public enum Modifier { Select, Split, Move }

    public Inventory GetInventory() => inventory;
}

public class InventoryGui : MonoBehaviour
{
    public GameObject m_dragGo;
    public Container m_currentContainer;
    public EffectList m_moveItemEffects = new();

    // The game's own handling picks up what the slot holds, so m_dragGo is new after it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSelectedItem(InventoryGrid grid, ItemDrop.ItemData item, InventoryGrid.Modifier mod) => m_dragGo = new GameObject();
}

public class EffectList
{
    public int m_created; // times played
    public void Create(Vector3 basePos, Quaternion baseRot) => m_created++;
}

public class Piece : MonoBehaviour
{
    public long m_creator; // 0 where no player built it
    public bool IsPlacedByPlayer() => m_creator != 0;
}

public class TombStone : MonoBehaviour;

// A ward: inside its radius only the permitted players have access.
public class PrivateArea : MonoBehaviour
{
    private static readonly List<PrivateArea> s_allAreas = [];
    public float m_radius = 10f;
    public readonly List<long> m_permitted = [];

    private void Awake() => s_allAreas.Add(this);
    private void OnDestroy() => s_allAreas.Remove(this);

    public static bool CheckAccess(Vector3 point, float radius, bool flash, bool wardCheck)
    {
        var playerID = Game.instance.GetPlayerProfile().GetPlayerID();
        return !s_allAreas.Exists(area =>
            Vector3.Distance(point, area.transform.position) <= area.m_radius + radius && !area.m_permitted.Contains(playerID));
    }
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo; // null once the object has left the network

    private void Awake() => m_zdo = new ZDO { m_owner = ZDOMan.instance.GetSessionID() };
    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_zdo.m_owner == ZDOMan.instance.GetSessionID();
    public bool HasOwner() => m_zdo.m_owner != 0;
    public void ClaimOwnership() => m_zdo.m_owner = ZDOMan.instance.GetSessionID();
}

public class ZDO
{
    private static long s_lastID;
    public readonly long m_uid = ++s_lastID;
    public long m_owner; // the owning session, 0 for none
    private readonly Dictionary<int, int> m_ints = [];

    public int GetInt(int hash, int defaultValue) => m_ints.TryGetValue(hash, out var value) ? value : defaultValue;
    public void Set(int hash, int value) => m_ints[hash] = value;
}

public static class ZDOVars
{
    public static readonly int s_inUse = "inUse".GetHashCode();
}

// This peer's session, and the ZDOs it was asked to send.
public class ZDOMan(long sessionID)
{
    public static ZDOMan instance;
    public readonly List<long> m_forceSent = [];

    public long GetSessionID() => sessionID;
    public void ForceSendZDO(long id) => m_forceSent.Add(id);
}

public class Game(long playerID)
{
    public static Game instance;
    public PlayerProfile GetPlayerProfile() => new(playerID);
}

public class PlayerProfile(long playerID)
{
    public long GetPlayerID() => playerID;
}

public class Localization
{
    public static Localization instance;
    public string m_language = "English";
    public readonly Dictionary<string, string> m_translations = []; // keys without their '$'

    public string GetSelectedLanguage() => m_language;

    public string Localize(string text) =>
        Regex.Replace(text, @"\$\w+", m => m_translations.TryGetValue(m.Value.Substring(1), out var value) ? value : m.Value);
}

public class MessageHud
{
    public enum MessageType { Center }
}

public static class ZInput
{
    public static readonly HashSet<KeyCode> s_held = []; // the keys that the host holds down
    public static bool GetKey(KeyCode key, bool logWarning) => s_held.Contains(key);
}
