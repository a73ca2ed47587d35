/*
 * Turns user-written C# or VB code into a runnable heater. The Script, Imports and DLLs properties
 * are loaded from or saved to the heater XML. Reset at the start of a new run compiles them into
 * an in-memory assembly, if not yet compiled, and creates one DynScriptHeater instance from it.
 * DoWork then hands that instance the current inputs, calls its DoWork and maps the returned value
 * to a typed output value. Assigning different script text drops the compiled type, so the next
 * new-run Reset recompiles. HCustomScript builds such a heater from a template file and adds a
 * display name, a two-letter short name and the template path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core;
using TelveRio.Core.Controls;
using System.CodeDom.Compiler;
using TelveRio.Core.Properties;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// .NET script heater
	/// </summary>
	public class HScript : BaseControlHeater
	{
		#region HEATER INTERFACE IMPLEMENTATION

		/// <summary>
		/// Constructor
		/// </summary>
		public HScript():base()
		{
			this.m_DisplayName = "Script";
			this.m_Image = LoadBitmapResource("Script.bmp");
		}

		/// <summary>
		/// Help file page
		/// </summary>
		public override int HelpFile
		{
			get 
			{
				return 1064;
			}
		}

		/// <summary>
		/// Process
		/// </summary>
		/// <param name="pipe"></param>
		public override void DoWork(Pipe pipe)
		{
			//calls the dynamic created .net script
			HeaterValue[] params_in = new HeaterValue[this.InValues.Count];
			// The script receives a plain array snapshot of the input values rather than the
			// InValues collection itself.
			for (int i=0; i < this.InValues.Count; i++)
			{
				params_in[i] = this.InValues[i];
			}
			object result = null;
			try
			{
				// The flag is raised only while script code runs; the finally block clears it
				// again even when the script throws.
				Config.ScriptCall = true;
				object[] parameter = {params_in, this.FlowObject, this};
				// __FH_Init__ must run before DoWork, because it is the only call that hands the
				// script the inputs, the flow object and this heater; DoWork itself is invoked
				// without arguments.
				this.ScriptType.InvokeMember("__FH_Init__", this.BF | BindingFlags.InvokeMethod, null, this.ScriptObject, parameter);
				result = this.ScriptType.InvokeMember("DoWork", this.BF | BindingFlags.InvokeMethod, null, this.ScriptObject, null);
			}
			catch (Exception ex)
			{
				FHTrace.Write(ex);
				string sError = ".NET Script Heater\n\n";
				if (this.Notes.Length != 0)
					sError += this.Notes + "\n\n";
				// InvokeMember wraps an exception thrown inside the invoked method in a
				// TargetInvocationException, so the inner message is the script's own error text.
				if (ex.InnerException != null)
					sError += ex.InnerException.Message;
				else
					sError += ex.Message;
				this.RaiseFHMessageError(sError, ex);
				// After a failed call, base.DoWork is skipped and the output value keeps whatever
				// it held before.
				return;
			}
			finally
			{
				Config.ScriptCall = false;
			}

			//setting out value
			if (result != null)
			{
				// A null result leaves the output value and the output data type unchanged;
				// otherwise the runtime type of the result decides both.
				Type t = result.GetType();
				if (t == typeof(string))
				{
					this.m_DataTypeOUT = DataType.String;
					this.OutValues[pipe].Value = result;
					this.OutValues[pipe].DataType = DataType.String;
				}
				else if (t == typeof(bool))
				{
					this.m_DataTypeOUT = DataType.Boolean;
					this.OutValues[pipe].Value = result;
					this.OutValues[pipe].DataType = DataType.Boolean;
				}
				else if (t == typeof(int) || t == typeof(long) || t == typeof(short) ||
					t == typeof(System.Int32) || t == typeof(System.Int16) || t == typeof(char))
				{
					this.m_DataTypeOUT = DataType.Integer;
					// All the listed integral types are widened to Int64, so a returned char 'A'
					// becomes the integer 65.
					this.OutValues[pipe].Value = Convert.ToInt64(result);
					this.OutValues[pipe].DataType = DataType.Integer;
				}
				else if (t == typeof(decimal))
				{
					this.m_DataTypeOUT = DataType.Decimal;
					this.OutValues[pipe].Value = Convert.ToDecimal(result);
					this.OutValues[pipe].DataType = DataType.Decimal;
				}
				else if (t == typeof(double) || t == typeof(float) || t == typeof(System.Single))
				{
					this.m_DataTypeOUT = DataType.Double;
					this.OutValues[pipe].Value = Convert.ToDouble(result);
					this.OutValues[pipe].DataType = DataType.Double;
				}
				else if (t == typeof(System.DateTime))
				{
					this.m_DataTypeOUT = DataType.DateTime;
					this.OutValues[pipe].Value = result;
					this.OutValues[pipe].DataType = DataType.DateTime;
				}
				else if (t == typeof (Parameter))
				{
					// A returned Parameter is unwrapped and its inner value is typed through
					// DataTypeMapper, falling back to RAW when no mapping is found.
					result = ((Parameter) result).GetValue();
					DataType returnValue;
					if (DataTypeMapper.GetTelveRioDataType(result, out returnValue))
						this.m_DataTypeOUT = returnValue;
					else
						this.m_DataTypeOUT = DataType.RAW;
					this.OutValues[pipe].Value = result;
					this.OutValues[pipe].DataType = this.m_DataTypeOUT;

				}
				else
				{
					// Any other type, such as byte or an array, is passed through unchanged as
					// RAW.
					this.m_DataTypeOUT = DataType.RAW;
					this.OutValues[pipe].Value = result;
					this.OutValues[pipe].DataType = DataType.RAW;
				}
			}

			//standard code
			base.DoWork(pipe);
		}

		/// <summary>
		/// Tool tip
		/// </summary>
		public override string ToolTipText
		{
			get 
			{
				// The script text serves as the tool tip only when there are no notes and the
				// heater sits directly on a design page.
				if (this.Notes.Length == 0 && this.HeaterControl != null && this.HeaterControl.Parent.GetType() == typeof(Controls.FHDesignPage))
					return this.Script;
				return base.ToolTipText;
			}
		}

		/// <summary>
		/// Save xml
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(System.Xml.XmlNode node)
		{
			base.SaveXML(node);

			//saving standard parameter
			if (this.CurrentNode != null)
			{

				XmlNode xn = null;
				
				// The property getters fill in defaults, so the DLLs, Imports and Script nodes are
				// written with default text rather than empty text.
				xn = this.CreateNode("Compiler", this.Compiler);
				base.CurrentNode.AppendChild(xn);
				
				xn = this.CreateNode("DLLs", this.DLLs);
				base.CurrentNode.AppendChild(xn);

				xn = this.CreateNode("Imports", this.Imports);
				base.CurrentNode.AppendChild(xn);

				Crypt crypt = new Crypt();
				xn = this.CreateNode("Script", this.Script);
				base.CurrentNode.AppendChild(xn);
			}
		}

		/// <summary>
		/// Load xml
		/// </summary>
		/// <param name="node"></param>
		public override void LoadXML(System.Xml.XmlNode node)
		{
			base.LoadXML(node);

			if (this.CurrentNode == null)
				return;

			XmlNode xn = null;

			xn = this.CurrentNode.SelectSingleNode("Compiler");
			// Compiler is read first because the Imports and Script getters, used below as
			// fallback values, pick their language-specific defaults from it.
			this.Compiler = this.GetNodeValue(xn, "C#"); //default "C#"

			xn = this.CurrentNode.SelectSingleNode("DLLs");
			this.DLLs = this.GetNodeValue(xn, this.DLLs);

			xn = this.CurrentNode.SelectSingleNode("Imports");
			this.Imports = this.GetNodeValue(xn, this.Imports);

			xn = this.CurrentNode.SelectSingleNode("Script");
			// Going through the setter clears the compiled type whenever the loaded text differs
			// from the current script.
			this.Script = this.GetNodeValue(xn, this.Script);
		}

		/// <summary>
		/// Show property dialog
		/// </summary>
		/// <returns></returns>
		public override DialogResult ShowProperties()
		{
			DialogResult result;
			// Unlike the other heater dialogs, this one is not moved to the mouse position.
			frmDotNetScript frm = new frmDotNetScript();
			frm.Heater = this;
			result = frm.ShowDialog();

			Config.InvalidateDesignPanel();

			return result;
		}

		/// <summary>
		/// Reset
		/// </summary>
		/// <param name="InitNewRun"></param>
		/// <param name="RowFiltered"></param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset (InitNewRun, RowFiltered);

			if (InitNewRun)
			{
				// Compilation happens lazily, only at the start of a new run and only when no
				// compiled type is cached.
				if (this.ScriptType == null)
					this.CompileScripts();
				// A fresh script instance is created on every new run, so fields kept inside the
				// script last for one run. If compilation failed, the previous instance stays in
				// place.
				if (this.ScriptType != null)
					this.ScriptObject = this.ScriptType.InvokeMember("DynScriptHeater", this.BF | BindingFlags.CreateInstance, null, null, null);
			}
		}

		#endregion

		#region HSCRIPT MEMBERS

		/// <summary>
		/// Raises a new warning
		/// </summary>
		/// <param name="msg"></param>
		public void RaiseWarning(string msg)
		{
			// These wrappers are public so that code holding this heater, such as the script that
			// receives it through __FH_Init__, can raise messages.
			this.RaiseFHMessageWarning(msg);
		}

		/// <summary>
		/// Raises a new error
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="bStopExecution"></param>
		public void RaiseError(string msg, bool bStopExecution)
		{
			this.RaiseFHMessageError(msg, null, bStopExecution);
		}

		/// <summary>
		/// Set to -1 when a compile starts; after failed compiles it holds the first error's row,
		/// counted within the user script.
		/// </summary>
		private int m_nErrorRow =-1;
		public int ErrorRow
		{
			get {return this.m_nErrorRow;}
		}


		/// <summary>
		/// Returns true if all code lines are valid false if errors occure
		/// </summary>
		/// <returns></returns>
		public bool CheckSyntax()
		{
			// The new-run Reset may already compile when no type is cached; the explicit compile
			// that follows decides the result and refreshes ErrorRow.
			this.Reset(true, false);
			return this.CompileScripts();
		}

		#endregion

		#region PROPERTY METHODS

		private string m_DLLs = string.Empty;
		/// <summary>
		/// Gets or sets the dlls
		/// </summary>
		public string DLLs
		{
			get
			{
				// An empty reference list is never kept. It falls back to System.dll on first
				// read.
				if (this.m_DLLs.Length == 0)
					this.m_DLLs = HScript.StandardDLLs;
				return this.m_DLLs;
			}
			set
			{
				this.m_DLLs = value;
			}
		}

		private string m_Script_Old = string.Empty; //private script
		private string m_Script = string.Empty; //private script
		/// <summary>
		/// Gets or sets the script
		/// </summary>
		public string Script
		{
			get
			{
				// An empty script is replaced on read by a language-specific default text from the
				// resources, selected by the raw compiler field.
				if (this.m_Script == null || this.m_Script.Length == 0)
				{
					if (this.m_Compiler == "C#")
						this.m_Script = RM.GetString("HScript_1001");
					else
						this.m_Script = RM.GetString("HScript_1002");
				}
				return this.m_Script;
			}
			set
			{
				this.m_Script = value;
				// m_Script_Old keeps the last assigned text, so setting the same text again keeps
				// the compiled type and avoids a recompile.
				if (this.m_Script != this.m_Script_Old)
					this.ScriptType = null;
				this.m_Script_Old = this.m_Script;
			}
		}

		private string m_Compiler = "C#";
		/// <summary>
		/// Gets or sets the compiler type as string
		/// </summary>
		public string Compiler
		{
			get{return this.m_Compiler;}
			set{this.m_Compiler = value;}
		}

		public const string StandardDLLs = "System.dll";
		public const string m_StandardImportsCSharp = "using System;\r\nusing System.Text;\r\nusing System.IO;";
		public const string m_StandardImportsVB = "Imports System\r\nImports System.Text\r\nImports System.IO\r\nImports Microsoft.VisualBasic";

		/// <summary>
		/// Returns the standard import header
		/// </summary>
		private string StandardImportsCSharp
		{
			get
			{
				string additionalImports = HScript.m_StandardImportsCSharp;
				// The version check is a string comparison, not a numeric one; flows at or below
				// that string get two extra namespaces in their default imports.
				if (FlowObject != null && this.FlowObject.Version.CompareTo("2.2.1") <= 0)
				{
					// Backward compatibility to version 2.2.1 and below
					additionalImports += "\r\nusing System.Reflection;\r\nusing System.Text.RegularExpressions;";
				}
				return additionalImports;
			}
		}

		private string StandardImportsVB
		{
			get
			{
				string additionalImports = HScript.m_StandardImportsVB;
				if (FlowObject != null && this.FlowObject.Version.CompareTo("2.2.1") <= 0)
				{
					// Backward compatibility to version 2.2.1 and below
					additionalImports += "\r\nImports System.Reflection\r\nImports System.Text.RegularExpressions";
				}
				return additionalImports;
			}
		}

		private string m_Imports = string.Empty;
		public string Imports
		{
			get
			{
				// The default is chosen by the compiler at the time of the first read and then
				// kept, so changing Compiler afterwards does not switch the stored imports.
				if (this.m_Imports.Length == 0)
				{
					if (this.Compiler == "C#")
						this.m_Imports = this.StandardImportsCSharp;
					else
						this.m_Imports = this.StandardImportsVB;
				}
				return this.m_Imports;
			}
			set
			{
				this.m_Imports = value;
			}
		}

		#endregion

		#region PRIVATE METHODS


		/// <summary>
		/// Gets the binding flags
		/// </summary>
		private BindingFlags BF
		{
			// DeclaredOnly restricts reflection to members declared on the script class itself,
			// public or not, and excludes inherited ones.
			get{return System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;}
		}


		private object m_ScriptObject = null; // Script instance
		/// <summary>
		/// Gets or sets the script object
		/// </summary>
		/// <returns></returns>
		private object ScriptObject
		{
			get {return this.m_ScriptObject;}
			set {this.m_ScriptObject = value;}
		}

		private Type m_ScriptType = null; //the .NET Script Type
		/// <summary>
		/// Gets or sets the script type
		/// </summary>
		/// <returns></returns>
		private Type ScriptType
		{
			get {return this.m_ScriptType;}
			set {this.m_ScriptType = value;}
		}


		/// <summary>
		/// Creates the dynamic assembly
		/// </summary>
		/// <returns></returns>
		private bool CompileScripts()
		{
			// lineCounter becomes the number of lines placed before the user script, so compiler
			// line numbers can be turned into script rows. With the C# default imports, split on
			// newline into 3 entries, it is 12 + 3 = 15.
			int lineCounter = 0;
			this.m_nErrorRow = -1;

			//Get lines count of standard header
			if (this.Compiler == "C#")
				lineCounter = 12;
			else
				lineCounter = 9;

			//Add import pages
			char[] rowSep = new char[] { '\n' };
			string[] arrImports = this.Imports.Split(rowSep);
			if (arrImports != null && arrImports.Length != 0)
			{
				lineCounter += arrImports.Length;
			}
			
			Dictionary<string, string> providerOptions = new Dictionary<string, string>();
			providerOptions.Add("CompilerVersion", "v4.0");
			// The compiler string is passed as the CodeDom language name, and the provider is
			// asked for the v4.0 compiler.
			CodeDomProvider provider = CodeDomProvider.CreateProvider(this.Compiler, providerOptions);
			CompilerParameters parameter =  new CompilerParameters();

			parameter.GenerateInMemory = true;
			parameter.GenerateExecutable = false;
			parameter.IncludeDebugInformation = false;

			//Add Referenced Assemblies
			string[] arrDlls = this.DLLs.Split(rowSep);
			if (arrDlls != null && arrDlls.Length != 0)
			{
				foreach (string strDll in arrDlls)
				{
					string trimmedDll = strDll.Trim();
					// Entries are split on newline and trimmed, which strips a trailing carriage
					// return; blank entries are skipped.
					if (trimmedDll.Length != 0)
					{
						string currentDllInfo = Path.GetFileName(trimmedDll);
						// An entry holding a directory part raises a warning but is still added as
						// a reference.
						if (trimmedDll != currentDllInfo)
						{
							string msg = String.Format(RM.GetString("HScript_1003"), trimmedDll);
							this.RaiseFHMessageWarning(msg);
						}
						parameter.ReferencedAssemblies.Add(trimmedDll);
					}
				}
			}
			
			// The core assembly next to the application is always referenced, so script code can
			// use heater types such as HeaterValue and Parameter.
			parameter.ReferencedAssemblies.Add(System.IO.Path.Combine(Application.StartupPath, "TelveRio.Core.dll"));
			
			//Compile Code
			CompilerResults results = provider.CompileAssemblyFromSource(parameter, this.PerformScripts);
			
			//Check for errors
			if (results.Errors.Count != 0)
			{
				string errors = string.Empty;

				for (int i=0; i < results.Errors.Count; i++)
				{
					int nEdRow = (results.Errors[i].Line) - lineCounter;

					if (this.m_nErrorRow == -1)
						this.m_nErrorRow = nEdRow;

					if (Config.IsLanguageDE())
						errors += "Zeile " + nEdRow.ToString() + ": " + results.Errors[i].ErrorText + "\n";
					else
						errors += "Row " + nEdRow.ToString() + ": " + results.Errors[i].ErrorText + "\n";
				}
				this.RaiseFHMessageError(errors, null);
				return false;
			}
			else
			{
				// throwOnError is true, so a template that does not define this type name makes
				// the lookup throw.
				this.ScriptType = results.CompiledAssembly.GetType("TelveRio.Core.Heater.DynScriptHeater", true);
				return true;
			}
		}

		/// <summary>
		/// Returns the script code to needed to compile
		/// </summary>
		/// <returns></returns>
		private string PerformScripts
		{
			get
			{
				string SearchTemplate = string.Empty;
				string SearchImports = string.Empty;
				string ReplaceCode = string.Empty; 
				string Resource = string.Empty; 

				// Only the exact value "VB" selects the VB template; any other compiler value uses
				// the C# template and markers.
				if (this.Compiler == "VB")
				{
					SearchTemplate = "'CUSTOM SCRIPT";
					SearchImports = "'CUSTOM IMPORTS";
					ReplaceCode = this.Imports;
					Resource = "TelveRio.Core.Heater.Script.script.vb";
				}
				else
				{
					SearchTemplate = "//CUSTOM SCRIPT";
					SearchImports = "//CUSTOM IMPORTS";
					ReplaceCode = this.Imports;
					Resource = "TelveRio.Core.Heater.Script.script.cs";
				}
			
				//Script Read Stream on Resource
				string strScript = string.Empty;
				Stream streamScript;
				streamScript = this.GetType().Assembly.GetManifestResourceStream(Resource);
				// When the embedded template is not found, the source stays empty and the marker
				// replacements below have nothing to act on.
				if (streamScript != null)
				{
					long templateLength = streamScript.Length; 
					byte[] buffer = new byte[templateLength]; 
					streamScript.Read(buffer, 0, Convert.ToInt32(templateLength)); 
					streamScript.Close();

					// The whole resource is read into one buffer and decoded with the system
					// default encoding.
					strScript = System.Text.Encoding.Default.GetString(buffer);
				}

				//replace imports
				strScript = strScript.Replace(SearchImports, ReplaceCode);

				//Replace script
				strScript = strScript.Replace(SearchTemplate, this.Script);
				return strScript;
			}
		}

		#endregion
	}

	/// <summary>
	/// .NET Script Heater
	/// </summary>
	public class HCustomScript : HScript
	{
		/// <summary>
		/// "??" is the fallback short name, used whenever ShortName is set to null.
		/// </summary>
		private string m_ShortName = "??";
		private string m_TemplateScript = string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		public HCustomScript():base()
		{
			this.DisplayName = "CustomScript";
			this.Image = null;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="templateScriptFile"></param>
		public HCustomScript(string templateScriptFile): this()
		{
			this.TemplateScript = templateScriptFile;

			//load xml from template
			StringBuilder sb = new StringBuilder();
			// Blank lines and lines starting with '#' are dropped. The rest are joined without
			// separators before being decrypted into the heater XML.
			foreach (string row in File.ReadAllLines(this.TemplateScript, Encoding.UTF8))
			{
				if (row.Length == 0 || row.StartsWith("#"))
					continue;

				sb.Append(row);
			}
			Crypt crypt = new Crypt();
			string templateXML = crypt.Decrypt(sb.ToString(), false);

			// The heater's own XML document is swapped out while the template is loaded and
			// restored afterwards, so the template's nodes become the heater's settings without
			// replacing its document.
			XmlDocument backup = this.XML;
			this.XML = new XmlDocument();
			this.XML.LoadXml(templateXML);

			//loading xml from template
			XmlNode cs = this.XML.SelectSingleNode("heater");
			this.LoadXML(cs);

			this.XML = backup;
			// The path is assigned again because loading the template may overwrite TemplateScript
			// with the value stored inside it.
			this.TemplateScript = templateScriptFile;
		}

		/// <summary>
		/// Load xml
		/// </summary>
		/// <param name="node"></param>
		public override void LoadXML(System.Xml.XmlNode node)
		{
			// The base load runs first, so Compiler is already known when the back color is chosen
			// below.
			base.LoadXML(node);

			if (this.CurrentNode == null)
				return;

			//Load Back Color
			if (this.Compiler == "C#")
				this.BackColor = Color.Aqua;
			else
				this.BackColor = Color.Aquamarine;

			XmlNode xn = null;

			xn = this.CurrentNode.SelectSingleNode("DisplayName");
			this.DisplayName = this.GetNodeValueString(xn, this.DisplayName);

			xn = this.CurrentNode.SelectSingleNode("ShortName");
			this.ShortName = this.GetNodeValueString(xn, this.ShortName);

			xn = this.CurrentNode.SelectSingleNode("TemplateScript");
			this.TemplateScript = this.GetNodeValueString(xn, this.TemplateScript);
		}

		/// <summary>
		/// SAve xml
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(System.Xml.XmlNode node)
		{
			base.SaveXML (node);

			if (this.CurrentNode != null)
			{
				XmlNode xn = null;

				xn = this.CreateNode("DisplayName", this.DisplayName);
				base.CurrentNode.AppendChild(xn);

				xn = this.CreateNode("ShortName", this.ShortName);
				base.CurrentNode.AppendChild(xn);

				xn = this.CreateNode("TemplateScript", this.TemplateScript);
				base.CurrentNode.AppendChild(xn);
			}
		}

		/// <summary>
		/// Gets or sets the display name
		/// </summary>
		public new string DisplayName
		{
			get {return base.DisplayName;}
			set {base.DisplayName = value;}
		}

		/// <summary>
		/// Gets or sets the short name
		/// </summary>
		public string ShortName
		{
			get {return this.m_ShortName;}
			set 
			{
				this.m_ShortName = value;

				// Example: setting "Abc" keeps "Ab"; null becomes "??".
				if (this.m_ShortName == null)
					this.m_ShortName = "??";

				if (this.m_ShortName.Length > 2)
					this.m_ShortName  = this.m_ShortName.Substring(0, 2);
			}
		}

		/// <summary>
		/// Gets or template script name
		/// </summary>
		public string TemplateScript
		{
			get {return this.m_TemplateScript;}
			set {this.m_TemplateScript = value;}
		}
	}
}
