// Stand-in for Unity Localization (UnityEngine.Localization): strings from the game's StringTables.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Localization;

[Serializable]
public class LocalizedString
{
    private static Dictionary<string, Dictionary<string, string>> _tables;

    public string TableReference;
    public string TableEntryReference;

    public LocalizedString(string p_table, string p_entry)
    {
        TableReference = p_table;
        TableEntryReference = p_entry;
    }

    /// <summary>
    /// Ignores the selected locale and reads one fixed file, unlike Unity Localization, which
    /// resolves the entry for the selected locale.
    /// </summary>
    public string GetLocalizedString()
    {
        _tables ??= JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StringTables.json")));
        return _tables.TryGetValue(TableReference, out var table) && table.TryGetValue(TableEntryReference, out var text)
            ? text
            : TableEntryReference;
    }
}
