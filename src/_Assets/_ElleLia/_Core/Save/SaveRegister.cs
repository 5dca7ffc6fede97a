/*
 * Stores values in numbered slots as JsonElement, serializing on SetValue and deserializing to the
 * caller's type on GetValue. Values has a public setter, so a whole register round-trips through
 * System.Text.Json as part of a save file.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace ElleLia.Core.Save.Logic
{
    public interface ISaveRegisterController
    {
        void SetValue<T>(int p_index, T p_value, bool p_silent = false);
    }

    public interface ILoadRegisterController
    {
        T GetValue<T>(int p_index, bool p_silent = false);
    }

    public class SaveRegister : ISaveRegisterController, ILoadRegisterController
    {
        public Dictionary<int, JsonElement> Values { get; set; } = new Dictionary<int, JsonElement>();

        public void SetValue<T>(int p_index, T p_value, bool p_silent = false)
        {
            // Overwriting an existing index logs an error unless p_silent is set; the new value
            // replaces the old one either way.
            if (!p_silent && Values.ContainsKey(p_index))
            {
                Debug.LogError($"Value {p_index} overwritten");
            }
            Values[p_index] = JsonSerializer.SerializeToElement(p_value);
        }

        public T GetValue<T>(int p_index, bool p_silent = false)
        {
            if (Values.TryGetValue(p_index, out var value))
            {
                // The value is deserialized to the caller's T, which need not be the saved type;
                // for example, a saved int 5 read as float gives 5.
                return value.Deserialize<T>();
            }
            if (!p_silent)
            {
                Debug.LogError($"No value {p_index}");
            }
            // A missing index returns default(T), such as 0 for int or null for reference types,
            // and logs an error unless p_silent is set.
            return default;
        }
    }
}
