// Stand-in for the DaltavikGames SDK's Json.JsonHelper (over Newtonsoft.Json, keeping Unity's [SerializeField] fields), own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DaltavikGames.Unity.Json
{
    public static class JsonHelper
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T getObjectFromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string getJSONFromObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        // Public fields and [SerializeField] non-public fields as Unity stores them, plus public
        // read/write properties (the game keeps its save data behind such properties).
        class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = base.GetSerializableMembers(objectType)
                    .Where(m => !(m is PropertyInfo p) || (p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
                    .ToList();
                for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    members.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.IsDefined(typeof(SerializeField), true) && !f.IsDefined(typeof(NonSerializedAttribute), false)));
                }
                return members;
            }

            // A class without a parameterless constructor is built with its widest constructor
            // (arguments matched to the stored members by name), whatever its other overloads.
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
                {
                    var constructor = objectType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
                    if (constructor != null)
                    {
                        contract.OverrideCreator = args => constructor.Invoke(args);
                        contract.CreatorParameters.Clear();
                        foreach (var parameter in CreateConstructorParameters(constructor, contract.Properties))
                        {
                            contract.CreatorParameters.Add(parameter);
                        }
                    }
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo field && !field.IsPublic)
                {
                    property.Readable = true;
                    property.Writable = true;
                }
                return property;
            }
        }
    }
}
