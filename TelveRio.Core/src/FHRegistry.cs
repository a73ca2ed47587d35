/*
 * Reads and writes settings under one registry path built from a base key and an optional sub key,
 * in HKEY_LOCAL_MACHINE for machine settings and HKEY_CURRENT_USER for user settings. The
 * constructors choose between a client base key and a server base key and can set the sub key;
 * RegKey joins the two, and every access goes through it. The typed getters all call GetValue or
 * GetUserValue, then convert the result and fall back to the caller's default. Booleans are stored
 * as 0 or 1 and read back through the int getters. GetValue, the setters and the delete calls
 * trace exceptions through FHTrace, while GetUserValue and GetUserValuesNames let them propagate.
 */
using System;
using Microsoft.Win32;
namespace TelveRio.Core
{
	public class FHRegistry
	{
		private string m_RegSubKey = string.Empty;
		/// <summary>
		/// Base path, replaced by the server path when a constructor gets bServer true, or by any
		/// value assigned to RegKey.
		/// </summary>
		private string m_RegBaseKey = @"Software\TelveRio GmbH\TelveRio V4";
    
		public FHRegistry()
		{	
		}
		public FHRegistry(bool bServer)
		{
			if (bServer)
				m_RegBaseKey = @"Software\TelveRio GmbH\TelveRio Server V4";
		}
		public FHRegistry(bool bServer, string regsubkey)
		{
			if (bServer)
				m_RegBaseKey = @"Software\TelveRio GmbH\TelveRio Server V4";
			m_RegSubKey = regsubkey;
		}
		public FHRegistry(string regsubkey)
		{
			m_RegSubKey = regsubkey;
		}

		public string RegSubKey
		{
			get {return m_RegSubKey;}
			set {m_RegSubKey = value;}
		}
		/// <summary>
		/// Path used for every access: with sub key "X" it is the base key, a backslash and "X";
		/// with an empty sub key it is the base key alone. The setter replaces only the base key,
		/// so the sub key is still appended afterwards.
		/// </summary>
		public string RegKey
		{
			get {
				if (m_RegSubKey.Length == 0)
					return m_RegBaseKey;
				return m_RegBaseKey + @"\" + m_RegSubKey;
			}
			set {m_RegBaseKey = value;}
		}
		
		/// <summary>
		/// Reads from HKLM and, if the key is missing in the default view, retries in the other
		/// registry view (the 64-bit view when Config.Is64Bit is false, the 32-bit view otherwise).
		/// Returns defaultvalue when the key is absent in both views or the value is absent, but
		/// returns null when an exception reaches the outer handler.
		/// </summary>
		public object GetValue(string name, object defaultvalue)
		{
			try
			{
				RegistryKey rk = Registry.LocalMachine.OpenSubKey(this.RegKey); 
				if (rk == null)
				{
					try
					{
						RegistryKey hklm=null;
						// x64 -> read different registry base
						if (!Config.Is64Bit())
							hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
						else
							hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
						if (hklm != null)
							rk = hklm.OpenSubKey(this.RegKey);	
					}
					catch(Exception ex)
					{
						FHTrace.Write(ex);
					}
					if (rk == null)
						return defaultvalue;
				}
				return rk.GetValue(name, defaultvalue); 
			}
			catch(Exception ex)
			{
				FHTrace.Write(ex);
			}
			return null;
		}
		public void SetValue(string name, object value)
		{
			try
			{
				// Booleans become 0 or 1 so they round-trip through GetValueInt and
				// GetValueBoolean.
				if (value is bool)
					value = Convert.ToInt32(value);
				// Opened writable; a missing key is created, which needs write access to HKLM, and
				// without it the exception is only traced.
				RegistryKey rk = Registry.LocalMachine.OpenSubKey(this.RegKey, true); 
				if (rk == null) 
					rk = Registry.LocalMachine.CreateSubKey(this.RegKey);
				if (rk != null)
					rk.SetValue(name, value); 
			}
			catch(Exception ex)
			{
				FHTrace.Write(ex);
			}
		}
		
		public string GetValueString(string name, string defaultvalue)
		{
			object o = this.GetValue(name, defaultvalue);
			if (o != null) 
				return o.ToString();
			return defaultvalue;
		}
		
		/// <summary>
		/// A registry DWORD comes back as int and is returned directly; anything else, such as the
		/// string "42", is parsed, and unparsable text yields the default.
		/// </summary>
		public int GetValueInt(string name, int defaultvalue)
		{
			object o = this.GetValue(name, defaultvalue);
			if (o != null) 
			{
				if (o.GetType() == typeof(int))
					return Convert.ToInt32(o);
				string s = o.ToString();
				int result;
				if (int.TryParse(s, out result))
					return result;
			}
			return defaultvalue;
		}
		
		/// <summary>
		/// A DWORD value arrives as int, not long, so it takes the parse path: 7 becomes "7" and
		/// then 7L.
		/// </summary>
		public long GetValueLong(string name, long defaultvalue)
		{
			object o = this.GetValue(name, defaultvalue);
			if (o != null) 
			{
				if (o.GetType() == typeof(long))
					return Convert.ToInt64(o);
				string s = o.ToString();
				long result;
				if (long.TryParse(s, out result))
					return result;
			}
			return defaultvalue;
		}

		/// <summary>
		/// The default goes in as 0 or 1, and any nonzero stored number reads as true, so a stored
		/// 2 gives true.
		/// </summary>
		public bool GetValueBoolean(string name, bool defaultvalue)
		{
			return Convert.ToBoolean(this.GetValueInt(name, Convert.ToInt32(defaultvalue)));
		}
		
		/// <summary>
		/// A value found in HKLM takes precedence over the user's own; otherwise the HKCU key is
		/// read and, if missing, created as a side effect. Unlike GetValue, there is no exception
		/// handler here.
		/// </summary>
		public object GetUserValue(string name, object defaultvalue)
		{
			RegistryKey rk;
			object o = null;
			// On a server, the user-registry is collected from HKLM.
			if (Config.IsServer)
			{
				rk = Registry.LocalMachine.OpenSubKey(this.RegKey); 
				if (rk != null) 
				{
					o = rk.GetValue(name, null);
					if (o != null)
						return o;
				}
			}
			rk = Registry.CurrentUser.OpenSubKey(this.RegKey); 
			if (rk == null) 
				rk = Registry.CurrentUser.CreateSubKey(this.RegKey);
			if (rk != null) 
			{
				o = rk.GetValue(name, defaultvalue);
				if (o != null)
					return o;
				return defaultvalue;
			}
			return defaultvalue;
		}
		
		public void SetUserValue(string name, object value)
		{
			try
			{
				// Same bool-to-int rule as SetValue, so user flags read back through
				// GetUserValueBoolean.
				if (value is bool)
					value = Convert.ToInt32(value);
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(this.RegKey, true); 
				if (rk == null) 
					rk = Registry.CurrentUser.CreateSubKey(this.RegKey);
				rk.SetValue(name, value); 
			}
			catch(Exception ex)
			{
				FHTrace.Write(ex);
			}
		}
		
		public string GetUserValueString(string name, string defaultvalue)
		{
			object o = this.GetUserValue(name, defaultvalue);
			if (o != null) 
				return o.ToString();
			return defaultvalue;
		}
		
		public int GetUserValueInt(string name, int defaultvalue)
		{
			object o = this.GetUserValue(name, defaultvalue);
			if (o != null) 
			{
				if (o.GetType() == typeof(int))
					return Convert.ToInt32(o);
				string s = o.ToString();
				int result;
				if (int.TryParse(s, out result))
					return result;
			}
			return defaultvalue;
		}
		
		public long GetUserValueLong(string name, long defaultvalue)
		{
			object o = this.GetUserValue(name, defaultvalue);
			if (o != null) 
			{
				if (o.GetType() == typeof(long))
					return Convert.ToInt64(o);
				string s = o.ToString();
				long result;
				if (long.TryParse(s, out result))
					return result;
			}
			return defaultvalue;
		}
		
		public bool GetUserValueBoolean(string name, bool defaultvalue)
		{
			return Convert.ToBoolean(this.GetUserValueInt(name, Convert.ToInt32(defaultvalue)));
		}
		
		/// <summary>
		/// Creates the HKCU key when it is missing, so a fresh user gets an empty array instead of
		/// a null key.
		/// </summary>
		public string[] GetUserValuesNames()
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(this.RegKey); 
			if (rk == null) 
				rk = Registry.CurrentUser.CreateSubKey(this.RegKey);
			return rk.GetValueNames();
		}
		
		public void DeleteUserValue(string name)
		{
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(this.RegKey, true); 
			if (rk != null) 
			{
				// Deletes only when the value exists, so a missing name is a silent no-op.
				if (rk.GetValue(name, null) != null)
				{
					try 
					{
						rk.DeleteValue(name);
					}
					catch(Exception ex)
					{
						FHTrace.Write(ex);
					}
				}
			}
		}
		
		public void DeleteUserKey(string subkey)
		{
			try
			{
				// Removes the named sub key and everything below it; a missing key or denied
				// access only ends up in the trace.
				Registry.CurrentUser.DeleteSubKeyTree(this.RegKey + @"\" + subkey);
			}
			catch(Exception ex)
			{
				FHTrace.Write(ex);
			}
		}
	}
}
