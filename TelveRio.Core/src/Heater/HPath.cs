using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Data;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Retrieve information about a file or directories with its path.
    /// </summary>
    public class HPath : BaseCommonHeaters
    {
        public enum PathType
        {
            /// <summary>
            /// returns the absolute path of the file or directory
            /// </summary>
            FullPath = 0,
            /// <summary>
            /// returns the file name, including the file extension
            /// </summary>
            FileName = 1,
            /// <summary>
            /// returns the file name without the file extension
            /// </summary>
            FileNameWithoutExtension = 2,
            /// <summary>
            /// returns the file extension
            /// </summary>
            Extension = 3,
            /// <summary>
            /// returns the directory's full path
            /// </summary>
            DirectoryName = 4,
        }

        private PathType m_Retrieve = PathType.FullPath;

        public HPath()
        {
            m_DisplayName = "Path";
            m_InValuesCount = -1;
            m_MultiIN = true;
            m_Image = LoadBitmapResource("Path.bmp");
        }

        /// <summary>
        /// The heater process work
        /// </summary>
        /// <param name="pipe"></param>
        public override void DoWork(Pipe pipe)
        {
            HeaterValue myRet = OutValues[pipe];
            if (InValues.Count == 0)
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
                return;
            }

            // join all path parts together 
            string path = string.Empty;
            string part;
            foreach (HeaterValue hv in InValues)
            {
                part = (string)hv.GetString();
                if (path.Length > 0)
                {
                    while (part.StartsWith("\\") || part.StartsWith("/"))
                    {
                        // cut off if it start with slash or backslash
                        if (part.Length > 1)
                            part = part.Substring(1);
                        else
                            part = string.Empty;
                    }
                }
                path = Path.Combine(path, part);
            }

            string ret = string.Empty;
            // retrieve
            switch (Retrieve)
            {
                case PathType.FullPath:
                    ret = path.Length > 0 ? System.IO.Path.GetFullPath(path) : string.Empty;
                    break;
                case PathType.FileName:
                    ret = System.IO.Path.GetFileName(path);
                    break;
                case PathType.FileNameWithoutExtension:
                    ret = System.IO.Path.GetFileNameWithoutExtension(path);
                    break;
                case PathType.Extension:
                    ret = System.IO.Path.GetExtension(path);
                    break;
                case PathType.DirectoryName:
                    ret = System.IO.Path.GetDirectoryName(path);
                    break;
            }
            myRet.Value = ret;
            base.DoWork(pipe);
        }

        /// <summary>
        /// Loads element from XmlNode.
        /// </summary>
        /// <param name="node"></param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (this.CurrentNode == null) return;

            XmlNode subNode = this.CurrentNode.SelectSingleNode("Retrieve");
            Retrieve = (PathType)GetNodeValueEnum(subNode, typeof(PathType), (int)Retrieve);
        }

        /// <summary>
        /// Saves element to XmlNode
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null) return;

            XmlNode subNode = CreateNode("Retrieve", Retrieve.ToString());
            this.CurrentNode.AppendChild(subNode);
        }

        /// <summary>
        /// Show settings dialog
        /// </summary>
        /// <returns></returns>
        public override DialogResult ShowProperties()
        {
            frmPath dlg = new frmPath();
            dlg.Heater = this;
            dlg.Location = dlg.PointToScreen(Control.MousePosition);
            return dlg.ShowDialog();
        }

        /// <summary>
        /// HPath help file
        /// </summary>
        public override int HelpFile
        {
            get
            {
                return 1104;
            }
        }

        /// <summary>
        /// Retrieve type.
        /// </summary>
        public PathType Retrieve
        {
            set { m_Retrieve = value; }
            get { return m_Retrieve; }
        }
    }
}
