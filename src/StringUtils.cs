public static class StringUtils
{
    /// <summary>
    /// Thousands separators, as the score and highscore labels show them, e.g. 12345 gives "12,345".
    /// </summary>
    internal static string GetFormattedIntToString(int value)
    {
        return string.Format("{0:n0}", value);
    }
}
