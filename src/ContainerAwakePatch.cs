/*
 * Harmony postfix on Container.Awake that registers each container with an inventory in
 * ContainerTracker.
 */
using HarmonyLib;

namespace CtrlClickSort;

[HarmonyPatch(typeof(Container), nameof(Container.Awake))]
internal static class ContainerAwakePatch
{
    private static void Postfix(Container __instance)
    {
        if (__instance.GetInventory() != null)
        {
            ContainerTracker.Add(__instance);
        }
    }
}
