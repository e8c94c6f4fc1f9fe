using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// Loads the data files of src/Resources into the objects the serialized fields expect, the way Unity
    /// would deserialize an asset: public fields and [SerializeField] private fields, by name.
    /// </summary>
    public static class Data
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string Read(string file)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file));
        }

        /// <summary>A ScriptableObject of type T filled from the file; OnEnable runs again once it is filled.</summary>
        public static T Load<T>(string file) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            Populate(asset, file);
            typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(asset, null);
            return asset;
        }

        /// <summary>Fills an existing object (a component's fields, say) from the file.</summary>
        public static void Populate(object target, string file)
        {
            JsonConvert.PopulateObject(Read(file), target, settings);
        }

        /// <summary>The fields Unity serializes, and no properties.</summary>
        class SerializedFields : DefaultContractResolver
        {
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var list = new System.Collections.Generic.List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        {
                            JsonProperty p = CreateProperty(f, memberSerialization);
                            p.Readable = p.Writable = true;
                            list.Add(p);
                        }
                    }
                }
                return list;
            }
        }
    }
}
