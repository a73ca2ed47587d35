/*
 * Holds a flow definition in one XmlDocument, which it shares with the Steps, Parameters and
 * RunProperties objects it creates when first needed. Load reads either plain XML or a ".fhrt"
 * runtime file, which is decrypted into a temporary file first. InitValues then rebuilds all state
 * from the document, checking the definition version and, once per load, the build architecture.
 * Save and the XmlDefinition getter go the other way: InitXML rebuilds the whole document from the
 * objects before it is written or cloned. Step-level collections are reached through CurrentStep.
 * Layers is a Guid-keyed list that passes its Flow and XML on to each layer it adds.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Management;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using TelveRio.Core.Heater;
using TelveRio.Core.License;
namespace TelveRio.Core
{
	public class Flow : FH
	{
		/// <summary>
		/// When set, InitValues stops after RunProperties, and Load neither changes the working
		/// directory nor registers the flow as Config.Flow.
		/// </summary>
		private bool m_LoadOnlyProperties;
		/// <summary>
		/// Load re-arms both flags. The version check is skipped once it has passed, and the
		/// architecture warning runs at most once per load.
		/// </summary>
		private bool m_BoolInitVersionCheck = true;
		private bool m_BoolInitLicenseCheck = true;
		private bool m_Runtime;
		private bool m_RuntimeCompany;
		private bool m_Valid;
		private string m_Version = "";
		private string m_LicenseKeyHash = "";
		private string m_RuntimeAllowUpdatesTill = "";
		private string m_FileName = "";
		private string m_Description = "";
		private string m_Invalid = "";
		private Steps m_Steps;
		private Step m_CurrentStep;
		private RunProperties m_RunProperties;
		private Parameters m_Parameters;
		/// <summary>
		/// m_Version starts at the program version. Load clears it so InitValues reads the
		/// definition's own Version node instead.
		/// </summary>
		public Flow()
		{
			this.m_Runtime = false;
			this.m_RuntimeCompany = false;
			this.m_Version = "4.3.8";
			this.m_LicenseKeyHash = string.Empty;
			this.m_XML = new XmlDocument();
		}
		public Flow(bool bLoadOnlyProperties) : this()
		{
			this.m_LoadOnlyProperties = bLoadOnlyProperties;
		}
		~Flow()
		{
			this.Dispose();
		}
		/// <summary>
		/// Empties and drops the steps, the parameters and the document; the lazy getters create
		/// new, empty objects on next access.
		/// </summary>
		public void Dispose()
		{
			if (this.m_Steps != null)
			{
				this.m_Steps.Dispose();
			}
			this.m_Steps = null;
			if (this.m_Parameters != null)
			{
				this.m_Parameters.Dispose();
			}
			this.m_Parameters = null;
			if (this.m_XML != null)
			{
				this.m_XML.RemoveAll();
			}
			this.m_XML = null;
		}
		public event FHMessageEvent FHMessage;
		public void RaiseFHMessage(FHMessageEventArgs ea)
		{
			if (this.FHMessage != null)
			{
				this.FHMessage(this, ea);
			}
		}
		/// <summary>
		/// Rebuilds the flow from the root element of XML. Nulling the cached objects makes the
		/// getters create new ones bound to the current document.
		/// </summary>
		private void InitValues()
		{
			this.m_RunProperties = null;
			this.Steps.Clear();
			this.m_Steps = null;
			this.Parameters.Clear();
			this.m_Parameters = null;
			XmlNode xmlNode = this.XML.SelectSingleNode("root");
			this.LicenseKeyHash = base.GetNodeAttribute(xmlNode, "Key", "");
			this.RuntimeAllowUpdatesTill = base.GetNodeAttribute(xmlNode, "RuntimeAllowUpdatesTill", "");
			this.m_RuntimeCompany = base.GetNodeAttributeBoolean(xmlNode, "RuntimeCompany", false);
			XmlNode childNode = null;
			// When m_Version is still set, e.g. after the XmlDefinition setter without Load, the
			// document's Version node is not read and the check uses the existing value.
			if (this.m_Version.Length == 0)
			{
				childNode = xmlNode.SelectSingleNode("Version");
				this.m_Version = base.GetNodeValue(childNode, "0.0.0");
			}
			// A failed version check stops loading here, leaving steps and parameters empty.
			if (!this.CheckVersion(this.Version))
			{
				return;
			}
			childNode = xmlNode.SelectSingleNode("Description");
			this.Description = base.GetNodeValue(childNode, this.Description);
			this.RunProperties.LoadXML(xmlNode);
			if (this.m_LoadOnlyProperties)
			{
				return;
			}
			// The definition's Architecture is treated as 32-bit when it is "x86" or null.
			if (this.m_BoolInitLicenseCheck)
			{
				this.m_BoolInitLicenseCheck = false;
				string currentArchitecture = (Config.Is32Bit() ? "x86" : "x64");
				if (Config.RaiseWarningDifferentArchitecture && currentArchitecture != this.RunProperties.Architecture)
				{
					string definitionBits = ((this.RunProperties.Architecture == "x86" || this.RunProperties.Architecture == null) ? "32" : "64");
					string runtimeBits = ((currentArchitecture == "x86") ? "32" : "64");
					string warningMessage = string.Format(RM.GetString("Flow_1006"), definitionBits, runtimeBits);
					if (Config.DesignerCall)
					{
						MessageBox.Show(warningMessage, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
					else
					{
						Console.WriteLine(warningMessage);
					}
				}
			}
			// Clearing the current step before loading makes the first loaded step current.
			// CurrentStep creates an empty one only if the definition has none.
			this.m_CurrentStep = null;
			this.Steps.LoadXML(xmlNode);
			if (this.Steps.Count > 0)
			{
				this.CurrentStep = this.Steps[0];
			}
			// Parameters come last. Their LoadXML may append a decrypted "Parameters" node under
			// the root.
			this.Parameters.LoadXML(xmlNode);
		}
		/// <summary>
		/// Returns true at once once a check has passed. A definition newer than the program marks
		/// the flow invalid: outside the designer it throws, inside it shows a message box and
		/// returns false. An older major version only shows an informational notice.
		/// </summary>
		private bool CheckVersion(string sDefinitionVersion)
		{
			if (!this.m_BoolInitVersionCheck)
			{
				return true;
			}
			// The major version is the text before the first ".", e.g. "3.9.1" gives 3.
			int separatorIndex = sDefinitionVersion.IndexOf(".");
			int definitionMajorVersion = Convert.ToInt32(sDefinitionVersion.Substring(0, separatorIndex));
			separatorIndex = "4.3.8".IndexOf(".");
			int programMajorVersion = Convert.ToInt32("4.3.8".Substring(0, separatorIndex));
			string programVersion = string.Empty;
			if ("4.3.8".IndexOf(" ") > 0)
			{
				separatorIndex = "4.3.8".IndexOf(" ");
				programVersion = "4.3.8".Substring(0, separatorIndex);
			}
			else
			{
				programVersion = "4.3.8";
			}
			// Text from the first space on is dropped before comparing, e.g. "4.3.8 beta" becomes
			// "4.3.8", because System.Version cannot parse suffixes.
			if (sDefinitionVersion.IndexOf(" ") > 0)
			{
				separatorIndex = sDefinitionVersion.IndexOf(" ");
				sDefinitionVersion = sDefinitionVersion.Substring(0, separatorIndex);
			}
			if (new Version(sDefinitionVersion).CompareTo(new Version(programVersion)) > 0)
			{
				string errorMessage = string.Format(RM.GetString("Flow_1001"), sDefinitionVersion, "4.3.8");
				this.m_Valid = false;
				this.m_Invalid = errorMessage;
				if (!Config.DesignerCall)
				{
					throw new Exception(errorMessage);
				}
				Config.WaitForSplashScreen();
				MessageBox.Show(errorMessage, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				this.m_Valid = false;
				return false;
			}
			else
			{
				if (definitionMajorVersion < programMajorVersion)
				{
					string infoMessage = RM.GetString("Flow_1002");
					if (Config.BatchCall)
					{
						Console.WriteLine(infoMessage);
					}
					else
					{
						Config.WaitForSplashScreen();
						MessageBox.Show(infoMessage, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
				// Only a passing check clears the flag; after a failure the next InitValues checks
				// again.
				this.m_BoolInitVersionCheck = false;
				this.m_Valid = true;
				this.m_Invalid = string.Empty;
				return true;
			}
		}
		/// <summary>
		/// Rebuilds XML from scratch: declaration, comment, root with Version and license
		/// attributes, then run properties, parameters and steps. bDecisionBlocks goes to both
		/// Parameters.SaveXML and Steps.SaveXML; with false, parameters may be written encrypted.
		/// </summary>
		private void InitXML(bool bDecisionBlocks = true)
		{
			// Pipes goes through CurrentStep, which adds an empty step when there is none.
			this.Pipes.ClearUnusedPipes();
			this.XML.RemoveAll();
			XmlDeclaration xmlDeclaration = this.XML.CreateXmlDeclaration("1.0", "utf-8", null);
			this.XML.AppendChild(xmlDeclaration);
			XmlComment xmlComment = this.XML.CreateComment("TelveRio (R) Definition File. Visit https://definitions.example/ for more info.");
			this.XML.AppendChild(xmlComment);
			XmlNode xmlNode = base.CreateNode("root");
			this.XML.AppendChild(xmlNode);
			XmlNode versionNode = null;
			versionNode = base.CreateNode("Version", "4.3.8");
			this.m_Version = "4.3.8";
			xmlNode.AppendChild(versionNode);
			if (this.LicenseKeyHash.Length != 0)
			{
				base.SetNodeAttribute(xmlNode, "Key", this.LicenseKeyHash);
			}
			// RuntimeCompany is written only with RuntimeAllowUpdatesTill. Its getter may turn
			// true here from the installed license.
			if (this.RuntimeAllowUpdatesTill.Length != 0)
			{
				base.SetNodeAttribute(xmlNode, "RuntimeAllowUpdatesTill", this.RuntimeAllowUpdatesTill);
				base.SetNodeAttribute(xmlNode, "RuntimeCompany", this.RuntimeCompany);
			}
			if (this.Description.Length != 0)
			{
				XmlNode descriptionNode = base.CreateNode("Description", this.Description);
				xmlNode.AppendChild(descriptionNode);
			}
			this.RunProperties.SaveXML(xmlNode);
			this.Parameters.SaveXML(xmlNode, bDecisionBlocks);
			this.Steps.SaveXML(xmlNode, bDecisionBlocks);
		}
		public XmlDocument XmlDefinition
		{
			get
			{
				// Passes true, so parameters stay plain. A clone is returned so that callers can
				// edit it without touching the flow's own document.
				this.InitXML(true);
				return (XmlDocument)this.XML.Clone();
			}
			set
			{
				// The new document replaces the shared one, and InitValues rebuilds all objects
				// bound to it.
				this.XML = value;
				this.InitValues();
			}
		}
		private void ExceptionMessageBox(Exception ex)
		{
			string text = RM.GetString("Flow_1005");
			MessageBox.Show(text + Environment.NewLine + Environment.NewLine + ex.ToString(), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		/// <summary>
		/// Makes FileName the full path and the working directory its folder, then deletes any
		/// existing file. An extension of ".fhrt" (any case) writes the encrypted runtime format;
		/// anything else writes plain XML. Returns false after tracing and showing any I/O error; a
		/// missing runtime license throws instead.
		/// </summary>
		public bool Save(string XmlFileName)
		{
			FHLicense4 fHLicense = new FHLicense4();
			this.FileName = Path.GetFullPath(XmlFileName);
			string directoryName = Path.GetDirectoryName(this.FileName);
			if (directoryName.Length != 0)
			{
				Environment.CurrentDirectory = directoryName;
			}
			try
			{
				if (File.Exists(this.FileName))
				{
					File.Delete(this.FileName);
				}
			}
			catch (Exception ex)
			{
				FHTrace.Write(ex);
				this.ExceptionMessageBox(ex);
				return false;
			}
			if (Path.GetExtension(this.FileName).ToUpper() == ".FHRT")
			{
				// The runtime format needs a RuntimeDesigner license unless the loaded flow was
				// itself a runtime file.
				if (fHLicense.Type != FHLicense4.LicenseType.RuntimeDesigner && !this.Runtime)
				{
					throw new Exception("No runtime license available!");
				}
				try
				{
					// The document is saved to a temp file and read back as text so the exact
					// serialised XML is encrypted; the temp file is then deleted.
					string tempFileName = Config.GetTempFileName();
					this.InitXML(false);
					this.XML.Save(tempFileName);
					string s = File.ReadAllText(tempFileName);
					File.Delete(tempFileName);
					Crypt crypt = new Crypt();
					string p = crypt.Encrypt(s, "<runtime-definition-key>", false);
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append("TelveRio Version 4 Runtime Definition ### START ###");
					stringBuilder.Append(Environment.NewLine);
					int num = 0;
					string text = p;
					foreach (char c in text)
					{
						num++;
						stringBuilder.Append(c.ToString());
						if (num % 80 == 0)
						{
							num = 0;
							stringBuilder.Append(Environment.NewLine);
						}
					}
					// A newline is added only when the last line is partial, so the footer always
					// starts on its own line.
					if (num != 0)
					{
						stringBuilder.Append(Environment.NewLine);
					}
					stringBuilder.Append("TelveRio Version 4 Runtime Definition ### END ###");
					// The target was deleted above, so AppendText creates a new file.
					StreamWriter streamWriter = File.AppendText(this.FileName);
					streamWriter.Write(stringBuilder.ToString());
					streamWriter.Close();
					streamWriter.Dispose();
				}
				catch (Exception ex2)
				{
					FHTrace.Write(ex2);
					this.ExceptionMessageBox(ex2);
					return false;
				}
				return true;
			}
			try
			{
				this.InitXML(false);
				this.XML.Save(this.FileName);
			}
			catch (Exception ex3)
			{
				FHTrace.Write(ex3);
				this.ExceptionMessageBox(ex3);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Resets the version state and loads a definition file, throwing ArgumentException if it
		/// does not exist. A ".fhrt" file is decrypted into a temporary file, and FileName points
		/// there while the XML is parsed. In every path it ends up at the original full path again.
		/// </summary>
		public void Load(string XmlFileName)
		{
			this.m_Version = string.Empty;
			this.m_BoolInitVersionCheck = true;
			this.m_BoolInitLicenseCheck = true;
			if (!File.Exists(XmlFileName))
			{
				throw new ArgumentException(string.Format(RM.GetString("Flow_1000"), XmlFileName));
			}
			this.FileName = Path.GetFullPath(XmlFileName);
			string text = string.Empty;
			if (!this.m_LoadOnlyProperties)
			{
				this.SetWorkDirectory();
				Config.Flow = this;
			}
			if (Path.GetExtension(this.FileName).ToUpper() == ".FHRT")
			{
				StringBuilder stringBuilder = new StringBuilder();
				string[] array = File.ReadAllLines(this.FileName, Encoding.UTF8);
				foreach (string text2 in array)
				{
					// Blank lines, "#" lines, and version 3 or 4 start/end marker lines are
					// dropped; the rest is joined into one ciphertext string.
					if (text2.Trim().Length != 0 && !text2.StartsWith("#") && !text2.StartsWith("TelveRio Version 3 Runtime Definition ###", StringComparison.CurrentCultureIgnoreCase) && !text2.StartsWith("TelveRio Version 4 Runtime Definition ###", StringComparison.CurrentCultureIgnoreCase))
					{
						stringBuilder.Append(text2);
					}
				}
				string text3 = string.Empty;
				try
				{
					Crypt crypt = new Crypt();
					text3 = crypt.Decrypt(stringBuilder.ToString(), "<runtime-definition-key>", false);
					// Empty decryption output shows an error and returns, with nothing loaded.
					if (text3.Length == 0)
					{
						MessageBox.Show(string.Format(RM.GetString("Flow_1004"), this.FileName), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
					// The original name is kept in text, whose non-empty value tells the cleanup
					// code below that a temp file has to be deleted.
					text = this.FileName;
					this.FileName = Path.GetTempFileName();
					File.WriteAllText(this.FileName, text3, Encoding.UTF8);
				}
				catch (Exception ex)
				{
					FHTrace.Write(ex);
					if (text.Length != 0)
					{
						try
						{
							try
							{
								File.Delete(this.FileName);
							}
							catch (Exception ex2)
							{
								FHTrace.Write(ex2);
							}
						}
						finally
						{
							this.FileName = text;
							text = string.Empty;
						}
					}
					MessageBox.Show(string.Format(RM.GetString("Flow_1004"), this.FileName), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				this.m_Runtime = true;
			}
			else
			{
				this.m_Runtime = false;
			}
			try
			{
				// Parse or initialisation errors are traced and re-thrown with the localized
				// Flow_1008 message.
				this.XML.RemoveAll();
				this.XML.Load(this.FileName);
				this.InitValues();
			}
			catch (Exception ex3)
			{
				FHTrace.Write(ex3);
				throw new Exception(string.Format(RM.GetString("Flow_1008"), ex3.Message));
			}
			finally
			{
				// Deletes the temp plaintext and restores FileName even when loading threw.
				if (text.Length != 0)
				{
					try
					{
						File.Delete(this.FileName);
					}
					catch (Exception ex4)
					{
						FHTrace.Write(ex4);
					}
					finally
					{
						this.FileName = text;
						text = string.Empty;
					}
				}
			}
		}
		/// <summary>
		/// Changes the process working directory to the flow file's folder, but only if that file
		/// exists.
		/// </summary>
		public void SetWorkDirectory()
		{
			if (this.FileName.Length != 0 && File.Exists(this.FileName))
			{
				string directoryName = Path.GetDirectoryName(this.FileName);
				if (directoryName.Length != 0)
				{
					Environment.CurrentDirectory = directoryName;
				}
			}
		}
		public string Version
		{
			get
			{
				return this.m_Version;
			}
		}
		public string LicenseKeyHash
		{
			get
			{
				return this.m_LicenseKeyHash;
			}
			set
			{
				this.m_LicenseKeyHash = value;
			}
		}
		public string RuntimeAllowUpdatesTill
		{
			get
			{
				return this.m_RuntimeAllowUpdatesTill;
			}
			set
			{
				this.m_RuntimeAllowUpdatesTill = value;
			}
		}
		public string FileName
		{
			get
			{
				return this.m_FileName;
			}
			set
			{
				this.m_FileName = value;
			}
		}
		public string Description
		{
			get
			{
				return this.m_Description;
			}
			set
			{
				this.m_Description = value;
			}
		}
		public Steps Steps
		{
			get
			{
				if (this.m_Steps == null)
				{
					this.m_Steps = new Steps();
					this.m_Steps.Flow = this;
					this.m_Steps.XML = this.XML;
				}
				return this.m_Steps;
			}
		}
		/// <summary>
		/// Never null: with no steps, an empty Step is added and the first step becomes current.
		/// </summary>
		public Step CurrentStep
		{
			get
			{
				if (this.m_CurrentStep == null)
				{
					if (this.Steps.Count == 0)
					{
						this.m_Steps.Add(new Step());
					}
					this.m_CurrentStep = this.Steps[0];
				}
				return this.m_CurrentStep;
			}
			set
			{
				this.m_CurrentStep = value;
			}
		}
		/// <summary>
		/// These getters pass through to CurrentStep and so may create a step.
		/// </summary>
		public Definition DefinitionWrite
		{
			get
			{
				return this.CurrentStep.DefinitionWrite;
			}
		}
		public Definition DefinitionRead
		{
			get
			{
				return this.CurrentStep.DefinitionRead;
			}
		}
		public Heaters Heaters
		{
			get
			{
				return this.CurrentStep.Heaters;
			}
		}
		public Pipes Pipes
		{
			get
			{
				return this.CurrentStep.Pipes;
			}
		}
		public Layers Layers
		{
			get
			{
				return this.CurrentStep.Layers;
			}
		}
		public RunProperties RunProperties
		{
			get
			{
				if (this.m_RunProperties == null)
				{
					this.m_RunProperties = new RunProperties();
					this.m_RunProperties.XML = this.XML;
				}
				return this.m_RunProperties;
			}
		}
		public Parameters Parameters
		{
			get
			{
				if (this.m_Parameters == null)
				{
					this.m_Parameters = new Parameters();
					this.m_Parameters.XML = this.XML;
					this.m_Parameters.Flow = this;
				}
				return this.m_Parameters;
			}
		}
		/// <summary>
		/// Once true it stays true. While false, each read checks whether the installed license is
		/// a company RuntimeDesigner license.
		/// </summary>
		public bool RuntimeCompany
		{
			get
			{
				if (!this.m_RuntimeCompany)
				{
					FHLicense4 fHLicense = new FHLicense4();
					if (fHLicense.Type == FHLicense4.LicenseType.RuntimeDesigner && fHLicense.CompanyLicense)
					{
						this.m_RuntimeCompany = true;
					}
				}
				return this.m_RuntimeCompany;
			}
		}
		public bool Runtime
		{
			get
			{
				return this.m_Runtime;
			}
		}
		/// <summary>
		/// Flow is serialised through InitValues and InitXML, so these overrides of the base do
		/// nothing.
		/// </summary>
		public override void LoadXML(XmlNode node)
		{
		}
		public override void SaveXML(XmlNode node)
		{
		}
		/// <summary>
		/// Set only by CheckVersion; it stays false until a version check passes.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return this.m_Valid;
			}
			private set
			{
				this.m_Valid = value;
			}
		}
		public string InvalidMessage
		{
			get
			{
				return this.m_Invalid;
			}
		}
	}
	/// <summary>
	/// Holds layers with Guid identities. Add and Insert hide the List methods and pass the list's
	/// Flow and XML on to each layer.
	/// </summary>
	public class Layers : List<Layer>
	{
		private Flow m_Flow;
		private XmlDocument m_XMLDefinition;
		public Layers()
		{
		}
		/// <summary>
		/// The default layer always goes to the front, with a new Guid.
		/// </summary>
		public void CreateDefaultLayer()
		{
			Layer layer = new Layer();
			layer.ID = Guid.NewGuid();
			layer.Name = "Default Layer";
			this.Insert(0, layer);
		}
		~Layers()
		{
			this.Dispose();
		}
		public void Dispose()
		{
		}
		/// <summary>
		/// Returns the layer whose ID is Config.ActiveLayer, or null if no layer has that ID.
		/// </summary>
		public Layer GetActiveLayer()
		{
			return this[Config.ActiveLayer];
		}
		public Layer this[Guid id]
		{
			get
			{
				using (List<Layer>.Enumerator enumerator = this.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Layer current = enumerator.Current;
						if (current.ID == id)
						{
							return current;
						}
					}
				}
				return null;
			}
		}
		public void LoadXML(XmlNode node)
		{
			if (node == null)
			{
				return;
			}
			XmlNode xmlNode = node.SelectSingleNode("layers");
			if (xmlNode != null)
			{
				// Each child node of "layers" becomes a Layer. It is loaded before Add, so Flow
				// and XML are assigned only after LoadXML.
				foreach (XmlNode layerNode in xmlNode)
				{
					Layer layer = new Layer();
					layer.LoadXML(layerNode);
					this.Add(layer);
				}
			}
		}
		public void SaveXML(XmlNode node)
		{
			if (node == null)
			{
				return;
			}
			// This Layer only creates the element in the target document and is never added. The
			// "layers" element is written even when the list is empty.
			Layer layer = new Layer();
			layer.XML = node.OwnerDocument;
			XmlNode xmlNode = layer.CreateNode("layers");
			node.AppendChild(xmlNode);
			foreach (Layer current in this)
			{
				current.SaveXML(xmlNode);
			}
		}
		public new void Insert(int index, Layer layer)
		{
			layer.Flow = this.Flow;
			layer.XML = this.XML;
			base.Insert(index, layer);
		}
		public new void Add(Layer layer)
		{
			layer.Flow = this.Flow;
			layer.XML = this.XML;
			base.Add(layer);
		}
		internal Flow Flow
		{
			get
			{
				return this.m_Flow;
			}
			set
			{
				this.m_Flow = value;
			}
		}
		public XmlDocument XML
		{
			get
			{
				return this.m_XMLDefinition;
			}
			set
			{
				this.m_XMLDefinition = value;
			}
		}
	}
}
