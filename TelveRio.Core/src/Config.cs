using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core
{
	/// <summary>
	/// Settings of the running program and the references the designer shares with the library.
	/// </summary>
	public static class Config
	{
		public static string AppName = "TelveRio";

		/// <summary>Started from a batch or library call: messages go to the console, no message boxes.</summary>
		public static bool BatchCall;
		/// <summary>Started as the designer.</summary>
		public static bool DesignerCall;
		/// <summary>A script heater is running.</summary>
		public static bool ScriptCall;
		public static bool IsServer;
		public static bool IsStartProcess;
		public static bool RuntimeStart;
		public static bool LoadedDefinition;
		public static bool BinsIchImDebugMode;
		public static bool HideDirectionArrows;
		public static bool StoreDefinitionUnencrypted;
		public static bool RaiseWarningDifferentArchitecture = true;
		/// <summary>Grid of the design page in pixels; 0 places heaters freely.</summary>
		public static int SnapHeaterToGrid = 5;
		public static string StartUpPath = AppDomain.CurrentDomain.BaseDirectory;
		public static DateTime AllowUpdatesTill = DateTime.MinValue;
		public static string LHelper = string.Empty;

		/// <summary>The main window of the designer; owner of the result windows.</summary>
		public static Form Designer;
		public static FHDesignPanel FHDesignPanel;
		/// <summary>Layer of the page shown on the design surface.</summary>
		public static Guid ActiveLayer = Guid.Empty;
		public static List<Form> ResultWindows = new List<Form>();
		/// <summary>The definition that is open or running.</summary>
		public static Flow Flow;

		public static Parameters Parameters
		{
			get { return Flow.Parameters; }
		}

		public static RunProperties RunProperties
		{
			get { return Flow.RunProperties; }
		}

		public static Pipes Pipes
		{
			get { return Flow.Pipes; }
		}

		public static Definition DefinitionRead
		{
			get { return Flow.DefinitionRead; }
		}

		public static Definition DefinitionWrite
		{
			get { return Flow.DefinitionWrite; }
		}

		/// <summary>Date of this version: the build of this library.</summary>
		public static DateTime VersionDate
		{
			get { return File.GetLastWriteTime(typeof(Config).Assembly.Location).Date; }
		}

		/// <summary>
		/// The licence helper key is not part of this source: without it the check answers false.
		/// </summary>
		public static bool CheckLHelper()
		{
			return false;
		}

		public static bool IsLanguageDE()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de";
		}

		public static bool Is32Bit()
		{
			return IntPtr.Size == 4;
		}

		public static bool Is64Bit()
		{
			return IntPtr.Size == 8;
		}

		public static bool IsFramework48Installed()
		{
			return Environment.Version >= new Version(4, 0, 30319, 42000);
		}

		/// <summary>A new name in the temp folder; without extension when asked.</summary>
		public static string GetTempFileName(bool withoutExtension = false)
		{
			string name = Path.Combine(Path.GetTempPath(), AppName + "_" + Guid.NewGuid().ToString("N"));
			return withoutExtension ? name : name + ".tmp";
		}

		public static string ParameterEnCrypt(string value)
		{
			return new Crypt().Encrypt(value, true);
		}

		public static string ParameterDeCrypt(string value)
		{
			return new Crypt().Decrypt(value, true);
		}

		public static string GetUserDomain()
		{
			return (Environment.UserDomainName + "\\" + Environment.UserName).ToUpper();
		}

		public static string GetUserDomainKey()
		{
			return new Crypt().Encrypt(GetUserDomain()).Replace("=", "");
		}

		/// <summary>The designer shows no splash screen, so there is nothing to wait for.</summary>
		public static void WaitForSplashScreen()
		{
			Application.DoEvents();
		}

		/// <summary>Opens the help topic from the Help folder beside the program, where it is installed.</summary>
		public static void ShowSite(int helpFile)
		{
			string file = Path.Combine(Path.Combine(StartUpPath, "Help"), helpFile + ".htm");
			if (File.Exists(file))
			{
				Process.Start(file);
			}
		}

		public static Bitmap LoadBitmapResource(string name)
		{
			Stream stream = typeof(Config).Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps." + name);
			return stream == null ? null : new Bitmap(stream);
		}

		public static void InvalidateDesignPanel()
		{
			if (FHDesignPanel != null)
			{
				FHDesignPanel.Invalidate(true);
			}
		}

		/// <summary>Redraws the designer window, so that its field trees show the pipes of the active layer.</summary>
		public static void InvalidateDesigner()
		{
			if (Designer != null)
			{
				Designer.Invalidate(true);
			}
		}

		/// <summary>Field names and types are shown from the fields themselves: the designer only redraws.</summary>
		public static void ResetFieldCache()
		{
			InvalidateDesigner();
		}
	}
}
