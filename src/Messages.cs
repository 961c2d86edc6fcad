/*
 * Holds the on-screen message format strings in English, Slovak and Czech, and Current picks one
 * set by the selected language name, falling back to English. Callers fill the placeholders with
 * string.Format, so every translation must keep the same numbered placeholders.
 */
namespace CtrlClickSort;

// On-screen messages, based on the client's selected language.
internal sealed class Messages
{
    /// <summary>
    /// This is evaluated on every read, so a language change applies to the next message shown.
    /// </summary>
    internal static Messages Current => Localization.instance.GetSelectedLanguage() switch
    {
        "Slovak" => Slovak,
        "Czech" => Czech,
        _ => English
    };

    private static readonly Messages English = new()
    {
        Moved = "{0} x{1} → {2} ({3} m)",
        Remaining = "{0} x{1} left in inventory",
        Equipped = "{0}: equipped items are not moved",
        NoChestHasItem = "No nearby chest contains {0}",
        InUse = "The chest with {0} is being used by another player",
        NoSpace = "No room for {0} in nearby chests"
    };

    private static readonly Messages Slovak = new()
    {
        Moved = "{0} x{1} → {2} ({3} m)",
        Remaining = "{0} x{1} zostáva v inventári",
        Equipped = "{0}: vybavené predmety sa nepresúvajú",
        NoChestHasItem = "Žiadna truhlica v okolí neobsahuje {0}",
        InUse = "Truhlicu s {0} práve používa iný hráč",
        NoSpace = "V truhliciach s {0} nie je miesto"
    };

    private static readonly Messages Czech = new()
    {
        Moved = "{0} x{1} → {2} ({3} m)",
        Remaining = "{0} x{1} zůstává v inventáři",
        Equipped = "{0}: vybavené předměty se nepřesouvají",
        NoChestHasItem = "Žádná truhla v okolí neobsahuje {0}",
        InUse = "Truhlu s {0} právě používá jiný hráč",
        NoSpace = "V truhlách s {0} není místo"
    };

    /// <summary>
    /// These are set only by the initializers above. Moved takes the item name, the count, the
    /// chest name and the distance rounded to whole metres.
    /// </summary>
    public string Moved;
    public string Remaining;
    public string Equipped;
    public string NoChestHasItem;
    public string InUse;
    public string NoSpace;
}
