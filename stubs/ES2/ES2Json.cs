// Stand-in support for ES2: the Newtonsoft.Json settings the ES2 stand-in saves with — public and [SerializeField] fields (like Unity's serializer), no properties, no type names; engine object references (assets, components) are not saved and load as null.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public static class ES2Json
{
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        ContractResolver = new ES2ContractResolver(),
        TypeNameHandling = TypeNameHandling.None,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
    };

    class ES2ContractResolver : DefaultContractResolver
    {
        static bool IsEngineObject(Type t) { return typeof(UnityEngine.Object).IsAssignableFrom(t); }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            if (IsEngineObject(objectType))
                contract.Converter = NullConverter.Instance;
            return contract;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract && contract.DefaultCreator == null
                && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var list = new List<JsonProperty>();
            var names = new HashSet<string>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Add(t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.Name.IndexOf('<') >= 0) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<UnityEngine.SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || IsEngineObject(f.FieldType)) continue;
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    p.Readable = true;
                    p.Writable = true;
                    p.Ignored = false;
                    // A field whose name a class nearer the saved type already used is stored as
                    // "Type.field" (for example "Base.hp"), whereas Unity's own serializer reports
                    // the same serialized name twice as an error.
                    if (!names.Add(p.PropertyName))
                    {
                        p.PropertyName = t.Name + "." + f.Name;
                        names.Add(p.PropertyName);
                    }
                    list.Add(p);
                }
            }
            return list;
        }
    }

    // Engine objects inside collections are written as null and read back as null.
    class NullConverter : JsonConverter
    {
        public static readonly NullConverter Instance = new NullConverter();
        public override bool CanConvert(Type objectType) { return true; }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteNull(); }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            reader.Skip();
            return null;
        }
    }
}
