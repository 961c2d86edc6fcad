/*
 * Each test gets a fresh instance, because xUnit makes one per test and disposes it afterwards.
 * The constructor sets the game's singletons, loads the plug-in, makes the player and the
 * inventory GUI and holds LeftControl; Dispose destroys everything Make made and lets go of the
 * keys. Tests build chests with Chest, hand over wood with Give and click through Click. They read
 * the result from the chests' wood, the player's messages and the ZDOs sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace CtrlClickSort.Tests;

// Loads the plug-in as the mod loader does, builds the scene after it so the Container.Awake patch
// tracks the chests, and clicks as the game does. One class: the tests share static state.
public class JobTests : IDisposable
{
    private const long PlayerId = 7;
    private readonly List<GameObject> _made = [];
    private readonly GameObject _plugin;
    private readonly Player _player;
    private readonly InventoryGui _gui;

    public JobTests()
    {
        Game.instance = new Game(PlayerId);
        ZDOMan.instance = new ZDOMan(1);
        Localization.instance = new Localization { m_translations = { ["item_wood"] = "Wood" } };
        _plugin = Make(0);
        _plugin.AddComponent<Plugin>();
        _player = Make(0).AddComponent<Player>();
        Player.m_localPlayer = _player;
        _gui = Make(0).AddComponent<InventoryGui>();
        // LeftControl is the plug-in's default modifier (J1 checks this), so every click below is
        // a modified click unless a test lets go of it.
        ZInput.s_held.Add(KeyCode.LeftControl);
    }

    public void Dispose()
    {
        // Destroying a GameObject destroys its components and runs their OnDestroy, so the plug-in
        // unloads and a ward leaves the static list. The stub skips objects a test has already
        // destroyed.
        _made.ForEach(Object.Destroy);
        // s_held is static, so J1's LeftAlt would otherwise stay held in the next test.
        ZInput.s_held.Clear();
    }

    private GameObject Make(float distance)
    {
        var gameObject = new GameObject();
        gameObject.transform.position = new Vector3(distance, 0, 0);
        _made.Add(gameObject);
        return gameObject;
    }

    // A chest built by the player, holding wood beside full stacks of stone.
    private Container Chest(float distance, int wood, int stoneStacks = 0)
    {
        var gameObject = Make(distance);
        gameObject.AddComponent<ZNetView>();
        gameObject.AddComponent<Piece>().m_creator = PlayerId;
        var chest = gameObject.AddComponent<Container>();
        for (var i = 0; i < stoneStacks; i++)
        {
            // Chests have 8 slots and items stack to 50, so 7 stone stacks leave one slot. 50 wood
            // fills that slot, and 0 wood adds no stack at all.
            chest.GetInventory().AddItem(Item("Stone", 50));
        }

        chest.GetInventory().AddItem(Item("$item_wood", wood));
        return chest;
    }

    private static ItemDrop.ItemData Item(string name, int stack) =>
        new() { m_shared = { m_name = name, m_maxStackSize = 50 }, m_stack = stack };

    /// <summary>
    /// While the player holds no other wood, the inventory keeps this very item, so its m_stack
    /// shows how much stayed behind.
    /// </summary>
    private ItemDrop.ItemData Give(int wood)
    {
        var item = Item("$item_wood", wood);
        _player.GetInventory().AddItem(item);
        return item;
    }

    private static int Wood(Container chest) =>
        chest.GetInventory().GetAllItems().Where(i => i.m_shared.m_name == "$item_wood").Sum(i => i.m_stack);

    // True when the game's own handling ran.
    private bool Click(ItemDrop.ItemData item, InventoryGrid.Modifier mod = InventoryGrid.Modifier.Move, Inventory grid = null)
    {
        // The stub's OnSelectedItem sets a new drag object each time it runs. A changed reference
        // therefore means the game's handling ran, and an unchanged one means a patch swallowed
        // the click.
        var before = _gui.m_dragGo;
        _gui.OnSelectedItem(new InventoryGrid(grid ?? _player.GetInventory()), item, mod);
        return _gui.m_dragGo != before;
    }

    [Fact]
    public void J1_LoadBindsSettingsAndUnloadGivesClicksBack()
    {
        Assert.Equal((15f, KeyCode.LeftControl, true), (Plugin.Radius.Value, Plugin.ModifierKey.Value, Plugin.ShowMessages.Value));
        Object.Destroy(_plugin);
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText("BepInEx/config/obdetix.CtrlClickSort.cfg", "[General]\nRadius = 500\nModifierKey = LeftAlt\nShowMessages = false\n");
        var plugin = Make(0);
        plugin.AddComponent<Plugin>();
        // The file is deleted right after loading, so plug-ins in later tests bind the defaults.
        File.Delete("BepInEx/config/obdetix.CtrlClickSort.cfg");
        // Radius 500 comes back as 100, the top of its acceptable range, where the entry clamps
        // it.
        Assert.Equal((100f, KeyCode.LeftAlt, false), (Plugin.Radius.Value, Plugin.ModifierKey.Value, Plugin.ShowMessages.Value));

        // 50 m lies beyond the default 15 m but inside the new radius. With LeftAlt as the new
        // modifier, the 10 wood go in (1 + 10 = 11), and with messages off nothing is said.
        var chest = Chest(50, 1);
        ZInput.s_held.Add(KeyCode.LeftAlt);
        Assert.False(Click(Give(10)));
        Assert.Equal(11, Wood(chest));
        Assert.Empty(_player.m_messages);

        Object.Destroy(plugin);
        Assert.False(Harmony.HasAnyPatches(Plugin.PluginGuid));
        Assert.True(Click(Give(10)));
    }

    [Theory]
    [InlineData("usable")]
    [InlineData("not built by a player")]
    [InlineData("a grave")]
    [InlineData("under a Player")]
    [InlineData("without a valid ZNetView")]
    [InlineData("beyond Radius")]
    [InlineData("inside a ward")]
    [InlineData("another player's private chest")]
    [InlineData("destroyed")]
    public void J2_SearchFindsOnlyChestsThePlayerMayUse(string chestIs)
    {
        // The ward at 12 m is 7 m from the chest, within its 10 m radius, and it does not permit
        // player 7.
        var chest = Chest(5, 1);
        Action setUp = chestIs switch
        {
            "not built by a player" => () => chest.m_piece.m_creator = 0,
            "a grave" => () => chest.gameObject.AddComponent<TombStone>(),
            "under a Player" => () => chest.transform.parent = Make(0).AddComponent<Player>().transform,
            "without a valid ZNetView" => () => chest.m_nview.m_zdo = null,
            "beyond Radius" => () => chest.transform.position = new Vector3(16, 0, 0),
            "inside a ward" => () => Make(12).AddComponent<PrivateArea>(),
            "another player's private chest" => () => (chest.m_private, chest.m_piece.m_creator) = (true, 9),
            "destroyed" => () => Object.Destroy(chest.gameObject),
            _ => () => { }
        };
        setUp();

        // An unusable chest leaves the click to the game and keeps its 1 wood; the usable one
        // takes all 10 and the click is swallowed.
        Assert.Equal(chestIs != "usable", Click(Give(10)));
        Assert.Equal(chestIs == "usable" ? 11 : 1, Wood(chest));
    }

    [Fact]
    public void J3_CtrlClickStoresNearestFirstAsMuchAsFits()
    {
        // Room is 5 in the far chest, 0 in the full one and 10 in the near one. The 40 wood fill
        // the nearest first, 10 then 5, leaving 25, and distances show rounded to whole metres.
        var far = Chest(8.4f, 45, 7);
        var full = Chest(6, 50, 7);
        var near = Chest(3.4f, 40, 7);
        far.m_nview.GetZDO().m_owner = 2;
        var wood = Give(40);
        var redrawn = 0;
        _player.GetInventory().m_onChanged = () => redrawn++;

        Assert.False(Click(wood));

        Assert.Equal((50, 50, 50, 25), (Wood(near), Wood(full), Wood(far), wood.m_stack));
        Assert.Equal("Wood x10 → Chest (3 m)\nWood x5 → Chest (8 m)\nWood x25 left in inventory", _player.m_messages.Single());
        Assert.Equal(1, _gui.m_moveItemEffects.m_created);
        // Only chests that received wood are sent, in the order they were filled; the full chest
        // is not.
        Assert.Equal([near.m_nview.GetZDO().m_uid, far.m_nview.GetZDO().m_uid], ZDOMan.instance.m_forceSent);
        // Owner 2 was another session and 1 is this peer's, so the plug-in claimed the chest it
        // stored into.
        Assert.Equal(1, far.m_nview.GetZDO().m_owner);
        Assert.Equal(2, redrawn);
    }

    [Theory]
    [InlineData("equipped", "Wood: equipped items are not moved")]
    [InlineData("in no chest", "No nearby chest contains Wood")]
    [InlineData("in a chest on a cart in use", "The chest with Wood is being used by another player")]
    [InlineData("in full chests", "No room for Wood in nearby chests")]
    public void J4_RefusalsSayWhyAndSwallowTheClick(string wood, string message)
    {
        var chest = wood switch { "in no chest" => Chest(5, 0), "in full chests" => Chest(5, 50, 7), _ => Chest(5, 1) };
        // Every chest sits on a cart that is in use only in the cart case, so the cart's state
        // alone decides that refusal.
        chest.m_wagon = Make(5).AddComponent<Wagon>();
        chest.m_wagon.m_inUse = wood == "in a chest on a cart in use";
        var item = Give(10);
        item.m_equipped = wood == "equipped";

        Assert.False(Click(item));

        Assert.Equal(message, _player.m_messages.Single());
        Assert.Equal(10, item.m_stack);
        Assert.Empty(ZDOMan.instance.m_forceSent);
    }

    [Theory]
    [InlineData(1, 0, true, true)] // this peer owns it: its own flag counts
    [InlineData(2, 1, false, true)] // another peer owns it: the shared flag counts
    [InlineData(0, 1, false, false)] // no owner: free
    public void InUseIsReadOnTheOwnerElseFromTheSharedFlag(long owner, int sharedFlag, bool openHere, bool inUse)
    {
        var chest = Chest(5, 1);
        chest.m_nview.GetZDO().m_owner = owner;
        chest.m_nview.GetZDO().Set(ZDOVars.s_inUse, sharedFlag);
        chest.m_inUse = openHere;

        // A Select click is handled like a Move click: it is swallowed in every case, and only the
        // wood shows whether the chest counted as in use.
        Assert.False(Click(Give(10), InventoryGrid.Modifier.Select));

        Assert.Equal(inUse ? 1 : 11, Wood(chest));
    }

    [Theory]
    [InlineData("modifier not held")]
    [InlineData("Split")]
    [InlineData("dragging")]
    [InlineData("a chest open")]
    [InlineData("an empty slot")]
    [InlineData("another grid")]
    [InlineData("teleporting")]
    [InlineData("a quest item")]
    public void J5_OtherClicksAreLeftToTheGame(string click)
    {
        var chest = Chest(5, 1);
        var wood = Give(10);
        Action setUp = click switch
        {
            "modifier not held" => ZInput.s_held.Clear,
            "dragging" => () => _gui.m_dragGo = Make(0),
            "a chest open" => () => _gui.m_currentContainer = chest,
            "teleporting" => () => _player.m_teleporting = true,
            "a quest item" => () => wood.m_shared.m_questItem = true,
            _ => () => { }
        };
        setUp();

        // Each case leaves the click to the game and the chest at 1 wood. An empty slot passes no
        // item, another grid clicks in the chest's own inventory, and Split uses a different
        // modifier.
        Assert.True(Click(
            click == "an empty slot" ? null : wood,
            click == "Split" ? InventoryGrid.Modifier.Split : InventoryGrid.Modifier.Move,
            click == "another grid" ? chest.GetInventory() : null));
        Assert.Equal(1, Wood(chest));
    }

    [Theory]
    [InlineData("Slovak", "zostáva v inventári")]
    [InlineData("Czech", "zůstává v inventáři")]
    [InlineData("German", "left in inventory")]
    public void J6_MessagesFollowTheLanguageWithLocalizedNames(string language, string left)
    {
        // German has no text of its own here and gets the English one. Item and chest names come
        // from the translations in every language.
        Localization.instance.m_language = language;
        Localization.instance.m_translations["item_wood"] = "Drevo";
        Localization.instance.m_translations["piece_chest"] = "Truhlica";
        // 45 wood beside 7 stone stacks leaves room for 5 of the 10, so the message has both a
        // stored line and a left-over line.
        Chest(5, 45, 7).m_name = "$piece_chest";

        Click(Give(10));

        Assert.Equal($"Drevo x5 → Truhlica (5 m)\nDrevo x5 {left}", _player.m_messages.Single());
    }
}
