/*
 * Base class for objects that save themselves to XML and load back from it, with helpers that read
 * and write typed values as element text or attributes on nodes made by a shared XmlDocument.
 * GetXML makes an "XML" element and passes it to the subclass's SaveXML, and LoadXML is the
 * matching abstract reader. Strings are written inside square brackets and stripped on read,
 * booleans as "0"/"1", and decimals and dates in fixed formats that do not depend on culture. The
 * XML property must be set before any helper that creates elements, attributes or text.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using System.Xml;

namespace TelveRio.Core
{
	[DefaultProperty("Name")]
	public abstract class FH
	{
		protected string m_Name = string.Empty;
		/// <summary>
		/// Each instance gets a fresh Guid; the setter lets loading code put back a stored
		/// identity.
		/// </summary>
		protected Guid m_ID = Guid.NewGuid();
		
		public FH()
		{
		}
				
		[Category("Common"), Description("Name of field or description")]
		public virtual string Name
		{
			get	{ return m_Name; }
			set	{ m_Name = value; }
		}
		
		/// <summary>
		/// Browsable(false) hides ID from property grids, while Name appears under "Common".
		/// </summary>
		[Browsable(false)]
		public Guid ID {
			get { return m_ID; }
			set { m_ID = value; }
		}
		
		public virtual XmlNode GetXML()
		{
			// The returned element belongs to XML but is not appended to it; the caller decides
			// where it goes.
			XmlNode n = CreateNode("XML");
			SaveXML(n);
			return n;
		}


		XmlNode m_CurrentNode;
		protected XmlNode CurrentNode
		{
			get
			{
				return m_CurrentNode;
			}
			set
			{
				m_CurrentNode = value;
			}
		}
		protected internal XmlDocument m_XML;
		
		[Browsable(false)]
		public virtual XmlDocument XML {
			get
			{
				return m_XML;
			}
			set
			{
				m_XML = value;
			}
		}
		public XmlNode CreateNode(string name)
		{
			return CreateNode(name, null);
		}
		
		public XmlNode CreateNode(string name, object value)
		{
			// Throws NullReferenceException if XML has not been assigned.
			XmlElement result = XML.CreateElement(name);
			SetNodeValue(result, value);
			return result;
		}

		public XmlNode CreateNodeCrypted(string name, string value)
		{
			XmlElement result = XML.CreateElement(name);
			// The Crypt is built from a fixed version string, while GetNodeValueCrypted builds its
			// Crypt from the flow's version.
			Crypt crypt = new Crypt("4.3.8");
			SetNodeValue(result, crypt.Encrypt(value, true));
			return result;
		}
		
		protected int GetNodeAttributeEnum(XmlNode node, string name, Type type, int defaultvalue)
		{
			// Reads through the bracket-stripping reader, so "[Red]" and "Red" give the same name.
			// Only a missing or empty attribute returns the default, because Enum.Parse throws
			// ArgumentException on text it does not recognise.
			string val = GetNodeAttributeString(node, name, "");
			if((val!= null)&&(val.Length>0)){
				object obj = Enum.Parse(type,val,true);
				if (obj==null)
					return defaultvalue;
				// The unboxing cast requires the enum's underlying type to be int.
				return (int)obj;
			}				
			return defaultvalue;
		}
		protected string GetNodeAttribute(XmlNode node, string name)
		{
			return GetNodeAttribute(node, name, null);
		}
		
		protected string GetNodeAttribute(XmlNode node, string name, string defaultvalue)
		{
			if(node==null) return defaultvalue;
			string result = defaultvalue;
			// Names match without regard to case and the first match wins, so "Name" finds an
			// attribute written as "name".
			foreach(XmlAttribute attr in node.Attributes)
			{
				if (attr.Name.ToLower() == name.ToLower())
				{
					result = attr.Value;
					break;
				}
			}
			return result;
		}

		protected void SetNodeAttributeString(XmlNode node, string name, string value)
		{
			// Wrapping keeps an empty string apart from a missing attribute: "" is stored as "[]"
			// and read back as "", while a missing attribute yields the default.
			if (value!=null) value = "["+value+"]";
			SetNodeAttribute(node, name, value);
		}
		protected string GetNodeAttributeString(XmlNode node, string name, string defaultvalue)
		{
			string val = GetNodeAttribute(node, name, defaultvalue);
			
			// check & clean [] - it's most presave way for strings
			if (val!=null && val.Length>=2 && val[0]=='[' && val[val.Length-1]==']') 
				val = val.Substring(1,val.Length-2);
			
			return val;
		}
		
		protected void SetNodeAttribute(XmlNode node, string name, object value)
		{
			if (node!=null)
			{
				XmlAttribute attr = null;
				foreach(XmlAttribute a in node.Attributes)
				{
					if (a.Name.ToLower() == name.ToLower())
					{
						attr = a;
						break;
					}
				}
				// Any existing attribute, matched without regard to case, is removed first, so a
				// null value just deletes it.
				if(attr!=null)
					node.Attributes.Remove(attr);
				
				if (value!=null)
				{
					string strval=string.Empty;
					if (value.GetType()!=typeof(bool))
						strval = value.ToString();
					else
						strval = (((bool)value)==false ? "0" : "1");
					
					// A reused attribute keeps the casing of its old name and is appended again,
					// so it moves to the end of the attribute list.
					if (attr==null) attr = XML.CreateAttribute(name);
					attr.Value = strval;
					node.Attributes.Append(attr);
				}					
			}
		}
				
		protected bool GetNodeAttributeBoolean(XmlNode node, string name)
		{
			return GetNodeAttributeBoolean(node, name, false);
		}
		
		protected bool GetNodeAttributeBoolean(XmlNode node, string name, bool defaultvalue)
		{
			bool result = defaultvalue;
			string value = GetNodeAttribute(node, name);
			if (value!=null)
			{
				// Only the exact text "1" is true; "true", "yes" or "0" all give false, and the
				// default applies only when the attribute is absent.
				int val = (value=="1"?1:0);
				result = (val==1);
				return (val==1);
			}
			return result;
		}
		
		protected int GetNodeAttributeInteger(XmlNode node, string name)
		{
			return GetNodeAttributeInteger(node, name, 0);
		}
		protected int GetNodeAttributeInteger(XmlNode node, string name, int defaultvalue)
		{
			string value = GetNodeAttribute(node, name);
			if (value!=null)
			{
				int i;
				// TryParse uses the current culture; text that does not parse, such as "12a",
				// gives the default.
				if (!Int32.TryParse(value, out i))
					i = defaultvalue;
				return i;
			}
			return defaultvalue;
		}
		
		protected string GetNodeValue(XmlNode node)
		{
			return GetNodeValue(node, null);
		}
		
		protected string GetNodeValue(XmlNode node, string defaultvalue)
		{
			if(node!=null)
			{
				string result = defaultvalue;
				for(int i=0; i<node.ChildNodes.Count; i++)
				{
					// The exact type check matches only XmlText children, so CDATA sections and
					// whitespace nodes are skipped and the first plain text child wins.
					if(node.ChildNodes[i].GetType()==typeof(XmlText))
					{
						result = node.ChildNodes[i].Value;
						break;
					}
				}
				return result;
			}
			return defaultvalue;
		}

		protected string GetNodeValueCrypted(XmlNode node, Flow flow, string defaultvalue=null)
		{
			string value = GetNodeValue(node, defaultvalue);
			// flow must be non-null, since its Version selects the Crypt.
			Crypt crypt = new Crypt(flow.Version);
			return crypt.Decrypt(value, true);
		}

		protected string GetNodeValueString(XmlNode node)
		{
			return GetNodeValueString(node, null);
		}
		
		protected int GetNodeValueEnum(XmlNode node, Type type, int defaultvalue)
		{
			string val = GetNodeValueString(node);
			if((val!= null)&&(val.Length>0)){
				object obj = Enum.Parse(type,val,true);
				if (obj==null)
					return defaultvalue;
				return (int)obj;
			}
			return defaultvalue;
		}
				
		protected string GetNodeValueString(XmlNode node, string defaultvalue)
		{
			string val = GetNodeValue(node, defaultvalue);
			
			// check & clean [] - it's most presave way for strings
			if (val!=null && val.Length>=2 && val[0]=='[' && val[val.Length-1]==']') 
				val = val.Substring(1,val.Length-2);
			
			return val;
		}
		
		protected bool GetNodeValueBoolean(XmlNode node) {
			return GetNodeValueBoolean(node, false);
		}
		protected bool GetNodeValueBoolean(XmlNode node, bool defaultvalue)
		{
			bool result = defaultvalue;
			string value = GetNodeValue(node);
			if (value!=null)
			{
				int val = (value=="1"?1:0);
				result = (val==1);
				return (val==1);
			}
			return result;
		}
		
		protected int GetNodeValueInteger(XmlNode node) {
			return GetNodeValueInteger(node, 0);
		}
		
		protected int GetNodeValueInteger(XmlNode node, int defaultvalue)
		{
			string value = GetNodeValue(node);
			if (value==null) return defaultvalue;
			int i;
			if (!Int32.TryParse(value, out i))
				i = defaultvalue;
			return i;
		}
		
		protected double GetNodeValueDouble(XmlNode node)
		{
			return GetNodeValueDouble(node, 0);
		}
		protected double GetNodeValueDouble(XmlNode node, double defaultvalue)
		{
			// The value goes through decimal, so a default outside decimal's range makes
			// Convert.ToDecimal throw OverflowException.
			return Convert.ToDouble(GetNodeValueDecimal(node, Convert.ToDecimal(defaultvalue)));
		}
		
		protected decimal GetNodeValueDecimal(XmlNode node)
		{
			return GetNodeValueDecimal(node, Decimal.Zero);
		}
		protected decimal GetNodeValueDecimal(XmlNode node, decimal defaultvalue)
		{
			// A new NumberFormatInfo has culture-independent defaults ("." for decimals, "," for
			// groups), and NumberStyles.Any also accepts group separators, so "1,234.5" parses as
			// 1234.5 on any machine.
			System.Globalization.NumberFormatInfo nfi = new  System.Globalization.NumberFormatInfo();
			nfi.CurrencyDecimalSeparator = ".";
			decimal result;
			
			string value = GetNodeValue(node);
			if (value==null) return defaultvalue;
			if (!decimal.TryParse(value, System.Globalization.NumberStyles.Any, nfi, out result))
				result = defaultvalue;
			return result;
		}
		
		protected DateTime GetNodeValueDateTime(XmlNode node)
		{
			// A missing value gives the current time, not a fixed sentinel.
			return GetNodeValueDateTime(node, DateTime.Now);
		}
		protected DateTime GetNodeValueDateTime(XmlNode node, DateTime defaultvalue)
		{
			// These patterns match what SetNodeValue writes: day.month.year then 24-hour time.
			System.Globalization.DateTimeFormatInfo dti = new  System.Globalization.DateTimeFormatInfo();
			dti.DateSeparator = ".";
			dti.TimeSeparator = ":";
			dti.LongDatePattern="dd.MM.yyyy";
			dti.ShortDatePattern="dd.MM.yyyy";
			dti.LongTimePattern="HH:mm:ss";
			dti.ShortTimePattern="HH:mm:ss";
			
			string value = GetNodeValue(node);
			if (value==null) return defaultvalue;
			try {
				DateTime result = DateTime.Parse(value, dti);
				return result;
			} catch (Exception ex) {
				// A parse failure is logged through FHTrace and turned into the default instead of
				// being thrown.
				FHTrace.Write(ex);
				return defaultvalue;
			}
		}
		
		protected void SetNodeValue(XmlNode node, object value)
		{
			if (node!=null)
			{
				XmlText text = null;
				for(int i=0; i<node.ChildNodes.Count; i++)
				{
					if(node.ChildNodes[i].GetType()==typeof(XmlText))
					{
						text = (XmlText)node.ChildNodes[i];
						break;
					}
				}
				
				// A null value removes the existing text child and adds nothing, leaving the
				// element empty.
				if(text!=null && value==null) node.RemoveChild(text);
				
				if (value!=null)
				{
					string val=string.Empty;
					if (value.GetType()!=typeof(bool))
					{
						if (value.GetType()==typeof(decimal)||value.GetType()==typeof(float)||value.GetType()==typeof(double))
						{
							System.Globalization.NumberFormatInfo nfi = new  System.Globalization.NumberFormatInfo();
							nfi.CurrencyDecimalSeparator = ".";
							// Float and double go through Convert.ToDecimal, so NaN, infinities or
							// values beyond decimal's range throw OverflowException.
							val = Convert.ToDecimal(value).ToString(nfi);
							
						} else if (value.GetType()==typeof(DateTime))
						{
							DateTime dt = (DateTime)value;
							System.Globalization.DateTimeFormatInfo dti = new  System.Globalization.DateTimeFormatInfo();
							dti.DateSeparator = ".";
							dti.TimeSeparator = ":";
							dti.LongDatePattern="dd.MM.yyyy";
							dti.ShortDatePattern="dd.MM.yyyy";
							dti.LongTimePattern="HH:mm:ss";
							dti.ShortTimePattern="HH:mm:ss";
							
							// The format "dd.MM.yyyy HH:mm:ss" with this format info is the same
							// layout GetNodeValueDateTime parses.
							val = dt.ToString("dd.MM.yyyy HH:mm:ss", dti);
							
						} else {
							val = value.ToString();
						}
						
					} else {
						val = (((bool)value)==false ? "0" : "1");
					}
					if (text!=null) 
					{
						text.Value = val;
					} else {
						text = XML.CreateTextNode(val);
					}
					// Appending an existing text child first detaches it, so the text ends up as
					// the last child either way.
					node.AppendChild(text);
				}
			}
		}
		
		protected void SetNodeValueString(XmlNode node, string value)
		{
			// Same bracket wrapping as SetNodeAttributeString, undone by GetNodeValueString.
			if (value!=null) value = "["+value+"]";
			SetNodeValue(node, value);
		}
		
		protected static Bitmap LoadBitmapResource(string name)
		{
			return Config.LoadBitmapResource(name);
		}
		/// <summary>
		/// Subclasses read their state from a node written by SaveXML, using the Get helpers above
		/// to undo each Set helper's encoding.
		/// </summary>
		public abstract void LoadXML(XmlNode node);
		public abstract void SaveXML(XmlNode node);
	}

	public class MultiFieldNamesException : Exception
	{
		public MultiFieldNamesException(string message) :
			base(message)
		{
		}
	}
}
