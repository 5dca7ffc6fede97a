/*
 * Looks up one string by table and key, building a new LocalizedString for each call.
 */
using UnityEngine.Localization;

namespace ElleLia
{
    public static class LocalizationManager
    {
        public static string GetLocalizedText(string p_table, string p_key) => new LocalizedString(p_table, p_key).GetLocalizedString();
    }
}
