/*
 * BepInEx entry point that binds the three settings under the General section before applying
 * every Harmony patch in this assembly. The patches read these config entries, so they must exist
 * before the patches can run. OnDestroy removes the patches under the same id.
 */
using BepInEx;
using HarmonyLib;
using BepInEx.Configuration;
using UnityEngine;

namespace CtrlClickSort;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class Plugin : BaseUnityPlugin
{
    public const string PluginGuid = "obdetix.CtrlClickSort";
    public const string PluginName = "CtrlClickSort";
    public const string PluginVersion = "1.0.0";

    internal static ConfigEntry<float> Radius;
    internal static ConfigEntry<KeyCode> ModifierKey;
    internal static ConfigEntry<bool> ShowMessages;

    private Harmony _harmony;

    private void Awake()
    {
        // The acceptable range keeps the value between 1 and 100. Radius is the chest search
        // distance around the player.
        Radius = Config.Bind(
            "General",
            "Radius",
            15f,
            new ConfigDescription("Radius in metres to search for chests.", new AcceptableValueRange<float>(1f, 100f))
        );

        ModifierKey = Config.Bind(
            "General",
            "ModifierKey",
            KeyCode.LeftControl,
            "Key to hold while left-clicking an item in your inventory. Don't use Shift, vanilla uses it to split stacks."
        );

        ShowMessages = Config.Bind(
            "General",
            "ShowMessages",
            true,
            "Show on-screen messages about what was moved (or why nothing was)."
        );

        _harmony = new Harmony(PluginGuid);
        _harmony.PatchAll(typeof(Plugin).Assembly);
    }
    
    private void OnDestroy()
    {
        _harmony?.UnpatchAll(PluginGuid);
    }
}
