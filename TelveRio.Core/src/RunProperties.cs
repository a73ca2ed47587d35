/*
 * Holds the run settings of a job and stores them as a RunProperties child element of a given XML
 * node. LoadXML reads each setting with the current value as fallback, and SaveXML writes them
 * back. Both go through the property setters, which normalize Architecture, Mode and LimitRowsTo.
 * The runtime change password is kept either as a hash or as a value encrypted with Crypt, and the
 * hash takes precedence both when loading and when saving.
 */
using System;
using System.Xml;

namespace TelveRio.Core
{
	public class RunProperties: FH
	{
		private string m_Architecture = null;
		private string m_Mode = "Massdata";
		private bool   m_LimitRows    = false;
		private int    m_LimitRowsTo = 1000;
		private bool   m_ShowResult   = true;
		private bool   m_ShowWarnings = true;
		private bool   m_ShowDebug    = false;
		private string m_RuntimeChangePassword = string.Empty;
		private string m_RuntimeChangePasswordHash  = string.Empty;
		private bool   m_RuntimeAllowModifyRuntimeProperties = false;
		
		public RunProperties() : base()
		{
		}

		public override void LoadXML(XmlNode node)
		{
			if (node == null)
				return;
			XmlNode child;
			// Without a RunProperties element, all settings keep their current values.
			XmlNode root = node.SelectSingleNode("RunProperties");
			if (root != null)
			{
				child = null;
				child = root.SelectSingleNode("Architecture");
				// Passing null as the fallback lets the setter replace a missing or unknown
				// architecture with the current process's bitness.
				Architecture = this.GetNodeValue(child, null);
				child = root.SelectSingleNode("Mode");
				Mode = this.GetNodeValue(child, Mode);

				child = root.SelectSingleNode("LimitRows");
				// LimitRows is read before LimitRowsTo, so a stored LimitRowsTo of 0 resets
				// LimitRows to false even if the file said true.
				LimitRows = this.GetNodeValueBoolean(child, LimitRows);
				child = root.SelectSingleNode("LimitRowsTo");
				LimitRowsTo = this.GetNodeValueInteger(child, LimitRowsTo);
				child = root.SelectSingleNode("ShowResult");
				ShowResult = this.GetNodeValueBoolean(child, ShowResult);
				child = root.SelectSingleNode("ShowWarnings");
				ShowWarnings = this.GetNodeValueBoolean(child, ShowWarnings);
				child = root.SelectSingleNode("ShowDebug");
				ShowDebug = this.GetNodeValueBoolean(child, ShowDebug);
				child = root.SelectSingleNode("RuntimeChangePasswordHash");
				// The encrypted password is read and decrypted only when no hash is stored.
				if (child == null)
				{
					child = root.SelectSingleNode("RuntimeChangePassword");
					if (child != null)
					{
						Crypt crypter = new Crypt();
						this.RuntimeChangePassword = crypter.Decrypt(GetNodeValueString(child, string.Empty), false);
					}
				}
				else
				{
					this.RuntimeChangePasswordHash = GetNodeValueString(child, string.Empty);
				}
				
				child = root.SelectSingleNode("RuntimeAllowModifyRuntimeProperties");
				this.RuntimeAllowModifyRuntimeProperties = this.GetNodeValueBoolean(child, RuntimeAllowModifyRuntimeProperties);
			}
		}

		public override void SaveXML(XmlNode node)
		{
			if (node != null)
			{
				XmlNode root = this.CreateNode("RunProperties");
				node.AppendChild(root);
				
				XmlNode child = null;
				// Setting null makes the setter pick the saving process's bitness, so the file
				// records x86 or x64 for the process that saved it, not the loaded value.
				Architecture = null;
				child = this.CreateNode("Architecture", Architecture);
				root.AppendChild(child);
				child = this.CreateNode("Mode", Mode);
				root.AppendChild(child);

				child = this.CreateNode("LimitRows", LimitRows);
				root.AppendChild(child);
				child = this.CreateNode("LimitRowsTo", LimitRowsTo);
				root.AppendChild(child);
				child = this.CreateNode("ShowResult", ShowResult);
				root.AppendChild(child);
				child = this.CreateNode("ShowWarnings", ShowWarnings);
				root.AppendChild(child);
				child = this.CreateNode("ShowDebug", ShowDebug);
				root.AppendChild(child);
				// The hash is written in preference to the password; when both are empty, neither
				// element appears.
				if (RuntimeChangePasswordHash.Length != 0)
				{
					child = this.CreateNode("RuntimeChangePasswordHash", RuntimeChangePasswordHash);
					root.AppendChild(child);
				}
				else if (RuntimeChangePassword.Length != 0)
				{
					// Encrypted value in configuration file, to support schedule systems runtime desktop changes
					Crypt crypter = new Crypt();
					child = this.CreateNode("RuntimeChangePassword");
					this.SetNodeValueString(child, crypter.Encrypt(RuntimeChangePassword, false));
					root.AppendChild(child);
				}
				
				// Written only when true; on load a missing element keeps the current value, which
				// is false on a new instance.
				if (RuntimeAllowModifyRuntimeProperties)
				{
					child = this.CreateNode("RuntimeAllowModifyRuntimeProperties", RuntimeAllowModifyRuntimeProperties);
					root.AppendChild(child);
				}
			}
		}
		
		// "x86", "x64"
		public string Architecture
		{
			get{return m_Architecture;}
			set
			{
				// Only x86 and x64 are accepted; anything else, including null, becomes x86 when
				// Config.Is32Bit is true and x64 otherwise.
				if (value != null && (value == "x86" || value == "x64"))
					m_Architecture = value;
				else
					m_Architecture = Config.Is32Bit() ? "x86" : "x64";
			}
		}
		
		// "Massdata", "Memory"
		public string Mode
		{
			get{return m_Mode;}
			set
			{
				m_Mode = value;
				// Unknown modes fall back to Massdata.
				if (m_Mode != "Massdata" && m_Mode != "Memory")
					m_Mode = "Massdata";
			}
		}
		
		public bool TestMode
		{
			// Read-only view of the static BaseAdapter.OnlyTest flag; it is neither saved nor
			// loaded.
			get{return TelveRio.Core.Adapter.BaseAdapter.OnlyTest;}
		}
		
		public bool LimitRows
		{
			get {return m_LimitRows;}
			set {m_LimitRows = value;}
		}
		
		public int LimitRowsTo
		{
			get {return m_LimitRowsTo;}
			set 
			{	
				m_LimitRowsTo = value;
				// Zero or a negative number means no limit: it is stored as -1 and LimitRows is
				// switched off, so 0 gives -1 and false.
				if (m_LimitRowsTo <= 0)
				{
					m_LimitRowsTo = -1;
					LimitRows     = false;
				}
			}
		}
		
		public bool ShowResult
		{
			get {return m_ShowResult;}
			set {m_ShowResult = value;}
		}
		
		public bool ShowWarnings
		{
			get {return m_ShowWarnings;}
			set {m_ShowWarnings = value;}
		}
		
		public bool ShowDebug
		{
			get {return m_ShowDebug;}
			set {m_ShowDebug = value;}
		}
		
		public string RuntimeChangePassword
		{
			get {return m_RuntimeChangePassword;}
			set {m_RuntimeChangePassword = value;}
		}
		public string RuntimeChangePasswordHash
		{
			get {return m_RuntimeChangePasswordHash;}
			set {m_RuntimeChangePasswordHash = value;}
		}
		

		public bool RuntimeAllowModifyRuntimeProperties
		{
			get {return m_RuntimeAllowModifyRuntimeProperties;}
			set {m_RuntimeAllowModifyRuntimeProperties = value;}
		}
	}
}
