using System;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using TelveRio.Core;

namespace TelveRio.Core.Heater
	{
	/// <summary>
	/// This class is the base class for arithmetic operation heaters.
	/// </summary>
	public abstract class BaseArithmeticOperation : BaseNumberHeater
		{
		#region Constructors
		//_______________________________________
		public BaseArithmeticOperation()
			{
			}
		#endregion

		#region Propertys

		#region Operand
		//_______________________________________
		/// <summary>
		/// Gets or sets the operand.
		/// </summary>
		public string Operand
			{
			// Returns the trimmed value, or null if null was assigned.
			get 
				{
				return this.operand;
				}
			set 
				{
				this.operand = value;
				// The setter trims, and null stays null. IsOperand and SaveXML read Length, so
				// both need a non-null operand.
				if (this.operand != null)
					{
					this.operand = this.operand.Trim();
					}
				}
			}
		#endregion

		#region IsOperand
		//_______________________________________
		/// <summary>
		/// Gets an indication if the operand contain a value.
		/// </summary>
		/// <returns>Returns true if there is a value for the operand.</returns>
		protected bool IsOperand  
			{
			get 
				{
				// An operand that is empty after trimming counts as no operand configured.
				if (this.operand.Length == 0)
					return false;
				return true;
				}
			}
		#endregion

		#endregion

		#region Methods

		#region ShowProperties
		//_______________________________________
		/// <summary>
		/// Overwritten method that shows the properties form.
		/// </summary>
		/// <returns>Returns the result of the dialog.</returns>
		public override DialogResult ShowProperties()
			{
			// create a dialog object.
			frmNumberInput dialog = new frmNumberInput();
			// set the heater to the dialog object
			dialog.Heater = this;
			// "move" the dialog to the mouse position
			dialog.Location = dialog.PointToScreen(Control.MousePosition);
			// set so it have the correct title in any language, made when the form was translated
			dialog.Text = DisplayName;
			return dialog.ShowDialog();
			}
		#endregion

		#region LoadXML
		//_______________________________________
		/// <summary>
		/// Overwritten method that are called by the base class for every class attributes when a procedure is loaded.
		/// Load specific attributes.
		/// Base class does not have any attributes.
		/// Every class must have its own methods.
		/// </summary>
		/// <param name="node">Node to the procedure.</param>
		public override void LoadXML(XmlNode node)
			{
			base.LoadXML(node);

			if (this.CurrentNode != null)
				{
				XmlNode child = null;

				// GET THE OPERAND
				child = this.CurrentNode.SelectSingleNode("Operand");
				// A missing node loads as an empty string, which means no operand.
				this.Operand = this.GetNodeValueString(child, string.Empty);
				}
			}
		#endregion

		#region SaveXML
		//_______________________________________
		/// <summary>
		/// Overwritten method that could save the class specific attributes to the
		/// current procedure node.
		/// Call the base class method before implementing the class procedures.
		/// </summary>
		/// <param name="node">A node object that belong to the current procedure.</param>
		public override void SaveXML(XmlNode node)
			{
			base.SaveXML(node);

			if (this.CurrentNode != null)
				{
				XmlNode child = null;

				// SAVE THE OPERAND
				if (this.operand.Length != 0)
					{
					child = this.CreateNode("Operand");
					this.SetNodeValueString(child, this.Operand);
					this.CurrentNode.AppendChild(child);
					}
				}
			}
		#endregion

		#endregion

		#region Fields
		/// <summary>
		/// Starts empty, so IsOperand is false until an operand is set or loaded.
		/// </summary>
		private string operand = string.Empty;
		#endregion
		}
	}
