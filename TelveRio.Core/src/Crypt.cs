namespace TelveRio.Core
{
	using System;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Summary description for Crypt.
	/// </summary>
	public class Crypt
	{
		/// <summary>
		/// Rebuilt from scratch on every read of Key, so it only holds the eight bytes produced by
		/// the latest read.
		/// </summary>
		private byte[] encryptionKey;

		/// <summary>
		/// Text whose characters at fixed positions become key bytes. The keyed overloads replace
		/// it during a call, and its length sets how far a caller key is repeated. Key reads
		/// positions up to 95, so this text has to be longer than that.
		/// </summary>
		private string encryptionKeys = "PLACEHOLDER-KEY-MATERIAL-PLACEHOLDER-KEY-MATERIAL-PLACEHOLDER-KEY-MATERIAL-PLACEHOLDER-KEY-MATERIAL-PLACEHOLDER-KEY-MATERIAL-";
		private byte[] IV;
		private string fhVersion = string.Empty;

		/// <summary>
		/// One generator per instance, used by RandomSequence for the wrap characters.
		/// </summary>
		private Random ran = new Random();

		#region Constructor

		public Crypt()
		{
			fhVersion = "4.3.8";
		}

		public Crypt(string version)
		{
			fhVersion = version;
		}

		#endregion Constructor

		#region Decrypt

		/// <summary>
		/// Decrypt
		/// </summary>
		/// <param name="stringToDecrypt"></param>
		/// <param name="key"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public string Decrypt(string stringToDecrypt, string key, bool password = false)
		{
			// The default key text is saved so it can be restored afterwards. The inner Decrypt
			// catches every Exception, so the restore line is reached once that call starts.
			string tmpKey = encryptionKeys;

			if (key == null || key.Length == 0)
			{
				// Thrown before any state changes and outside any try block, so unlike failures
				// inside the inner Decrypt it reaches the caller.
				throw(new System.ArgumentException("Decrypt(), key cannot by a zero length"));
			}

			encryptionKeys = key;
			// Repeats the caller key until it is at least as long as the default text, so the
			// fixed positions read by Key stay in range. Example: key "abc" with a 10-character
			// default becomes "abcabcabcabc" (12 characters).
			while (encryptionKeys.Length < tmpKey.Length)
			{
				encryptionKeys = encryptionKeys + key;
			}

			string s = Decrypt(stringToDecrypt, password);

			encryptionKeys = tmpKey;

			return s;
		}

		/// <summary>
		/// Decrypt
		/// </summary>
		/// <param name="stringToDecrypt"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public string Decrypt(string stringToDecrypt, bool password = false)
		{
			try
			{
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();

				byte[] inputByteArray = Convert.FromBase64String(stringToDecrypt);
				// The positions used for the key depend on Config.CheckLHelper() at the moment of
				// the call. Encrypt and Decrypt must see the same result for a value to
				// round-trip.
				des.Key = Key;
				des.Mode = System.Security.Cryptography.CipherMode.ECB;
				// With zero padding the last 8-byte block is filled with NUL bytes, and these
				// remain in the decrypted text until removed below.
				des.Padding = PaddingMode.Zeros;
				System.Security.Cryptography.ICryptoTransform desdecrypt = des.CreateDecryptor();
				string outstr = System.Text.Encoding.UTF8.GetString(desdecrypt.TransformFinalBlock(inputByteArray, 0, inputByteArray.Length));
				// Removes every NUL character, including any that were part of the original text.
				outstr = outstr.Replace("\0", "");
				if (password && fhVersion.CompareTo("4.0.1.2") > 0)
				{
					// Drops the single random character that Encrypt added at each end, so
					// "XsecretY" becomes "secret". Text shorter than two characters makes
					// Substring throw, and the catch turns that into an empty result.
					outstr = outstr.Substring(1, outstr.Length - 2);
				}
				return outstr;
			}
			catch (Exception exc)
			{
				// Bad Base64, a key position out of range or a failing transform all end here. An
				// empty return therefore looks the same as an empty plaintext.
				FHTrace.Write(exc);
			}
			return string.Empty;
		}

		#endregion Decrypt


		#region Encrypt

		/// <summary>
		/// Encrypt
		/// </summary>
		/// <param name="stringToEncrypt"></param>
		/// <param name="key"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public string Encrypt(string stringToEncrypt, string key, bool password = false)
		{
			// Same save, repeat and restore steps as the keyed Decrypt. Both must build the same
			// repeated text from the same key for ciphertext to decrypt.
			string tmpKey = encryptionKeys;

			encryptionKeys = key;

			while (encryptionKeys.Length < tmpKey.Length)
			{
				encryptionKeys = encryptionKeys + key;
			}

			string s = Encrypt(stringToEncrypt, password);

			encryptionKeys = tmpKey;
			return s;
		}

		/// <summary>
		/// Encrypt
		/// </summary>
		/// <param name="stringToEncrypt"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public string Encrypt(string stringToEncrypt, bool password = false)
		{
			try
			{
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
				// Uses the same version test as Decrypt. "secret" becomes, for example,
				// "XsecretY", so encrypting one password twice can give different ciphertexts.
				if (password && fhVersion.CompareTo("4.0.1.2") > 0)
				{
					stringToEncrypt = (RandomSequence(1) + (stringToEncrypt + RandomSequence(1)));
				}

				des.Key = Key;
				des.Mode = System.Security.Cryptography.CipherMode.ECB;
				des.Padding = PaddingMode.Zeros;
				System.Security.Cryptography.ICryptoTransform desencrypt = des.CreateEncryptor();

				// The text is encrypted as UTF-8 bytes; Decrypt reads the result back as UTF-8.
				byte[] outBytes = System.Text.Encoding.UTF8.GetBytes(stringToEncrypt);

				return Convert.ToBase64String(desencrypt.TransformFinalBlock(outBytes, 0, outBytes.Length));
			}
			catch (Exception exc)
			{
				FHTrace.Write(exc);
			}

			return string.Empty;
		}

		/// <summary>
		/// Random Seq
		/// </summary>
		/// <param name="length"></param>
		/// <returns></returns>
		private string RandomSequence(int length)
		{
			string randoms = string.Empty;
			// Adds one character per pass until the requested length is reached; a length of zero
			// or less returns an empty string.
			while (randoms.Length < length)
			{
				char random;
				// Next(1, 4) returns 1, 2 or 3 because the upper bound is exclusive. Each case
				// picks a digit, a lowercase letter or an uppercase letter, and the "+ 1" puts the
				// last character of each range in reach.
				switch (ran.Next(1, 4))
				{
					case 1:
						random = Convert.ToChar(ran.Next(Convert.ToInt32('0'), Convert.ToInt32('9') + 1));
						randoms += random.ToString();
						break;
					case 2:
						random = Convert.ToChar(ran.Next(Convert.ToInt32('a'), Convert.ToInt32('z') + 1));
						randoms += random.ToString();
						break;
					case 3:
						random = Convert.ToChar(ran.Next(Convert.ToInt32('A'), Convert.ToInt32('Z') + 1));
						randoms += random.ToString();
						break;
				}
			}
			return randoms;
		}
		#endregion Encrypt

		#region Properties

		/// <summary>
		/// Key
		/// </summary>
		private byte[] Key
		{
			get
			{
				// The branch chooses one of two fixed position sets. A position past the end of
				// the text throws IndexOutOfRangeException, and a character above 255 makes
				// Convert.ToByte throw OverflowException; Encrypt and Decrypt catch both.
				if (!Config.CheckLHelper())
				{
					encryptionKey = new byte[8];

					encryptionKey[1] = Convert.ToByte(encryptionKeys[2]);  //2
					encryptionKey[7] = Convert.ToByte(encryptionKeys[1]);   //1
					encryptionKey[2] = Convert.ToByte(encryptionKeys[41]);
					encryptionKey[0] = Convert.ToByte(encryptionKeys[31]);
					encryptionKey[3] = Convert.ToByte(encryptionKeys[18]);
					encryptionKey[4] = Convert.ToByte(encryptionKeys[2]);  //2
					encryptionKey[6] = Convert.ToByte(encryptionKeys[37]);   //37
					encryptionKey[5] = Convert.ToByte(encryptionKeys[7]);  //7
				}
				else
				{
					encryptionKey = new byte[8];
					encryptionKey[0] = Convert.ToByte(encryptionKeys[16]);  //16
					encryptionKey[1] = Convert.ToByte(encryptionKeys[71]); //71
					encryptionKey[2] = Convert.ToByte(encryptionKeys[6]);   //6
					encryptionKey[3] = Convert.ToByte(encryptionKeys[34]);  //34	
					encryptionKey[4] = Convert.ToByte(encryptionKeys[27]);  //27
					encryptionKey[5] = Convert.ToByte(encryptionKeys[82]);  //82	
					encryptionKey[6] = Convert.ToByte(encryptionKeys[49]);  //49
					encryptionKey[7] = Convert.ToByte(encryptionKeys[95]);  //95
				}
				return encryptionKey;
			}
		}


		/// <summary>
		/// IV
		/// </summary>
		private byte[] VetorFirst
		{
			get
			{
				// Copies characters from fixed positions into a new 64-byte array, stores it in
				// the IV field and returns it. The highest position read is 97.
				IV = new byte[64];
				IV[0] = Convert.ToByte(encryptionKeys[67]);   //67
				IV[1] = Convert.ToByte(encryptionKeys[91]);   //91
				IV[2] = Convert.ToByte(encryptionKeys[26]);   //26
				IV[3] = Convert.ToByte(encryptionKeys[2]);    //2
				IV[4] = Convert.ToByte(encryptionKeys[7]);    //7
				IV[5] = Convert.ToByte(encryptionKeys[22]);   //22
				IV[6] = Convert.ToByte(encryptionKeys[33]);   //33
				IV[7] = Convert.ToByte(encryptionKeys[15]);   //15
				IV[8] = Convert.ToByte(encryptionKeys[3]);    //3
				IV[9] = Convert.ToByte(encryptionKeys[42]);   //42
				IV[10] = Convert.ToByte(encryptionKeys[49]);   //49
				IV[11] = Convert.ToByte(encryptionKeys[3]);    //3
				IV[12] = Convert.ToByte(encryptionKeys[7]);    //7
				IV[13] = Convert.ToByte(encryptionKeys[21]);   //21
				IV[14] = Convert.ToByte(encryptionKeys[17]);   //17
				IV[15] = Convert.ToByte(encryptionKeys[14]);   //14
				IV[16] = Convert.ToByte(encryptionKeys[1]);   //1
				IV[17] = Convert.ToByte(encryptionKeys[19]);   //19
				IV[18] = Convert.ToByte(encryptionKeys[39]);   //39
				IV[19] = Convert.ToByte(encryptionKeys[31]);   //31
				IV[20] = Convert.ToByte(encryptionKeys[12]);    //12
				IV[21] = Convert.ToByte(encryptionKeys[27]);    //27
				IV[22] = Convert.ToByte(encryptionKeys[7]);     //7
				IV[23] = Convert.ToByte(encryptionKeys[84]);    //84
				IV[24] = Convert.ToByte(encryptionKeys[29]);     //29
				IV[25] = Convert.ToByte(encryptionKeys[35]);     //35
				IV[26] = Convert.ToByte(encryptionKeys[6]);    //6
				IV[27] = Convert.ToByte(encryptionKeys[41]);   //41
				IV[28] = Convert.ToByte(encryptionKeys[14]);   //14
				IV[29] = Convert.ToByte(encryptionKeys[49]);   //49
				IV[30] = Convert.ToByte(encryptionKeys[27]);    //27
				IV[31] = Convert.ToByte(encryptionKeys[18]);    //18
				IV[32] = Convert.ToByte(encryptionKeys[86]);    //86
				IV[33] = Convert.ToByte(encryptionKeys[11]);    //11
				IV[34] = Convert.ToByte(encryptionKeys[26]);    //26
				IV[35] = Convert.ToByte(encryptionKeys[2]);    //2
				IV[36] = Convert.ToByte(encryptionKeys[7]);   //7
				IV[37] = Convert.ToByte(encryptionKeys[22]);   //22
				IV[37] = Convert.ToByte(encryptionKeys[33]);   //33
				IV[39] = Convert.ToByte(encryptionKeys[15]);   //15
				IV[40] = Convert.ToByte(encryptionKeys[3]);    //3
				IV[41] = Convert.ToByte(encryptionKeys[42]);   //42
				IV[42] = Convert.ToByte(encryptionKeys[49]);   //49
				IV[43] = Convert.ToByte(encryptionKeys[39]);   //39
				IV[44] = Convert.ToByte(encryptionKeys[87]);   //87
				IV[45] = Convert.ToByte(encryptionKeys[21]);   //21
				IV[46] = Convert.ToByte(encryptionKeys[17]);   //17
				IV[47] = Convert.ToByte(encryptionKeys[14]);   //14
				IV[48] = Convert.ToByte(encryptionKeys[31]);   //31
				IV[49] = Convert.ToByte(encryptionKeys[19]);   //19
				IV[50] = Convert.ToByte(encryptionKeys[39]);   //39
				IV[51] = Convert.ToByte(encryptionKeys[31]);    //31
				IV[52] = Convert.ToByte(encryptionKeys[12]);    //12
				IV[53] = Convert.ToByte(encryptionKeys[73]);     //73
				IV[54] = Convert.ToByte(encryptionKeys[75]);     //75
				IV[55] = Convert.ToByte(encryptionKeys[43]);    //43
				IV[56] = Convert.ToByte(encryptionKeys[2]);    //2
				IV[57] = Convert.ToByte(encryptionKeys[39]);   //39
				IV[58] = Convert.ToByte(encryptionKeys[62]);   //62
				IV[59] = Convert.ToByte(encryptionKeys[4]);   //4
				IV[60] = Convert.ToByte(encryptionKeys[1]);    //1
				IV[61] = Convert.ToByte(encryptionKeys[59]);   //59
				IV[62] = Convert.ToByte(encryptionKeys[97]);   //97
				IV[63] = Convert.ToByte(encryptionKeys[78]);    //78
				return IV;
			}
		}

		#endregion Properties
	}
}
