// Stand-in for the TelveRio.Online service client, which is not part of this source.
// It only computes the machine keys that the licence code compares; it asks no server and never
// makes a licence valid.
using System;
using System.Security.Cryptography;
using System.Text;

namespace TelveRio.Online
{
	public class ServiceCaller
	{
		/// <summary>Key of this user on this machine.</summary>
		public string GetUniqueKey()
		{
			return Hash(Environment.MachineName + "|" + Environment.UserDomainName + "|" + Environment.UserName);
		}

		/// <summary>Key of this machine, the same for every user.</summary>
		public string GetUniqueKeyForLocalMachine()
		{
			return Hash(Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.Platform);
		}

		private static string Hash(string text)
		{
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToUpperInvariant()));
				return BitConverter.ToString(hash, 0, 16).Replace("-", "");
			}
		}
	}
}
