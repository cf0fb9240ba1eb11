using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CommonLib.Json
{
    /// <summary>
    /// Writes only the members meant for a message of the given type: those marked with a
    /// MessageDistributor of that type or of Command, and the TypeName that names the class.
    /// </summary>
    public class JsonContractResolver : DefaultContractResolver
    {
        private MessageType m_nType;

        public JsonContractResolver(MessageType nType)
        {
            m_nType = nType;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> lstProperty = base.CreateProperties(type, memberSerialization);
            return lstProperty.Where(p => p.PropertyName == "TypeName" || IsDistributed(type, p.UnderlyingName)).ToList();
        }

        private bool IsDistributed(Type type, string strMember)
        {
            foreach (MemberInfo member in type.GetMember(strMember, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                foreach (MessageDistributorAttribute attr in member.GetCustomAttributes(typeof(MessageDistributorAttribute), true))
                {
                    if (attr.m_nType == m_nType || attr.m_nType == MessageType.Command)
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reads a list of BaseObj: each object is made as the class its TypeName names.
    /// </summary>
    public class JsonObjectConverter : JsonConverter
    {
        private static Dictionary<string, Type> m_lstType = typeof(BaseObj).Assembly.GetTypes()
            .Where(t => typeof(BaseObj).IsAssignableFrom(t) && !t.IsAbstract && !t.IsNested)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        private static Dictionary<string, Type> m_lstFound = new Dictionary<string, Type>();

        /// <summary>
        /// The class a TypeName names: CommonLib's, else one of the assemblies loaded beside it;
        /// a loaded class that goes under its base's name (DataCenterLib's CameraEx as "Camera")
        /// is made in the base's place. Null when none.
        /// </summary>
        private static Type FindType(string strTypeName)
        {
            Type type;
            lock (m_lstFound)
                if (m_lstFound.TryGetValue(strTypeName, out type))
                    return type;
            m_lstType.TryGetValue(strTypeName, out type);
            foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a != typeof(BaseObj).Assembly).SelectMany(ExportedTypes))
            {
                if (!typeof(BaseObj).IsAssignableFrom(t) || t.IsAbstract || t.IsNested)
                    continue;
                if ((t.BaseType == type && t.GetProperty("TypeName").DeclaringType == t) || (type == null && t.Name == strTypeName))
                {
                    type = t;
                    break;
                }
            }
            if (type != null)
                lock (m_lstFound)
                    m_lstFound[strTypeName] = type;
            return type;
        }

        private static Type[] ExportedTypes(Assembly assembly)
        {
            try { return assembly.GetExportedTypes(); }
            catch (Exception) { return new Type[0]; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BaseObj);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jo = JObject.Load(reader);
            Type type;
            string strTypeName = (string)jo["TypeName"];
            if (strTypeName == null || (type = FindType(strTypeName)) == null)
                throw new JsonSerializationException("Unknown TypeName: " + strTypeName);

            // Made through its shortest constructor of plain values, given empty ones, so its fields start as
            // the class sets them; the JSON then fills them in.
            ConstructorInfo ctor = type.GetConstructors().Where(c => c.GetParameters().All(p => p.ParameterType.IsValueType))
                                       .OrderBy(c => c.GetParameters().Length).First();
            object obj = ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            serializer.Populate(jo.CreateReader(), obj);
            return obj;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
