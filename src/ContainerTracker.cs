using System.Collections.Generic;
using UnityEngine;

namespace CtrlClickSort;

// Keeps track of every container that has been loaded.
internal static class ContainerTracker
{
    /// <summary>
    /// A set, so a container whose Awake runs twice is still listed once; destroyed entries stay
    /// until the next search prunes them.
    /// </summary>
    private static readonly HashSet<Container> Containers = [];

    internal static void Add(Container container)
    {
        Containers.Add(container);
    }

    // Returns the containers which the local player is allowed to use within
    // the radius, nearest first.
    internal static List<ChestCandidate> FindAccessibleChests(Vector3 point, float range, long playerId)
    {
        // Unity's overloaded bool is false for destroyed objects, so this drops containers
        // unloaded since they were added.
        Containers.RemoveWhere(c => !c);

        var candidateChests = new List<ChestCandidate>();
        foreach (var container in Containers)
        {
            if (!IsPlayerChest(container))
            {
                continue;
            }

            var distance = Vector3.Distance(point, container.transform.position);
            // Distance is checked before access so the ward lookup only runs for chests in range.
            if (distance > range || !HasAccess(container, playerId))
            {
                continue;
            }

            candidateChests.Add(new ChestCandidate(container, distance));
        }

        // Nearest first, so when room runs out the closest chests have been filled.
        candidateChests.Sort((a, b) => a.Distance.CompareTo(b.Distance));
        return candidateChests;
    }

    // Only chests placed by players: no loot chests, graves or containers carried by a player.
    private static bool IsPlayerChest(Container container)
    {
        if (!container.m_nview || !container.m_nview.IsValid() || container.GetInventory() == null)
        {
            return false;
        }

        if (!container.m_piece || !container.m_piece.IsPlacedByPlayer())
        {
            return false;
        }

        // Graves and anything under a Player are excluded even if flagged as player-placed.
        return !container.GetComponent<TombStone>() && !container.GetComponentInParent<Player>();
    }

    private static bool HasAccess(Container container, long playerId)
    {
        // Chests inside a ward the player has no access to are skipped.
        if (container.m_checkGuardStone && !PrivateArea.CheckAccess(container.transform.position, 0f, false, false))
        {
            return false;
        }

        return container.CheckAccess(playerId);
    }

    // Checks if the chest is in use by another user.
    internal static bool IsInUse(Container container)
    {
        // A chest on a cart counts as in use while the cart is.
        if (container.m_wagon && container.m_wagon.InUse())
        {
            return true;
        }

        // IsInUse() is only maintained on the owner's instance.
        var nview = container.m_nview;
        if (nview.IsOwner())
        {
            return container.IsInUse();
        }

        // On a non-owner the shared in-use flag is read instead; a ZDO with no owner counts as
        // free.
        return nview.HasOwner() && nview.GetZDO().GetInt(ZDOVars.s_inUse, 0) == 1;
    }
}

internal readonly struct ChestCandidate
{
    public readonly Container Container;
    public readonly float Distance;

    public ChestCandidate(Container container, float distance)
    {
        Container = container;
        Distance = distance;
    }
}
