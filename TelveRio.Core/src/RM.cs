/*
 * Looks up localized strings from the assembly's embedded resources, in German when
 * Config.IsLanguageDE is set and in the current UI culture otherwise, then applies string.Format
 * with any arguments given.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;

namespace TelveRio.Core
{
	public class RM
	{
		static ResourceManager resourceManager = null;
		static List<string> list = new List<string>();
		
		public static string GetString(string key, params Object[] args)
		{
			if (resourceManager == null)
			{
				// Created on the first call and shared by all later calls.
				resourceManager = new System.Resources.ResourceManager("TelveRio.Core.Properties.Resources", Assembly.GetAssembly(typeof(RM)));
			}
			string ret = string.Empty;
			if (!Config.IsLanguageDE())
				ret = resourceManager.GetString(key);
			else
				ret = resourceManager.GetString(key, new CultureInfo("DE"));
			if (ret == null || ret.Length == 0)
			{
				// A missing or empty entry returns a placeholder carrying the key. Each key is
				// reported only once per process, with a message box normally and console output
				// for batch runs.
				ret = "ResourceString:" + key;
				if (!list.Contains(key))
				{
					list.Add(key);
					string msg = string.Format("ResourceString [{0}] not found. Please contact us, we will fix the problem quickly!", key);
					
					if (!Config.BatchCall)
						System.Windows.Forms.MessageBox.Show(msg, Config.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					else
						System.Console.WriteLine(msg);
				}
			}
			if (ret != null && ret.Length != 0)
				if (args != null && args.Length != 0)
				{
					try
					{
						// On a format error the error is traced and the unformatted string is
						// returned.
						ret = string.Format(ret, args);	
					}
					catch(System.Exception ex)
					{
						TelveRio.Core.FHTrace.Write(ex);
					}
				}
			return ret;
		}
	}
}
