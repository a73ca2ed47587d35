/*
 * Serves as the base dialog for heater property windows. It keeps the heater being edited and
 * answers the help button by passing the heater's help id, or 1000 when no heater is set, to
 * Config.ShowSite.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Basic Heater Props
    /// </summary>
    public class BaseHeaterWindow : BaseWindow
    {
        protected BaseHeater m_Heater;

        private IContainer components = null;

        public BaseHeaterWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Falls back to 1000 when no heater is assigned.
        /// </summary>
        protected override int HelpFile
        {
            get
            {
                if (this.Heater != null)
                {
                    return this.Heater.HelpFile;
                }
                else
                {
                    return 1000;
                }
            }
        }

        public BaseHeater Heater
        {
            get
            {
                return m_Heater;
            }
            set
            {
                m_Heater = value;
            }
        }

        /// <summary>
        /// Marked handled, so the request does not go on to parent controls.
        /// </summary>
        private void BaseHeaterWindow_HelpRequested(object sender, HelpEventArgs e)
        {
            e.Handled = true;
            Config.ShowSite(this.HelpFile);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BaseHeaterWindow));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseHeaterWindow";
            this.HelpRequested += new HelpEventHandler(this.BaseHeaterWindow_HelpRequested);
            this.ResumeLayout(false);
        }
    }
}
