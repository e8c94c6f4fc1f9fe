using System.Collections.Generic;
using System.IO;
using Lanretor.PlayFab;
using Lanretor.Util;
using Newtonsoft.Json;
using UnityEngine;

namespace Lanretor.Data
{
    /// <summary>
    /// Keeps one save per slot as a JSON file in persistentDataPath. A slot is read from its file on
    /// first access; a slot without a file starts as a new player.
    /// </summary>
    public class DataManager : SingletonBehaviour<DataManager>
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        readonly Dictionary<int, PlayFabData> _slots = new Dictionary<int, PlayFabData>();

        public PlayFabData GetSaveData(int slot)
        {
            PlayFabData data;
            if (!_slots.TryGetValue(slot, out data))
            {
                string path = PathForSlot(slot);
                data = File.Exists(path) ? FromJson(File.ReadAllText(path)) : new PlayerData();
                _slots[slot] = data;
            }
            return data;
        }

        /// <summary>
        /// Replaces the slot's data (a cloud copy that won) and writes it.
        /// </summary>
        public void SetSaveData(int slot, PlayFabData data)
        {
            _slots[slot] = data;
            Save(slot);
        }

        /// <summary>
        /// Writes the slot as it is; DataTimestamp is left to the caller.
        /// </summary>
        public void Save(int slot)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathForSlot(slot), ToJson(GetSaveData(slot)));
        }

        public string ToJson(PlayFabData data)
        {
            return JsonConvert.SerializeObject(data, Settings);
        }

        public PlayFabData FromJson(string json)
        {
            return JsonConvert.DeserializeObject<PlayerData>(json, Settings);
        }

        static string PathForSlot(int slot)
        {
            return Path.Combine(Application.persistentDataPath, "save" + slot + ".json");
        }
    }
}
