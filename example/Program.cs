// Plays the mod loader's and the game's part: loads the plug-in, builds a small scene after it,
// holds the ModifierKey down and clicks the player's stacks named on the command line (each stack
// when none is named), then prints each chest's contents and unloads the plug-in.
using System;
using System.Linq;
using CtrlClickSort;
using UnityEngine;
using Object = UnityEngine.Object;

const long playerId = 1;
Game.instance = new Game(playerId);
ZDOMan.instance = new ZDOMan(1);
Localization.instance = new Localization
{
    m_translations =
    {
        ["item_wood"] = "Wood", ["item_stone"] = "Stone", ["item_axe"] = "Axe",
        ["piece_chest"] = "Chest", ["piece_reinforcedchest"] = "Reinforced chest"
    }
};

var plugin = new GameObject();
plugin.AddComponent<Plugin>();

var player = new GameObject().AddComponent<Player>();
Player.m_localPlayer = player;
var gui = new GameObject().AddComponent<InventoryGui>();

ItemDrop.ItemData Item(string name, int stack, int maxStack = 100) =>
    new() { m_shared = { m_name = name, m_maxStackSize = maxStack }, m_stack = stack };

player.GetInventory().AddItem(Item("$item_wood", 80));
player.GetInventory().AddItem(Item("$item_stone", 30));
var axe = Item("$item_axe", 1, 1);
axe.m_equipped = true;
player.GetInventory().AddItem(axe);

Container Chest(string name, float distance, params ItemDrop.ItemData[] items)
{
    var gameObject = new GameObject();
    gameObject.transform.position = new Vector3(distance, 0, 0);
    gameObject.AddComponent<ZNetView>();
    gameObject.AddComponent<Piece>().m_creator = playerId;
    var chest = gameObject.AddComponent<Container>();
    chest.m_name = name;
    Array.ForEach(items, item => chest.GetInventory().AddItem(item));
    return chest;
}

// Seven full stacks of stone beside the wood, so only the wood's stack has room.
ItemDrop.ItemData[] NearlyFull(int wood) =>
    [Item("$item_wood", wood), ..Enumerable.Range(0, 7).Select(_ => Item("$item_stone", 100))];

Container[] chests =
[
    Chest("$piece_chest", 4.2f, NearlyFull(90)),
    Chest("$piece_reinforcedchest", 9.6f, NearlyFull(70)),
    Chest("$piece_chest", 30f, Item("$item_wood", 1)) // beyond the default radius of 15 m
];

ZInput.s_held.Add(Plugin.ModifierKey.Value);
foreach (var item in player.GetInventory().GetAllItems().ToList())
{
    var name = Localization.instance.Localize(item.m_shared.m_name);
    if (args.Length == 0 || args.Contains(name, StringComparer.OrdinalIgnoreCase))
    {
        gui.OnSelectedItem(new InventoryGrid(player.GetInventory()), item, InventoryGrid.Modifier.Move);
        if (gui.m_dragGo)
        {
            Console.WriteLine($"{name}: left to the game");
            gui.m_dragGo = null;
        }
    }
}

foreach (var chest in chests)
{
    var contents = chest.GetInventory().GetAllItems().Select(i => $"{Localization.instance.Localize(i.m_shared.m_name)} x{i.m_stack}");
    Console.WriteLine($"{Localization.instance.Localize(chest.m_name)} at {chest.transform.position.x} m: {string.Join(", ", contents)}");
}

Object.Destroy(plugin);
