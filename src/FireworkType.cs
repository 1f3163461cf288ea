/// <summary>
/// The colour, gradient, text-colour and perfect-hit-sprite arrays of FireworksManager are indexed
/// by this value, so their order follows it.
/// </summary>
public enum FireworkType
{
    Normal,
    Coin,
    Bomb,
    LevelUp,
    Random
}
