/*
 * Keeps a flow's named parameters as a list sorted by name, where lookups ignore case, and loads
 * and saves them in several forms. Through the string indexer, a lookup of an unknown name creates
 * and adds that parameter, so most reads and writes succeed for any name. Add hands each parameter
 * the owning Flow and the shared XmlDocument, so Flow and XML should be set before parameters are
 * added. LoadXML and SaveXML handle the definition's "Parameters" section, plain or as one
 * encrypted block. StoreValues and RestoreValues keep marked values in a ".fhpara" file beside the
 * flow file, and ReadParameterFile applies name=value lines from a text file; Replace expands
 * $name$ and %ENV% tokens.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;

namespace TelveRio.Core
{
    public class Parameters : List<Parameter>
    {


        #region private
        /// <summary>
        /// Owning flow; StoreValues and RestoreValues take its FileName and its Parameters list
        /// from here, and Add hands it to each new parameter.
        /// </summary>
        private Flow flow;
        private XmlDocument xml;
        /// <summary>
        /// Never null: the ParameterFile setter turns null into an empty string and trims anything
        /// else.
        /// </summary>
        private string parameterfile = string.Empty;
        #endregion
        #region constructor
        public Parameters()
        {

        }
        /// <summary>
        /// The finalizer only empties the list, as Dispose does; it releases no other resources.
        /// </summary>
        ~Parameters()
        {
            this.Dispose();
        }
        public void Dispose()
        {

            this.Clear();
        }
		#endregion

		#region public
		/// <summary>
		/// Linear scan that compares lower-cased names, so "Path" and "PATH" count as the same
		/// parameter.
		/// </summary>
		public bool Contains(string parametername)
		{
			foreach (Parameter p in this)
			{
				if ((p.Name.ToLower()) == (parametername.ToLower()))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Hides List.Add, so it only runs when called through a Parameters reference. A name that
		/// is already present (ignoring case) is dropped silently. Otherwise the parameter gets the
		/// shared Flow and XML and the whole list is re-sorted by name.
		/// </summary>
		public void Add(Parameter parameter)
		{
			if (!this.Contains(parameter.Name))
			{

				parameter.Flow = this.Flow;
				parameter.XML = this.XML;
				base.Add(parameter);
				this.Sort(new Comparison1());
			}
		}
		public Flow Flow
		{
			get
			{
				return flow;
			}
			set
			{
				flow = value;
			}
		}
		public string ParameterFile
		{
			get { return parameterfile; }
			set
			{
				if (value != null) { parameterfile = value.Trim(); }
				else
					parameterfile = string.Empty;
			}
		}
		public XmlDocument XML
		{
			get
			{
				return xml;
			}
			set
			{
				xml = value;
			}
		}
		/// <summary>
		/// Runs only if at least one parameter in the owning flow is marked Store. For a flow file
		/// "job.fhrt" it writes "job.fhpara" in the same folder. That file holds every Store
		/// parameter of this list, serialised under a lowercase "parameters" root so RestoreValues
		/// can read it back. The file is overwritten each time.
		/// </summary>
		public void StoreValues()
		{
			bool isEmpty = false;
			foreach (Parameter p in this.Flow.Parameters)
				if (p.Store)
				{ isEmpty = true; break; }
			if (!isEmpty)
				return;

			string filename = System.IO.Path.GetFullPath(this.Flow.FileName);
			filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename), System.IO.Path.GetFileNameWithoutExtension(filename) + ".fhpara");
			// Elements are created on the shared XML document, so XML must be set first. The
			// element is never attached to the document; only its inner XML is written out.
			XmlNode root = this.XML.CreateElement("Parameters");
			foreach (Parameter p in this)
			{
				if (p.Store)
				{

					p.SaveXML(root, p.Store);
				}
			}

			string txt = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><parameters>";
			txt = txt + root.InnerXml;
			txt = txt + "</parameters>";
			System.IO.File.WriteAllText(filename, txt);

		}
		/// <summary>
		/// Reverses StoreValues, and does nothing if no flow parameter is marked Store or the
		/// ".fhpara" file is missing. A "parameter" element needs both a name attribute and a Value
		/// child to be applied. An Encoded child whose text is "1" sends the value through
		/// Config.ParameterDeCrypt. Names go through the indexer, so unknown names become new
		/// parameters.
		/// </summary>
		public void RestoreValues()
		{
			bool isEmpty = false;
			foreach (Parameter p in this.Flow.Parameters)
				if (p.Store)
				{ isEmpty = true; break; }
			if (!isEmpty)
				return;

			string filename = System.IO.Path.GetFullPath(this.Flow.FileName);
			filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename), System.IO.Path.GetFileNameWithoutExtension(filename) + ".fhpara");
			if (System.IO.File.Exists(filename))
			{
				string name;
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(filename);
				XmlAttribute att;
				XmlNode valuenode;
				XmlNode encodednode;
				bool encoded;
				foreach (XmlElement item in xmldoc.SelectSingleNode("parameters").SelectNodes("parameter"))
				{
					att = item.Attributes["name"];
					valuenode = item.SelectSingleNode("Value");
					encodednode = item.SelectSingleNode("Encoded");
					if (att != null && valuenode != null)
					{
						encoded = false;
						if (encodednode != null && encodednode.InnerText == "1") { encoded = true; }
						name = valuenode.InnerText.Trim();
						// One pair of enclosing square brackets is removed before use, e.g.
						// "[abc]" becomes "abc".
						if (name.StartsWith("[") && name.EndsWith("]"))
						{
							name = name.Substring(1, name.Length - 2);
						}
						if (!encoded)
						{
							this[att.InnerText].Value = name;
						}
						else
						{
							this[att.InnerText].Value = Config.ParameterDeCrypt(name);
						}
					}

				}
			}

		}

		/// <summary>
		/// Every parameter is first reset. The parameter file, if one is set, is then read again,
		/// so its values override the reset ones.
		/// </summary>
		public void ResetValues()
		{
			foreach (Parameter p in this)
			{
				p.Reset();
			}
			if (this.ParameterFile.Length != 0)
			{
				this.ReadParameterFile(this.ParameterFile);
			}
		}
		/// <summary>
		/// The path is stored first, so ResetValues can re-read it later. A non-empty path that
		/// does not exist raises the localized Parameter_1001 error.
		/// </summary>
		public void ReadParameterFile(string parameterfile)
		{
			this.ParameterFile = parameterfile;
			if (!(this.ParameterFile.Length == 0) && !File.Exists(this.ParameterFile))
			{
				throw new Exception(String.Format(RM.GetString("Parameter_1001"), this.ParameterFile));
			}
			string[] lines = System.IO.File.ReadAllLines(this.ParameterFile, System.Text.Encoding.UTF8);
			int i;
			string parametername;
			string parametervalue;
			Parameter p;
			foreach (string item in lines)
			{
				// Skips blank lines, lines starting with "#" after trimming, and lines without
				// "=".
				if (item.Trim().Length != 0 && !item.Trim().StartsWith("#") && item.Contains("="))
				{
				  // The split is at the first "=", so "a=b=c" gives the name "a" and the value
				  // "b=c".
				  i = item.IndexOf("=");
					parametername = item.Substring(0, i).Trim();
					parametervalue = item.Substring(i + 1);
					// A ":Crypt" suffix on the name, in any case, is cut off (6 characters). The
					// untrimmed value then has each "_" turned back into "/" and is decrypted with
					// Config.ParameterDeCrypt.
					if (parametername.EndsWith(":Crypt", StringComparison.CurrentCultureIgnoreCase))
					{
						parametername = parametername.Substring(0, parametername.Length - 6);
						parametervalue = Config.ParameterDeCrypt(parametervalue.Replace("_", "/"));
					}
					else
					{
						parametervalue = parametervalue.Trim();
						// Surrounding double quotes are removed only when the trimmed value is
						// longer than 2 characters. So "\"x\"" gives x, while a value of two
						// quotes stays as it is.
						if (parametervalue.Length > 2 && parametervalue[0] == '"' && parametervalue[parametervalue.Length - 1] == '"')
						{
							parametervalue = parametervalue.Substring(1, parametervalue.Length - 2);
						}
					}

					// An unknown name is created here through the indexer. A null DefaultValue is
					// replaced by an empty string before the value is assigned.
					p = this[parametername];
					if (p.DefaultValue == null)
					{
						p.DefaultValue = string.Empty;
					}
					p.Value = parametervalue;
				}
			}

		}
		/// <summary>
		/// The indexer never returns null and adds missing names, so asking for an unknown name
		/// adds an empty parameter and returns its Value.
		/// </summary>
		public object GetValue(string name)
		{
			Parameter p = this[name];
			if (p != null) { return p.Value; }
			return null;
		}
		/// <summary>
		/// Sets the value, creating the parameter through the indexer when the name is new.
		/// </summary>
		public void SetValue(string name, object value)
		{
			Parameter p = this[name];
			if (p == null)
			{
				p = new Parameter();
				p.Name = name;
				Add(p);
			}
			p.Value = value;
		}


		/// <summary>
		/// Replaces each "$name$" with that parameter's GetString text, ignoring case, in name
		/// order, then each "%VAR%" with the environment variable's value. A null input is returned
		/// unchanged. Parameters run first, so a value containing "%TEMP%" is expanded too.
		/// Example: with X = "1", "a$X$b" becomes "a1b".
		/// </summary>
		public string Replace(string value)
		{
      int index;
			string parstring = String.Empty;
			if (value == null)
			{
				return value;
			}
			if (this.Count != 0 && value.IndexOf("$") >= 0)
			{
				foreach (Parameter p in this)
				{
					index = 0;
					parstring = "$" + p.Name + "$";
					while ((index = value.IndexOf(parstring, index, StringComparison.OrdinalIgnoreCase)) >= 0)
					{
						string text = Convert.ToString(p.GetString());
						value = value.Substring(0, index) + text + value.Substring(index + parstring.Length);
						// The search moves past the inserted text, so a value that contains its
						// own token is not expanded again by the same parameter. A parameter later
						// in name order can still expand tokens that an earlier value inserted.
						index += text.Length;
					}
				}
			}
			// Environment expansion runs even when the list is empty or has no "$" tokens.
			if (value.IndexOf("%") >= 0)
			{
				foreach (System.Collections.DictionaryEntry item in System.Environment.GetEnvironmentVariables())
				{
					index = 0;
					parstring = "%" + item.Key + "%";
					while ((index = value.IndexOf(parstring, index, StringComparison.OrdinalIgnoreCase)) >= 0)
					{
						value = value.Substring(0, index) + item.Value + value.Substring(index + parstring.Length);
						index += item.Value.ToString().Length;
					}
				}
			}
			return value;
		}
		/// <summary>
		/// Case-insensitive linear search; returns null when nothing matches, unlike the indexer.
		/// </summary>
		public Parameter GetParameter(string name)
		{
			name = name.ToLower();
			foreach (Parameter p in this)
			{
				if (p.Name.ToLower() == name) { return p; }
			}
			return null;
		}
		/// <summary>
		/// Lookup that never fails: a missing name is created with new Parameter(name) and added
		/// through Add, which also re-sorts the list.
		/// </summary>
		public Parameter this[string name]
		{
			get
			{
				Parameter par = this.GetParameter(name);
				if (par == null)
				{
					par = new Parameter(name);
					Add(par);
				}
				return par;
			}
		}
		/// <summary>
		/// Reads the definition's parameter section from the children of node; a null node is
		/// ignored.
		/// </summary>
		public void LoadXML(XmlNode node)
		{
			if (node == null)
			{
				return;
			}
			XmlNode parentnode = null;
			// An encrypted block is decrypted into a new "Parameters" element, which is appended
			// to node so that the lookup below finds it when no plain section comes before it.
			// This changes the caller's document.
			XmlNode parameters = node.SelectSingleNode("Parameters-Encrypted");
			if (parameters != null)
			{
				Crypt crypt = new Crypt();
				string decrypted = crypt.Decrypt(parameters.InnerXml.Trim(), "ENCRYPTION_KEY_PLACEHOLDER", false);

				if (decrypted != null && decrypted.Length != 0)
				{
					parentnode = new Parameter() { XML = node.OwnerDocument }.CreateNode("Parameters");
					parentnode.InnerXml = decrypted;
					node.AppendChild(parentnode);
				}
			}
			// A lowercase "parameters" element is accepted when the capitalised one is absent;
			// with neither present, nothing is loaded.
			parameters = node.SelectSingleNode("Parameters");
			if (parameters == null)
			{
				parameters = node.SelectSingleNode("parameters");
				if (parameters == null)
				{
					return;
				}
			}
			parentnode = parameters.SelectSingleNode("File");
			if (parentnode != null)
			{
				this.ParameterFile = parentnode.InnerText;
			}
			Parameter para;
			foreach (XmlNode item in parameters.SelectNodes("parameter"))
			{
				// The parameter is added before LoadXML reads its node, so it already has Flow and
				// XML while loading.
				para = new Parameter();
				this.Add(para);
				para.LoadXML(item);
			}
		}
		/// <summary>
		/// Writes nothing for a null node or an empty list. The list is sorted and rebuilt into a
		/// "Parameters" element with an optional File child. With onlyforundo true, or when
		/// Config.StoreDefinitionUnencrypted is set, that element is appended as plain XML.
		/// Otherwise only its encrypted form is appended.
		/// </summary>
		public void SaveXML(XmlNode node, bool onlyforundo = true)
		{
			if (node != null && this.Count != 0)
			{
				this.Sort(new Comparison1());
				XmlNode parentnode = null;
				XmlNode root = new Parameter() { XML = node.OwnerDocument }.CreateNode("Parameters");
				if (this.ParameterFile.Length != 0)
				{
					parentnode = new Parameter() { XML = node.OwnerDocument }.CreateNode("File", this.ParameterFile);
					root.AppendChild(parentnode);
				}

				foreach (Parameter item in this)
				{
					item.SaveXML(root);
				}
				// In the encrypted form, the plain "Parameters" element is never attached; LoadXML
				// rebuilds it from the "Parameters-Encrypted" text.
				if (!Config.StoreDefinitionUnencrypted && !onlyforundo)
				{
					Crypt crypt = new Crypt();
					string str = crypt.Encrypt(root.InnerXml, "ENCRYPTION_KEY_PLACEHOLDER", false);

					// The ciphertext is wrapped at 80 characters with a newline before and after.
					// For example, 200 characters become lines of 80, 80 and 40.
					StringBuilder sb = new StringBuilder();
					sb.Append(Environment.NewLine);
					int counted = 0;
					foreach (char iChar in str)
					{
						counted += 1;
						sb.Append(iChar.ToString());
						if ((counted % 80) == 0)
						{
							counted = 0;
							sb.Append(Environment.NewLine);
						}
					}
					sb.Append(Environment.NewLine);
					parentnode = new Parameter() { XML = node.OwnerDocument }.CreateNode("Parameters-Encrypted");
					parentnode.InnerText = sb.ToString();
					node.AppendChild(parentnode);
					return;
				}
				node.AppendChild(root);
			}
		}
		/// <summary>
		/// Orders parameters by Name with string.CompareTo, which uses the current culture and is
		/// case-aware, unlike the name lookups.
		/// </summary>
		internal class Comparison1 : IComparer<Parameter>
		{
			#region IComparer Member
			public int Compare(Parameter p1, Parameter p2)
			{
				return p1.Name.CompareTo(p2.Name);
			}
			#endregion
		}
		#endregion
	}
}
