// XML bodies of the VNP protocol. XMLHelper builds a request (root element, attributes, child nodes)
// and reads a reply (elements found by name, attributes, and objects filled from attributes of the same
// name as their fields). XMLHelperEx turns an object into an element and a hex oid string into bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using DataMan.Diagnostics;

namespace DataMan.Utility
{
    public class XMLHelper
    {
        private readonly XmlDocument _doc;
        private readonly XmlElement _node;
        private XmlElement _current;

        /// <summary>
        /// Starts a body whose root element is named root.
        /// </summary>
        public XMLHelper(string root)
        {
            _doc = new XmlDocument();
            _node = _current = _doc.CreateElement(root);
            _doc.AppendChild(_node);
        }

        /// <summary>
        /// Reads the XML that starts at data[offset] and ends at the first zero byte or the end of data.
        /// </summary>
        public XMLHelper(byte[] data, int offset) : this(data, offset, false) { }

        /// <param name="followedByData">the XML is zero-terminated and other data follows it</param>
        public XMLHelper(byte[] data, int offset, bool followedByData)
        {
            _doc = new XmlDocument();
            int end = offset;
            while (end < data.Length && data[end] != 0)
                end++;
            string text = Encoding.UTF8.GetString(data, offset, end - offset).Trim();
            if (text.Length > 0)
            {
                try
                {
                    _doc.LoadXml(text);
                }
                catch (XmlException e)
                {
                    NiwDebug.WriteLine(string.Format("[ERROR] XMLHelper : {0}", e.Message));
                }
            }
            _node = _current = _doc.DocumentElement;
        }

        private XMLHelper(XmlDocument doc, XmlElement node)
        {
            _doc = doc;
            _node = _current = node;
        }

        #region Build

        public void SetAttribute(string name, object value)
        {
            _current.SetAttribute(name, ToText(value));
        }

        public void BeginNode(string name)
        {
            XmlElement child = _doc.CreateElement(name);
            _current.AppendChild(child);
            _current = child;
        }

        /// <summary>
        /// Opens a child element holding the fields of obj as attributes.
        /// </summary>
        public void BeginNode(string name, object obj)
        {
            BeginNode(name);
            XMLHelperEx.WriteFields(this, obj);
        }

        /// <summary>
        /// Opens a child element holding text.
        /// </summary>
        public void BeginNode(string name, string text)
        {
            BeginNode(name);
            _current.InnerText = text;
        }

        public void EndNode()
        {
            if (_current != _node && _current.ParentNode is XmlElement)
                _current = (XmlElement)_current.ParentNode;
        }

        public byte[] XmlToArray()
        {
            return Encoding.UTF8.GetBytes(_doc.OuterXml);
        }

        public void PrintDocument()
        {
            NiwDebug.WriteLine(_doc.OuterXml);
        }

        internal static string ToText(object value)
        {
            if (value == null)
                return "";
            if (value is byte[])
                return ((byte[])value).ByteArrayToString();
            if (value is Enum)
                return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Read

        public XMLHelper GetRootXml()
        {
            return _doc.DocumentElement == null ? null : new XMLHelper(_doc, _doc.DocumentElement);
        }

        /// <summary>
        /// The name of this element.
        /// </summary>
        public string GetRootElementName()
        {
            return _node == null ? "" : _node.Name;
        }

        /// <summary>
        /// This element as text (for the log).
        /// </summary>
        public string XmlDoc
        {
            get { return _node == null ? "" : _node.OuterXml; }
        }

        /// <summary>
        /// The attribute of this element, or "" when it has none of that name.
        /// </summary>
        public string GetAttribute(string name)
        {
            return _node == null ? "" : _node.GetAttribute(name);
        }

        /// <summary>
        /// This element or the first element below it with that name, or null.
        /// </summary>
        public XMLHelper GetXmlByNames(string name)
        {
            return GetXmlsByNames(name).FirstOrDefault();
        }

        /// <summary>
        /// This element and the elements below it with that name, in document order.
        /// </summary>
        public List<XMLHelper> GetXmlsByNames(string name)
        {
            List<XMLHelper> list = new List<XMLHelper>();
            if (_node == null)
                return list;
            if (_node.Name == name)
                list.Add(this);
            foreach (XmlElement element in _node.GetElementsByTagName(name))
                list.Add(new XMLHelper(_doc, element));
            return list;
        }

        /// <summary>
        /// The child elements of this element (the objects of a list).
        /// </summary>
        public List<XMLHelper> GetAllXmls()
        {
            if (_node == null)
                return new List<XMLHelper>();
            return _node.ChildNodes.OfType<XmlElement>().Select(element => new XMLHelper(_doc, element)).ToList();
        }

        /// <summary>
        /// A new T whose public fields are set from the attributes of the same name.
        /// </summary>
        public T XmlToObj<T>() where T : new()
        {
            T obj = new T();
            if (_node == null)
                return obj;
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!_node.HasAttribute(field.Name))
                    continue;
                string text = _node.GetAttribute(field.Name);
                Type type = field.FieldType;
                if (type == typeof(byte[]))
                {
                    byte[] bytes = field.Name == "oid" ? XMLHelperEx.oidArray(text) : text.StringToByte();
                    byte[] target = (byte[])field.GetValue(obj);
                    if (target == null)
                        field.SetValue(obj, bytes);
                    else
                    {
                        Array.Clear(target, 0, target.Length);
                        Array.Copy(bytes, target, Math.Min(bytes.Length, target.Length));
                    }
                }
                else if (type == typeof(string))
                    field.SetValue(obj, text);
                else if (text.Length > 0 && type.IsEnum)
                    field.SetValue(obj, Enum.ToObject(type, long.Parse(text, CultureInfo.InvariantCulture)));
                else if (text.Length > 0 && (type == typeof(float) || type == typeof(double)))
                    field.SetValue(obj, Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture));
                else if (text.Length > 0 && type.IsPrimitive)
                    field.SetValue(obj, Convert.ChangeType(long.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture));
            }
            return obj;
        }

        #endregion
    }

    public static class XMLHelperEx
    {
        /// <summary>
        /// An element named root holding the public fields of obj as attributes.
        /// </summary>
        public static XMLHelper ObjToXml(object obj, string root)
        {
            XMLHelper xml = new XMLHelper(root);
            WriteFields(xml, obj);
            return xml;
        }

        public static void WriteFields(XMLHelper xml, object obj)
        {
            if (obj == null)
                return;
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(obj);
                if (field.Name == "oid" && value is byte[])
                    xml.SetAttribute(field.Name, BitConverter.ToString((byte[])value).Replace("-", ""));
                else if (value is byte[] || value is string || value is Enum || (value != null && value.GetType().IsPrimitive))
                    xml.SetAttribute(field.Name, value);
            }
        }

        /// <summary>
        /// The 16-byte oid written as hex digits (other characters are skipped).
        /// </summary>
        public static byte[] oidArray(string oid)
        {
            byte[] bytes = new byte[16];
            string hex = new string((oid ?? "").Where(Uri.IsHexDigit).ToArray());
            for (int i = 0; i + 1 < hex.Length && i / 2 < bytes.Length; i += 2)
                bytes[i / 2] = byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
            return bytes;
        }
    }
}
