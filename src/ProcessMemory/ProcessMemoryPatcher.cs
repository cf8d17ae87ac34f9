namespace ProcessMemory
{
    /// <summary>
    /// ChartReport reads some caption texts through ReadResourceString(id) from a string table that
    /// is not in the repository. Nothing stands in for that table: every text read here is blank.
    /// </summary>
    internal static class ProcessMemoryPatcher
    {
        internal static string ReadResourceString(int id)
        {
            return string.Empty;
        }
    }
}
