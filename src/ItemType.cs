/// <summary>
/// Two kinds of shop item: skylines and firework colours.
/// </summary>
public enum ItemType
{
    Skyline,
    FireworkColor
}
