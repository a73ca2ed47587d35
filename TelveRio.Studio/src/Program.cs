/*
 * Entry point of the designer. It marks the call as a designer session and not a batch run, sets
 * up Windows Forms and creates the main window. The window opens the definition named by the first
 * argument, or starts a new one, and then runs the message loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using TelveRio.Core;

namespace TelveRio.Studio
{
    static class Program
    {
        /// <summary>
        /// Starts the designer with the definition named on the command line, else with a new one.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Config.DesignerCall = true;
            Config.BatchCall = false;
            Config.StartUpPath = Application.StartupPath;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Unhandled exceptions on the UI thread are shown in a message box with the exception
            // text.
            Application.ThreadException += delegate (object sender, ThreadExceptionEventArgs e) { ShowError(e.Exception); };

            frmMain main = new frmMain();
            if (args.Length > 0)
            {
                try
                {
                    main.OpenDefinition(args[0]);
                }
                catch (Exception ex)
                {
                    // A definition that fails to open is reported, and the window then starts with
                    // a new definition, so it always has a flow.
                    ShowError(ex);
                    main.NewDefinition();
                }
            }
            else
            {
                main.NewDefinition();
            }
            Application.Run(main);
        }

        private static void ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
