/*
 * Hashes all inputs of a row together and outputs the digest as a hexadecimal string. DoWork turns
 * each non-null input into bytes: byte arrays stay as they are, and everything else goes through
 * its string form and Codepage. It joins the bytes in input order and passes them to the Calc
 * method for UseHashFunction. The HashAlgorithm object is created on first use and kept in m_Hash
 * until Reset starts a new run. SaveXML and LoadXML persist the function, the codepage and the
 * letter case.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Cryptographic hash algorithms.
    /// </summary>
    public class HHash : BaseCommonHeaters
    {
        /// <summary>
        /// SaveXML writes the member name, so saved settings refer to these names rather than to
        /// the numbers.
        /// </summary>
        public enum HashFunction
        {
            MD5 = 0,
            SHA1 = 1,
            SHA256 = 2,
            SHA384 = 3,
            SHA512 = 4,
        }

        /// <summary>
        /// Not initialised, so the default is MD5 (0).
        /// </summary>
        private HashFunction m_UseHash;
        /// <summary>
        /// Cached algorithm instance shared by all DoWork calls of a run; whichever Calc method
        /// runs first creates it, and Reset with InitNewRun sets it back to null.
        /// </summary>
        private HashAlgorithm m_Hash;
        /// <summary>
        /// Chooses "X2" or "x2" formatting for each hash byte.
        /// </summary>
        private bool m_UpperCase = true;
        private int m_Codepage = Encoding.Default.CodePage;

        public HHash()
        {
            m_DisplayName = "Hash";
            m_InValuesCount = -1;
            m_MultiIN = true;
            m_Image = LoadBitmapResource("Hash.bmp");
        }

        /// <summary>
        /// The heater process work
        /// </summary>
        /// <param name="pipe"></param>
        public override void DoWork(Pipe pipe)
        {
            // output value
            HeaterValue ret = OutValues[pipe];
            if (InValues.Count > 0)
            {
                // Two passes: first collect the byte arrays and their total length, then copy them
                // into one buffer.
                int lenAll = 0;
                List<byte[]> list = new List<byte[]>();
                for (int i = 0; i < InValues.Count; i++)
                {
                    object val = InValues[i].GetValue();
                    // Null inputs are skipped and add nothing to the hashed data.
                    if (val != null)
                    {
                        // byte array or string?
                        if (val is byte[])
                            list.Add((byte[])val);
                        else
                        {
                            // convert string to byte array
                            string str = InValues[i].GetString().ToString();
                            // Strings go through the configured codepage, so the same text hashes
                            // differently under codepages that encode it to different bytes.
                            list.Add(Encoding.GetEncoding(Codepage).GetBytes(str));
                        }
                        // lenAll sums the byte lengths so that one buffer of exact size can be
                        // filled below.
                        lenAll += list[list.Count - 1].Length;
                    }
                }

                // concat all together
                int Snips = 0;
                // Example: under a single-byte codepage, inputs "ab" and "c" give the same 3-byte
                // buffer as a single input "abc", so both hash alike; input boundaries are not
                // marked.
                byte[] data = new byte[lenAll];
                for (int j = 0; j < list.Count; j++)
                {
                    // Snips is the write offset, advanced by each array's length after it is
                    // copied.
                    Buffer.BlockCopy(list[j], 0, data, Snips, list[j].Length);
                    Snips += list[j].Length;
                }

                byte[] hash = null;
                switch (UseHashFunction)
                {
                    case HashFunction.MD5:
                        hash = CalcMD5(data);
                        break;
                    case HashFunction.SHA1:
                        hash = CalcSHA1(data);
                        break;
                    case HashFunction.SHA256:
                        hash = CalcSHA256(data);
                        break;
                    case HashFunction.SHA384:
                        hash = CalcSHA384(data);
                        break;
                    case HashFunction.SHA512:
                        hash = CalcSHA512(data);
                        break;
                    default:
                        // Only reached for a value outside the enum; the error is raised and the
                        // method returns before base.DoWork.
                        RaiseFHMessageError("Hash function not supported!");
                        return;
                }
                StringBuilder sb = new StringBuilder();
                // Two hex digits per byte: a 16-byte MD5 digest gives 32 characters, and a 32-byte
                // SHA256 digest gives 64.
                for (int i = 0; i < hash.Length; i++)
                {
                    // hex output
                    if (UpperCase)
                        sb.Append(hash[i].ToString("X2"));
                    else
                        sb.Append(hash[i].ToString("x2"));
                }
                ret.Value = sb.ToString();
                base.DoWork(pipe);
            }
            else
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
            }
        }

        /// <summary>
        /// Saves element to XmlNode
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null) return;

            XmlNode subNode = CreateNode("UseHashFunction", this.UseHashFunction.ToString());
            this.CurrentNode.AppendChild(subNode);

            subNode = CreateNode("Codepage", this.Codepage);
            this.CurrentNode.AppendChild(subNode);
            // UpperCase is only written when false; LoadXML passes the current value, true by
            // default, as fallback when the element is missing.
            if (UpperCase == false)
            {
                subNode = CreateNode("UpperCase", this.UpperCase);
                this.CurrentNode.AppendChild(subNode);
            }
        }

        /// <summary>
        /// Loads element from XmlNode.
        /// </summary>
        /// <param name="node"></param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (this.CurrentNode == null) return;

            XmlNode subNode = this.CurrentNode.SelectSingleNode("UseHashFunction");
            UseHashFunction = (HashFunction)GetNodeValueEnum(subNode, typeof(HashFunction), (int)UseHashFunction);

            subNode = this.CurrentNode.SelectSingleNode("Codepage");
            Codepage = GetNodeValueInteger(subNode, Codepage);

            subNode = this.CurrentNode.SelectSingleNode("UpperCase");
            UpperCase = GetNodeValueBoolean(subNode, UpperCase);
        }

        /// <summary>
        /// Show settings dialog
        /// </summary>
        /// <returns></returns>
        public override DialogResult ShowProperties()
        {
            frmHash dlg = new frmHash();
            dlg.Heater = this;
            dlg.Location = dlg.PointToScreen(Control.MousePosition);
            return dlg.ShowDialog();
        }

        /// <summary>
        /// Reset heater
        /// </summary>
        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            // reset hash
            if (InitNewRun)
                m_Hash = null;
            // Clearing m_Hash first means the next run creates a fresh algorithm object for the
            // current UseHashFunction.
            base.Reset(InitNewRun, RowFiltered);
        }

        /// <summary>
        /// HHash help file
        /// </summary>
        public override int HelpFile
        {
            get
            {
                return 1113;
            }
        }

        /// <summary>
        /// Override tool tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                string sNotes = string.Empty;
                if (Notes.Length > 0)
                    sNotes = "\n\n" + Notes;
                // Example: DisplayName "Hash" with SHA256 and no notes gives "Hash: SHA256".
                return string.Format("{0}: {1}{2}", DisplayName,
                    UseHashFunction.ToString(), sNotes);
            }
        }

        /// <summary>
        /// Use hash function.
        /// </summary>
        public HashFunction UseHashFunction
        {
            set { m_UseHash = value; }
            get { return m_UseHash; }
        }

        /// <summary>
        /// Uppercase output
        /// </summary>
        public bool UpperCase
        {
            set { m_UpperCase = value; }
            get { return m_UpperCase; }
        }

        /// <summary>
        /// Codepage for string conversions. Default = Encoding.Default.CodePage
        /// </summary>
        public int Codepage
        {
            set { m_Codepage = value; }
            get { return m_Codepage; }
        }

        #region HASH CALCULATIONS
        private byte[] CalcMD5(byte[] data)
        {
            // Created once and then reused; ComputeHash starts from a fresh state on each call, so
            // earlier rows do not affect later digests.
            if (m_Hash == null)
                m_Hash = MD5.Create();
            return m_Hash.ComputeHash(data);
        }

        private byte[] CalcSHA1(byte[] data)
        {
            if (m_Hash == null)
                m_Hash = SHA1.Create();
            return m_Hash.ComputeHash(data);
        }

        private byte[] CalcSHA256(byte[] data)
        {
            if (m_Hash == null)
                m_Hash = SHA256.Create();
            return m_Hash.ComputeHash(data);
        }

        private byte[] CalcSHA384(byte[] data)
        {
            if (m_Hash == null)
                m_Hash = SHA384.Create();
            return m_Hash.ComputeHash(data);
        }

        private byte[] CalcSHA512(byte[] data)
        {
            if (m_Hash == null)
                m_Hash = SHA512.Create();
            return m_Hash.ComputeHash(data);
        }
        #endregion
    }
}
