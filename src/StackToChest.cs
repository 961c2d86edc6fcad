using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CtrlClickSort;

internal static class StackToChest
{
    // Moves the clicked stack from the player's inventory into the nearby chests that already hold that item.
    // Returns false when the click should fall through to vanilla: no accessible chest is in range.
    internal static bool TryStore(InventoryGui gui, Player player, ItemDrop.ItemData item)
    {
        var playerId = Game.instance.GetPlayerProfile().GetPlayerID();
        var containers = ContainerTracker.FindAccessibleChests(player.transform.position, Plugin.Radius.Value, playerId);
        if (containers.Count == 0)
        {
            // Vanilla handles the click, so a normal move still happens when no chest is near.
            return false;
        }

        var itemName = Localize(item.m_shared.m_name);
        var messages = Messages.Current;

        if (player.IsItemEquiped(item))
        {
            ShowMessage(player, string.Format(messages.Equipped, itemName));
            // Returning true here swallows the click, so an equipped item is neither stored nor
            // moved by vanilla.
            return true;
        }

        var playerInventory = player.GetInventory();
        var moved = new List<string>();

        var containsItem = false;
        var inUse = false;
        foreach (var candidateChest in containers)
        {
            var container = candidateChest.Container;
            // Loads the chest's inventory from its ZDO so the contents checked below are current.
            container.Load();

            // Only chests already holding an item with this name are filled; a new stack never
            // goes into an unrelated chest.
            if (!container.GetInventory().ContainsItemByName(item.m_shared.m_name))
            {
                continue;
            }

            containsItem = true;

            // A busy chest is skipped, not waited for; it only affects the message if nothing
            // moves.
            if (ContainerTracker.IsInUse(container))
            {
                inUse = true;
                continue;
            }

            var amount = MoveInto(container, playerInventory, item);
            if (amount > 0)
            {
                moved.Add(string.Format(
                    messages.Moved,
                    itemName,
                    amount,
                    Localize(container.m_name),
                    Mathf.RoundToInt(candidateChest.Distance)));
            }

            // Stop looking through chests once the whole stack has been stored.
            if (!playerInventory.ContainsItem(item))
            {
                // Once the item is gone from the inventory, the rest of the chests are not loaded
                // or claimed.
                break;
            }
        }

        if (moved.Count > 0)
        {
            gui.m_moveItemEffects.Create(gui.transform.position, Quaternion.identity);

            if (playerInventory.ContainsItem(item))
            {
                // item.m_stack is what AddItem left behind; e.g. 50 wood with room for 30 reports
                // 20 left.
                moved.Add(string.Format(messages.Remaining, itemName, item.m_stack));
            }

            ShowMessage(player, string.Join("\n", moved));
        }
        else if (!containsItem)
        {
            // Message order: something moved, then no matching chest, then in use, then no room.
            ShowMessage(player, string.Format(messages.NoChestHasItem, itemName));
        }
        else if (inUse)
        {
            // A chest holding this item was in use and nothing could be stored elsewhere — say why.
            ShowMessage(player, string.Format(messages.InUse, itemName));
        }
        else
        {
            // The chests holding this item had no room left.
            ShowMessage(player, string.Format(messages.NoSpace, itemName));
        }

        return true;
    }

    // Moves as much of the stack as fits into the container.
    private static int MoveInto(Container container, Inventory playerInventory, ItemDrop.ItemData item)
    {
        // Take ownership of the chest's ZDO so the change to its inventory is kept.
        container.m_nview.ClaimOwnership();

        var amount = item.m_stack;
        var added = container.GetInventory().AddItem(item);
        // On partial success the difference is what moved, e.g. 50 before and 20 after gives 30.
        var moved = added
            ? amount
            // AddItem() adds what it was able to, so only part of the stack may have moved.
            : amount - item.m_stack;

        if (added)
        {
            // On full success the item is still in the player's inventory and has to be taken out
            // here.
            playerInventory.RemoveItem(item);
        }
        else if (moved > 0)
        {
            // The backing stack shrank but the container refused the rest, so the grid has to be
            // redrawn by hand — Changed() raises the event that rebuilds it.
            playerInventory.Changed();
        }

        // The chest's inventory just changed, but that only reaches peers when the ZDO is sent.
        // Otherwise another player's chest UI would show the old layout until a new ZDO happens.
        if (moved > 0)
        {
            // Only sent when something moved, to keep empty attempts off the network.
            ZDOMan.instance.ForceSendZDO(container.m_nview.GetZDO().m_uid);
        }

        return moved;
    }

    // Item names in the inventory are by default not localized.
    private static string Localize(string text)
    {
        return Localization.instance.Localize(text);
    }

    private static void ShowMessage(Player player, string message)
    {
        if (!Plugin.ShowMessages.Value)
        {
            return;
        }

        player.Message(MessageHud.MessageType.Center, message);
    }
}
