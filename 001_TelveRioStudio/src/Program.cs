using System;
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

            frmMain main = new frmMain();
            if (args.Length > 0)
            {
                main.OpenDefinition(args[0]);
            }
            else
            {
                main.NewDefinition();
            }
            Application.Run(main);
        }
    }
}
