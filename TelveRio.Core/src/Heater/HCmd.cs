/*
 * Runs an external program once per DoWork call and outputs its exit code. DoWork resolves the
 * Execute path and the Parameter text through ReplaceParameter, then substitutes $1, $2 and so on
 * with the string values of the inputs. It checks test mode and the optional ExecuteWhen parameter
 * before starting the process with ProcessStartInfo. When WaitForExit is set it waits for the
 * process and can store redirected standard and error output in named Config parameters; otherwise
 * it outputs 0 at once. SaveXML and LoadXML persist all nine settings, and frmCmd edits them.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Resources;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// ShellExecute wrapper
    /// </summary>
    public class HCmd : BaseCommonHeaters
    {
        private string m_Execute = string.Empty;
        private bool m_WaitForExit = true;
        /// <summary>
        /// Name of a Config parameter; when not empty, its boolean value decides whether the
        /// command runs.
        /// </summary>
        private string m_ExecuteWhen = string.Empty;
        private string m_Parameter = string.Empty;
        /// <summary>
        /// When true the command also runs while Config.RunProperties.TestMode is on.
        /// </summary>
        private bool m_TestModeExecution = false;
        /// <summary>
        /// Defaults to true; output redirection and the PATH search in FileExist only happen when
        /// this is false.
        /// </summary>
        private bool m_UseShellExecute = true;
        private bool m_CreateNoWindow = false;
        /// <summary>
        /// Names of Config parameters that receive the captured standard and error output; they
        /// only take effect when UseShellExecute is false.
        /// </summary>
        private string m_ParaStandardOutput = string.Empty;
        private string m_ParaErrorOutput = string.Empty;

        public HCmd()
        {
            m_DisplayName = "CMD";
            // -1 together with m_MultiIN lets any number of inputs connect; each one fills a $n
            // placeholder in Parameter.
            m_InValuesCount = -1;
            m_MultiIN = true;
            m_Output = true;
            m_Image = LoadBitmapResource("CMD.bmp");
        }

        /// <summary>
        /// The heater process work
        /// </summary>
        /// <param name="pipe"></param>
        public override void DoWork(Pipe pipe)
        {
            // output value
            HeaterValue ret = OutValues[pipe];

            #region Execute handling
            string execute = ReplaceParameter(Execute);
            // A program that cannot be found raises an error, passes the pipe on through
            // base.DoWork and returns without starting anything.
            if (!FileExist(execute))
            {
                string message = string.Format(RM.GetString("HCmd_1000"), execute);
                RaiseFHMessageError(message);
                base.DoWork(pipe);
                return;
            }
            string param = ReplaceParameter(Parameter);
            // replace template values from the highest number down, so $10 goes before $1
            for (int i = InValues.Count; i >= 1; i--)
            {
                // Example: with twelve inputs, replacing "$1" first would turn "$12" into the
                // first value followed by "2"; counting down from 12 replaces "$12" whole before
                // "$1" is reached.
                string search = "$" + i.ToString("0");
                param = param.Replace(search, InValues[i - 1].GetString().ToString());
            }
            #endregion

            // test mode - execution
            if (!TestModeExecution && Config.RunProperties.TestMode)
            {
                // In test mode, unless TestModeExecution is set, only a warning with the resolved
                // command and arguments is raised; the method returns before base.DoWork, so this
                // call sets no output value.
                string message = string.Format(RM.GetString("HCmd_1001"), execute, param);
                RaiseFHMessageWarning(message);
                return;
            }

            #region ExecuteWhen handling
            if (ExecuteWhen.Length > 0)
            {
                // GetBool yields null when the parameter value cannot be read as a boolean. A
                // false value skips the command and returns before base.DoWork, while null only
                // raises a warning and the command still runs.
                object test = Config.Parameters[ExecuteWhen].GetBool();
                if (test != null)
                {
                    if (!Convert.ToBoolean(test))
                        return;
                }
                else
                {
                    string message = string.Format(RM.GetString("HCmd_1003"),
                        Config.Parameters[ExecuteWhen].GetValue(), ExecuteWhen);
                    RaiseFHMessageWarning(message);
                }
            }
            #endregion

            // execute now
            ProcessStartInfo startinfo = new ProcessStartInfo(execute);
            // Arguments are only set when substitution left some text, so an empty Parameter
            // starts the program without arguments.
            if (param.Length > 0)
                startinfo.Arguments = param;
            startinfo.UseShellExecute = UseShellExecute;
            startinfo.CreateNoWindow = CreateNoWindow;
            if (!UseShellExecute)
            {
                // UseShellExecute must be false to redirect standard/error output
                if (ParaStandardOutput.Length > 0)
                    startinfo.RedirectStandardOutput = true;
                if (ParaErrorOutput.Length > 0)
                    startinfo.RedirectStandardError = true;
            }
            // Process.Start can return null when no new process was started, for example when the
            // shell hands the request to one already running; that case, like WaitForExit being
            // false, outputs 0.
            Process myProcess = Process.Start(startinfo);
            if (!WaitForExit || myProcess == null)
            {
                // no waiting for cmd/bat execution
                ret.Value = 0;
            }
            else
            {
                // read redirected output while the process runs
                string sStdOutput = null;
                string sErrOutput = null;
                // Standard error is read on its own thread while this thread reads standard output
                // to the end, so a child that fills one pipe while the other is being drained
                // cannot stall both sides.
                Thread errReader = null;
                if (startinfo.RedirectStandardError)
                {
                    errReader = new Thread(delegate() { sErrOutput = myProcess.StandardError.ReadToEnd(); });
                    errReader.Start();
                }
                if (startinfo.RedirectStandardOutput)
                    sStdOutput = myProcess.StandardOutput.ReadToEnd();
                // Joining before the values are stored guarantees sErrOutput holds the complete
                // error text.
                if (errReader != null)
                    errReader.Join();
                // Waiting for exit after the streams end makes ExitCode readable, since the
                // process may still be finishing after closing its output.
                myProcess.WaitForExit();
                // redirect standard or error output
                if (!UseShellExecute)
                {
                    // UseShellExecute must be false to redirect standard/error output

                    // get standard output
                    if (ParaStandardOutput.Length > 0)
                    {
                        // The captured text replaces the named parameter's value on each run.
                        Config.Parameters[ParaStandardOutput].Value = sStdOutput;
                    }
                    // get error output
                    if (ParaErrorOutput.Length > 0)
                    {
                        Config.Parameters[ParaErrorOutput].Value = sErrOutput;
                    }
                }
                // set exit code as return
                ret.Value = myProcess.ExitCode;
            }
            // Reached after the process was started, whether or not it was waited for.
            base.DoWork(pipe);
        }

        /// <summary>
        /// Loads element from XmlNode.
        /// </summary>
        /// <param name="node"></param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            // The data types are set on every load, before the CurrentNode check, so input is
            // String and output Integer even when no settings node exists.
            m_DataTypeIN = DataType.String;
            m_DataTypeOUT = DataType.Integer;
            
            if (this.CurrentNode == null) return;
            XmlNode subnode = null;

            subnode = this.CurrentNode.SelectSingleNode("Execute");
            Execute = GetNodeValueString(subnode, Execute);

            subnode = this.CurrentNode.SelectSingleNode("ExecuteWhen");
            ExecuteWhen = GetNodeValueString(subnode, ExecuteWhen);

            subnode = this.CurrentNode.SelectSingleNode("WaitForExit");
            WaitForExit = GetNodeValueBoolean(subnode, WaitForExit);

            subnode = this.CurrentNode.SelectSingleNode("Parameter");
            Parameter = GetNodeValueString(subnode, Parameter);

            subnode = this.CurrentNode.SelectSingleNode("TestModeExecution");
            TestModeExecution = GetNodeValueBoolean(subnode, TestModeExecution);

            subnode = this.CurrentNode.SelectSingleNode("CreateNoWindow");
            CreateNoWindow = GetNodeValueBoolean(subnode, CreateNoWindow);

            subnode = this.CurrentNode.SelectSingleNode("UseShellExecute");
            UseShellExecute = GetNodeValueBoolean(subnode, UseShellExecute);

            subnode = this.CurrentNode.SelectSingleNode("ParaStandardOutput");
            ParaStandardOutput = GetNodeValueString(subnode, ParaStandardOutput);

            subnode = this.CurrentNode.SelectSingleNode("ParaErrorOutput");
            ParaErrorOutput = GetNodeValueString(subnode, ParaErrorOutput);
        }

        /// <summary>
        /// Saves element to XmlNode
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null) return;

            // Every setting is written unconditionally, matching the nine elements LoadXML reads
            // back.
            XmlNode subnode = CreateNode("Execute", this.Execute);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("ExecuteWhen", this.ExecuteWhen);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("WaitForExit", this.WaitForExit);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("Parameter", this.Parameter);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("TestModeExecution", this.TestModeExecution);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("CreateNoWindow", this.CreateNoWindow);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("UseShellExecute", this.UseShellExecute);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("ParaStandardOutput", this.ParaStandardOutput);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("ParaErrorOutput", this.ParaErrorOutput);
            this.CurrentNode.AppendChild(subnode);
        }

        /// <summary>
        /// Show settings dialog
        /// </summary>
        /// <returns></returns>
        public override DialogResult ShowProperties()
        {
            frmCmd dlg = new frmCmd();
            dlg.Heater = this;
            dlg.Location = dlg.PointToScreen(Control.MousePosition);
            return dlg.ShowDialog();
        }

        /// <summary>
        /// HCmd help file
        /// </summary>
        public override int HelpFile
        {
            get
            {
                return 1109;
            }
        }

        /// <summary>
        /// Override tool tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                // With a command set, the tooltip shows Notes, a separator line and the unresolved
                // command line; without one it falls back to the base tooltip.
                if (Execute.Length > 0)
                {
                    string text = string.Empty;
                    if (Notes.Length > 0)
                        text = Notes + "\n------------------------------\n";
                    text += Execute + " " + Parameter;
                    // Trim removes the trailing space left when Parameter is empty.
                    return text.Trim();
                }
                else
                    return base.ToolTipText;
            }
        }

        #region PROPERTIES
        /// <summary>
        /// Execute command
        /// </summary>
        public string Execute
        {
            set { m_Execute = value; }
            get { return m_Execute; }
        }

        /// <summary>
        /// Wait for process to exit
        /// </summary>
        public bool WaitForExit
        {
            set { m_WaitForExit = value; }
            get { return m_WaitForExit; }
        }

        /// <summary>
        /// Execute when is TRUE
        /// </summary>
        public string ExecuteWhen
        {
            set { m_ExecuteWhen = value; }
            get { return m_ExecuteWhen; }
        }

        /// <summary>
        /// Command parameter(s)
        /// </summary>
        public string Parameter
        {
            set { m_Parameter = value; }
            get { return m_Parameter; }
        }

        /// <summary>
        /// Calculate executing command even test mode is HOT.
        /// </summary>
        public bool TestModeExecution
        {
            set { m_TestModeExecution = value; }
            get { return m_TestModeExecution; }
        }

        /// <summary>
        /// Use shell execute
        /// </summary>
        public bool UseShellExecute
        {
            set { m_UseShellExecute = value; }
            get { return m_UseShellExecute; }
        }

        /// <summary>
        /// Create no window if use shell execute = false
        /// </summary>
        public bool CreateNoWindow
        {
            set { m_CreateNoWindow = value; }
            get { return m_CreateNoWindow; }
        }

        /// <summary>
        /// Standard output of CMD will saved in parameter.
        /// </summary>
        public string ParaStandardOutput
        {
            set { m_ParaStandardOutput = value; }
            get { return m_ParaStandardOutput; }
        }

        /// <summary>
        /// Error output of CMD will saved in parameter.
        /// </summary>
        public string ParaErrorOutput
        {
            set { m_ParaErrorOutput = value; }
            get { return m_ParaErrorOutput; }
        }
        #endregion

        private bool FileExist(string fullpath)
        {
            // Path.GetFullPath resolves a relative name against the process's current directory,
            // so that directory is checked first.
            if (File.Exists(Path.GetFullPath(fullpath))) return true;

            // if UseShellExecute = FALSE
            // then we try to search in PATH enviroments too.
            if (!UseShellExecute)
            {
                // split at ';'
                string[] s = Environment.GetEnvironmentVariable("PATH").Split(';');
                // Each PATH entry is combined with the name as given, so with UseShellExecute
                // false a bare file name is accepted if any PATH directory holds it; with shell
                // execute this search is skipped and only the first check counts.
                foreach (string path in s)
                {
                    if (File.Exists(Path.Combine(path, fullpath)))
                        return true;
                }
            }
            return false;
        }
    }
}
