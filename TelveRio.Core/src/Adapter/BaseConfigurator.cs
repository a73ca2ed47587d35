using TelveRio.Core;
using TelveRio.Core.Adapter;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Base for source and target setup dialogs; the Adapter must be set before the form loads for
	/// the title to name it.
	/// </summary>
	public class BaseConfigurator : BaseWindow
	{
		private BaseAdapter adapter;

		private bool next;

		private bool previous;

		private IContainer components;

		protected bool ReadMode
		{
			get
			{
				// With no adapter the form counts as write mode, since ReadMode is false and
				// WriteMode is its negation.
				if (this.Adapter != null)
				{
					if (this.Adapter.Definition.DefinitionType != DefinitionType.Read)
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		protected bool WriteMode
		{
			get
			{
				return !this.ReadMode;
			}
		}

		/// <summary>Gets or sets the adapter.</summary>
		/// <value>The adapter.</value>
		public BaseAdapter Adapter
		{
			get
			{
				return this.adapter;
			}
			set
			{
				this.adapter = value;
			}
		}

		/// <summary>Gets or sets a value indicating whether this <see cref="BaseConfigurator" /> is next.</summary>
		/// <value>
		///   <c>true</c> if next; otherwise, <c>false</c>.</value>
		public bool Next
		{
			get
			{
				return this.next;
			}
			set
			{
				this.next = value;
				// Setting either flag also sets the other to its opposite, so Next and Previos
				// never both read true once either has been set; setting false here marks a move
				// back.
				this.previous = !this.next;
			}
		}

		/// <summary>Gets or sets a value indicating whether this <see cref="BaseConfigurator" /> is previous.</summary>
		/// <value>
		///   <c>true</c> if previous; otherwise, <c>false</c>.</value>
		public bool Previos
		{
			get
			{
				return this.previous;
			}
			set
			{
				this.previous = value;
				this.next = !this.previous;
			}
		}

		/// <summary>Initializes a new instance of the <see cref="BaseConfigurator" /> class.</summary>
		public BaseConfigurator()
		{
			this.InitializeComponent();
		}

		private void BaseConfigurator_Load(object sender, EventArgs e)
		{
			if (this.Adapter != null)
			{
				// The display name is shown only when it differs from the short name, so the title
				// never repeats it.
				if (this.Adapter.DisplayName != this.Adapter.ShortName)
				{
					this.Text = string.Concat(new string[] { this.Text, " [", this.Adapter.DisplayName, " - ", this.Adapter.Definition.DefinitionType.ToString(), "]" });
				}
				else
				{
					this.Text = string.Concat(this.Text, " [", this.Adapter.Definition.DefinitionType.ToString(), "]");
				}
			}
		}

		private void BaseConfigurator_HelpRequested(object sender, HelpEventArgs e)
		{
			// Marking the event handled stops the default help behaviour from also running after
			// the site opens.
			e.Handled = true;
			Config.ShowSite(this.HelpFile);
		}

		protected bool IsReadMode()
		{
			return this.ReadMode;
		}

		protected bool IsWriteMode()
		{
			return this.WriteMode;
		}

		/// <summary>
		///   Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">
		///   true if managed resources should be disposed; otherwise, false.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(BaseConfigurator));
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "BaseConfigurator";
			base.Load += new System.EventHandler(this.BaseConfigurator_Load);
			base.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BaseConfigurator_HelpRequested);
			base.ResumeLayout(false);
		}
	}
}
