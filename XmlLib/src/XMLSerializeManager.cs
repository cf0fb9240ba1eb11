using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace XmlLib
{
    /// <summary>
    /// Turns the xsd message classes into the XML text that travels in MediaServerConfig.m_strXmlData
    /// and back.
    /// </summary>
    public static class XMLSerializeManager
    {
        /// <summary>
        /// Serializes with the object's own run-time type.
        /// </summary>
        public static string SerializeString(object obj)
        {
            return Serialize(new XmlSerializer(obj.GetType()), obj);
        }

        public static string SerializeString<T>(T obj)
        {
            return Serialize(new XmlSerializer(typeof(T)), obj);
        }

        /// <summary>
        /// The XML of SerializeString as UTF-8 bytes (the form a native buffer of the device side takes).
        /// </summary>
        public static byte[] SerializeObject(object obj)
        {
            return Encoding.UTF8.GetBytes(SerializeString(obj));
        }

        /// <summary>
        /// Text that is null or not XML of a T gives default(T) (null for the message classes);
        /// the callers test the result for null.
        /// </summary>
        public static T DeserializeObject<T>(string xml)
        {
            if (xml == null)
            {
                return default(T);
            }

            try
            {
                using (StringReader reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }

        private static string Serialize(XmlSerializer serializer, object obj)
        {
            // Plain elements: no xsi/xsd namespace declarations on the root.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    serializer.Serialize(writer, obj, ns);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
