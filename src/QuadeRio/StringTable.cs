namespace QuadeRio
{
    /// <summary>
    /// Stand-in for the obfuscator's string table, whose data is not in the sources: it returns a
    /// marker made from the number ("[n]"), never the text.
    /// </summary>
    public static class StringTable
    {
        public static string Get(int n)
        {
            return "[" + n + "]";
        }
    }
}
