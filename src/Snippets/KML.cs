using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Snippets
{
	public enum KMLReaderStatus
	{
		OK,
		EOF,
	}

	/// <summary>
	/// KML is UTF-8 text with one property per line: tabs, the name, then "=value", nothing (a
	/// property without value, also used for null), or "{" which opens a block of child properties
	/// closed by a line holding only "}" (written by writeSerializedProperty). Backslash, newline,
	/// carriage return and tab are escaped with a backslash in names and values; names also escape
	/// '=', '{' and '}'.
	/// </summary>
	public class KMLWriter
	{
		Stream stream;
		int tabLevel;

		public KMLWriter()
		{
		}

		public KMLWriter(Stream s)
		{
			stream = s;
		}

		/// <summary>
		/// Lines are written at the stream's current position, so a stream that already holds KML
		/// gets the new properties appended.
		/// </summary>
		public void setOutputStream(Stream s)
		{
			stream = s;
		}

		public Stream getStream()
		{
			return stream;
		}

		public void incTabLevel()
		{
			tabLevel++;
		}

		public void decTabLevel()
		{
			tabLevel--;
		}

		public void writeProperty(string name)
		{
			writeLine(escape(name, true));
		}

		/// <summary>
		/// A null value is written as a property without value and reads back as null.
		/// </summary>
		public void writeProperty(string name, string value)
		{
			if (value == null)
				writeProperty(name);
			else
				writeLine(escape(name, true) + "=" + escape(value, false));
		}

		public void writeProperty(string name, int value)
		{
			writeProperty(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public void writeProperty(string name, long value)
		{
			writeProperty(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public void writeProperty(string name, float value)
		{
			writeProperty(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public void writeProperty(string name, bool value)
		{
			writeProperty(name, value ? "true" : "false");
		}

		public void writeBinaryProperty(string name, byte[] data)
		{
			writeProperty(name, data == null ? null : Convert.ToBase64String(data));
		}

		public void writeBinaryProperty(string name, string text)
		{
			writeBinaryProperty(name, text == null ? null : Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Writes the public fields of obj, recursing into nested objects, arrays and lists
		/// (elements are named "item").
		/// </summary>
		public void writeSerializedProperty(string name, object obj)
		{
			if (obj == null)
			{
				writeProperty(name);
				return;
			}
			Type t = obj.GetType();
			if (KMLReader.isScalar(t))
			{
				writeProperty(name, obj is bool ? ((bool)obj ? "true" : "false") : Convert.ToString(obj, CultureInfo.InvariantCulture));
				return;
			}
			writeLine(escape(name, true) + "{");
			incTabLevel();
			if (obj is IList)
			{
				foreach (object o in (IList)obj)
					writeSerializedProperty("item", o);
			}
			else
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
					writeSerializedProperty(f.Name, f.GetValue(obj));
			}
			decTabLevel();
			writeLine("}");
		}

		void writeLine(string line)
		{
			byte[] b = Encoding.UTF8.GetBytes(new string('\t', tabLevel) + line + "\n");
			stream.Write(b, 0, b.Length);
		}

		static string escape(string s, bool isName)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '=':
					case '{':
					case '}':
						if (isName)
							sb.Append('\\');
						sb.Append(c);
						break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// readHeader reads the next property whole (a block with all its children), so whether the
	/// caller then reads, skips or ignores the value, the next readHeader finds the next property.
	/// </summary>
	public class KMLReader
	{
		string[] lines = new string[0];
		int pos;
		KMLTree current;

		public KMLReader()
		{
		}

		public KMLReader(Stream s)
		{
			setInputStream(s);
		}

		/// <summary>
		/// Reads the stream from its current position to the end.
		/// </summary>
		public void setInputStream(Stream s)
		{
			lines = new StreamReader(s, Encoding.UTF8).ReadToEnd().Split('\n');
			pos = 0;
			current = null;
		}

		/// <summary>
		/// size is the length of the value in characters (0 for a property without value or a block).
		/// </summary>
		public KMLReaderStatus readHeader(out string name, out int size)
		{
			current = readNode();
			if (current == null)
			{
				name = null;
				size = 0;
				return KMLReaderStatus.EOF;
			}
			name = current.name;
			size = current.value == null ? 0 : current.value.Length;
			return KMLReaderStatus.OK;
		}

		public void skip()
		{
		}

		public string readString()
		{
			return current.value;
		}

		public int readInteger()
		{
			return int.Parse(current.value, CultureInfo.InvariantCulture);
		}

		public bool readBool()
		{
			return bool.Parse(current.value);
		}

		/// <summary>
		/// Builds a new instance of type from the property just read by readHeader; fields missing in
		/// the data keep the constructor's values and unknown ones are ignored. Null when the data does
		/// not fit the type.
		/// </summary>
		public object readSerializedProperty(Type type)
		{
			try
			{
				return toObject(current, type);
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal static bool isScalar(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
		}

		static object toObject(KMLTree node, Type t)
		{
			if (node.value == null && node.children == null)
				return null;
			if (t == typeof(string))
				return node.value;
			if (t.IsEnum)
				return Enum.Parse(t, node.value);
			if (isScalar(t))
				return Convert.ChangeType(node.value, t, CultureInfo.InvariantCulture);
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, node.children.Count);
				for (int i = 0; i < a.Length; i++)
					a.SetValue(toObject(node.children[i], et), i);
				return a;
			}
			object o = Activator.CreateInstance(t, true);
			if (o is IList)
			{
				Type et = t.GetGenericArguments()[0];
				foreach (KMLTree c in node.children)
					((IList)o).Add(toObject(c, et));
				return o;
			}
			foreach (KMLTree c in node.children)
			{
				FieldInfo f = t.GetField(c.name, BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					f.SetValue(o, toObject(c, f.FieldType));
			}
			return o;
		}

		/// <summary>
		/// Next property, or null at the end of the data or at the "}" that closes the current block.
		/// </summary>
		internal KMLTree readNode()
		{
			while (pos < lines.Length)
			{
				string line = lines[pos++].TrimStart('\t').TrimEnd('\r');
				if (line.Length == 0)
					continue;
				if (line == "}")
					return null;

				KMLTree node = new KMLTree();
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < line.Length; i++)
				{
					char c = line[i];
					if (c == '\\' && i + 1 < line.Length)
					{
						sb.Append(unescape(line[++i]));
					}
					else if (c == '=')
					{
						node.value = unescape(line.Substring(i + 1));
						break;
					}
					else if (c == '{')
					{
						node.children = new List<KMLTree>();
						KMLTree child;
						while ((child = readNode()) != null)
							node.children.Add(child);
						break;
					}
					else
						sb.Append(c);
				}
				node.name = sb.ToString();
				return node;
			}
			return null;
		}

		static char unescape(char c)
		{
			return c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
		}

		static string unescape(string s)
		{
			if (s.IndexOf('\\') < 0)
				return s;
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
					sb.Append(unescape(s[++i]));
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// A property tree: a KML message (the root's children are its properties) or a JSON document
	/// (an object's children are its members, an array's children are its elements named "").
	/// A leaf has a value (null for a property without value or a JSON null); a block has children.
	/// </summary>
	public class KMLTree
	{
		public string name;
		public string value;
		public List<KMLTree> children;

		public static KMLTree createKMLTree(byte[] data)
		{
			if (data == null)
				return null;
			KMLReader reader = new KMLReader(new MemoryStream(data));
			KMLTree root = new KMLTree();
			root.name = "";
			root.children = new List<KMLTree>();
			KMLTree node;
			while ((node = reader.readNode()) != null)
				root.children.Add(node);
			return root;
		}

		public static KMLTree createFromJSON(Stream stream)
		{
			using (JsonDocument doc = JsonDocument.Parse(stream))
				return fromJSON("", doc.RootElement);
		}

		static KMLTree fromJSON(string name, JsonElement e)
		{
			KMLTree node = new KMLTree();
			node.name = name;
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					node.children = new List<KMLTree>();
					foreach (JsonProperty p in e.EnumerateObject())
						node.children.Add(fromJSON(p.Name, p.Value));
					break;
				case JsonValueKind.Array:
					node.children = new List<KMLTree>();
					foreach (JsonElement i in e.EnumerateArray())
						node.children.Add(fromJSON("", i));
					break;
				case JsonValueKind.String:
					node.value = e.GetString();
					break;
				case JsonValueKind.Number:
					node.value = e.GetRawText();
					break;
				case JsonValueKind.True:
					node.value = "true";
					break;
				case JsonValueKind.False:
					node.value = "false";
					break;
			}
			return node;
		}

		public KMLTree getChild(string name)
		{
			if (children == null)
				return null;
			foreach (KMLTree c in children)
			{
				if (c.name == name)
					return c;
			}
			return null;
		}

		public string getString(string key, string def = null)
		{
			KMLTree c = getChild(key);
			if (c == null || c.value == null)
				return def;
			return c.value;
		}

		public int getInt(string key, int def)
		{
			int r;
			if (int.TryParse(getString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out r))
				return r;
			return def;
		}

		public float getFloat(string key, float def)
		{
			float r;
			if (float.TryParse(getString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out r))
				return r;
			return def;
		}

		public bool getBool(string key, bool def)
		{
			bool r;
			if (bool.TryParse(getString(key), out r))
				return r;
			return def;
		}

		/// <summary>
		/// Null when the key is missing or its value is not base64.
		/// </summary>
		public byte[] getBytes(string key)
		{
			string s = getString(key);
			if (s == null)
				return null;
			try
			{
				return Convert.FromBase64String(s);
			}
			catch (FormatException)
			{
				return null;
			}
		}
	}
}
