using HarmonyLib;

namespace CtrlClickSort;

[HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.OnSelectedItem))]
internal static class InventoryGuiOnSelectedItemPatch
{
    // True to let vanilla handle the click, false to skip it.
    private static bool Prefix(InventoryGui __instance, InventoryGrid grid, ItemDrop.ItemData item, InventoryGrid.Modifier mod)
    {
        if (!ShouldHandle(__instance, grid, item, mod))
        {
            return true;
        }

        return !StackToChest.TryStore(__instance, Player.m_localPlayer, item);
    }

    private static bool ShouldHandle(InventoryGui gui, InventoryGrid grid, ItemDrop.ItemData item, InventoryGrid.Modifier mod)
    {
        // Skips clicks while dragging, on empty slots, or while a chest is open, where vanilla
        // moves the item itself.
        if (gui.m_dragGo || item == null || gui.m_currentContainer != null)
        {
            return false;
        }

        // Only the plain click modifiers are taken; split (Shift) and other modifiers stay with
        // vanilla.
        if (mod != InventoryGrid.Modifier.Move && mod != InventoryGrid.Modifier.Select)
        {
            return false;
        }

        if (!ZInput.GetKey(Plugin.ModifierKey.Value, true))
        {
            return false;
        }

        // Check that the clicked item is from the local player's inventory.
        var player = Player.m_localPlayer;
        // Clicks in another grid, such as an open chest, are left to vanilla.
        if (!player || player.IsTeleporting() || grid.GetInventory() != player.GetInventory())
        {
            return false;
        }

        // Quest items are kept out of chests by vanilla.
        return !item.m_shared.m_questItem;
    }
}
