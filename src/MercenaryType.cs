/// <summary>
/// The kinds of mercenary: which behaviour the mercenary of the player's squad has.
/// </summary>
public enum MercenaryType
{
    Gatling,
    GatlingLite,
    AntiCanon,
    AntiGeyser,
    TerminatorDefense
}
