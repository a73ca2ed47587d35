/*
 * Passes the first input through to the output and infers the output DataType from the runtime
 * type of that input's value. A null value gives RAW. Common CLR primitives map to their matching
 * DataType members, RowValue and HeaterValue wrappers get GetDataTypeRecursive, and anything else
 * becomes String. The output holds the input HeaterValue object itself, not its inner value. The
 * Debug and Identifier settings are kept by LoadXML and SaveXML, and when Debug is on, DoWork
 * raises a debug message tagged with the identifier. With no inputs it warns and still calls
 * base.DoWork.
 */
using TelveRio.Core.Adapter;
using System;

namespace TelveRio.Core.Heater
{
    public class HClone : BaseCommonHeaters
    {
        public HClone()
        {
            this.m_DisplayName = "Clone";
            this.m_Image = BaseHeater.LoadBitmapResource("Clone.bmp");
        }

        public override int HelpFile {
            get {
                return 1081;
            }
        }
        /// <summary>
        /// When true, DoWork raises a debug message on every call, with or without input; SaveXML
        /// writes the Debug node only while this is set.
        /// </summary>
        private bool debug;
        /// <summary>
        /// Label sent with each debug message; the Identifier setter turns null into empty, and
        /// SaveXML skips the node while it is empty.
        /// </summary>
        private string identifier = string.Empty;
        public override void DoWork(Pipe pipe)
        {
            // Only InValues[0] is read; any further inputs are ignored.
            if (this.InValues.Count != 0)
            {
                HeaterValue inputValue = this.InValues[0];
                if (inputValue.Value == null)
                {
                    // A null value carries no CLR type to inspect, so the output is marked RAW.
                    this.m_DataTypeOUT = DataType.RAW;
                }
                else
                {
                    Type type = inputValue.Value.GetType();
                    // RowValue and HeaterValue wrappers take the else branch, where the type comes
                    // from GetDataTypeRecursive instead of the wrapper's own CLR type.
                    if (type != typeof(RowValue) && type != typeof(HeaterValue))
                    {
                        // Both int and long map to Integer, so 42 and 42L give the same output
                        // type.
                        if (type == typeof(int) || type == typeof(long))
                        {
                            this.m_DataTypeOUT = DataType.Integer;
                        }
                        else if (type == typeof(decimal))
                        {
                            this.m_DataTypeOUT = DataType.Decimal;
                        }
                        else if (type == typeof(double) || type == typeof(float))
                        {
                            // float and double both become Double, while decimal stays Decimal.
                            this.m_DataTypeOUT = DataType.Double;
                        }
                        else if (type == typeof(DateTime))
                        {
                            this.m_DataTypeOUT = DataType.DateTime;
                        }
                        else if (type == typeof(bool))
                        {
                            this.m_DataTypeOUT = DataType.Boolean;
                        }
                        else
                        {
                            // Every other type, for example string, char or Guid, ends here as
                            // String.
                            this.m_DataTypeOUT = DataType.String;
                        }
                    }
                    else
                    {
                        RowValue rowValue = (RowValue)inputValue.Value;
                        this.m_DataTypeOUT = rowValue.GetDataTypeRecursive();
                    }
                }
                HeaterValue outputValue = this.OutValues[pipe];
                // The output is given the HeaterValue object from the input, and its DataType is
                // set afterwards so downstream heaters see the inferred type.
                outputValue.Value = inputValue;
                outputValue.DataType = this.m_DataTypeOUT;
                if (this.debug)
                {
                    // Runs after Value and DataType are set, so the message reports the typed
                    // output value.
                    this.RaiseFHMessageDebug(this.Identifier, outputValue.GetTypedValue(), outputValue.DataType);
                }
                base.DoWork(pipe);
            }
            else
            {
                this.RaiseFHMessageWarningNoInputParameter();
                if (this.debug)
                {
                    // With no input, the message gets a null value and whatever DataTypeOUT
                    // currently holds.
                    this.RaiseFHMessageDebug(this.Identifier, null, this.DataTypeOUT);
                }
                base.DoWork(pipe);
            }
        }
        
        public override System.Windows.Forms.DialogResult ShowProperties()
        {
            TelveRio.Core.Heater.frmClone frmClone = new TelveRio.Core.Heater.frmClone();
            frmClone.Heater = this;
            frmClone.Location = frmClone.PointToScreen(System.Windows.Forms.Control.MousePosition);
            return frmClone.ShowDialog();
        }
        public bool Debug {
            get {
                return this.debug;
            }
            set {
                this.debug = value;
            }
        }
        public string Identifier {
            get {
                return this.identifier;
            }
            set {
                this.identifier = value;
                // Keeping this non-null lets SaveXML read identifier.Length without a null check.
                if (this.identifier == null)
                {
                    this.identifier = string.Empty;
                }
            }
        }
        
        public override void LoadXML(System.Xml.XmlNode node)
        {
            base.LoadXML(node);
            // CurrentNode is set by base.LoadXML; when it is null, both fields keep their current
            // values.
            if (this.CurrentNode == null)
            {
                return;
            }
            System.Xml.XmlNode settingNode = this.CurrentNode.SelectSingleNode("Debug");
            this.debug = this.GetNodeValueBoolean(settingNode, false);
            settingNode = this.CurrentNode.SelectSingleNode("Identifier");
            // The field is set directly rather than through Identifier; a missing node gives the
            // empty default.
            this.identifier = this.GetNodeValue(settingNode, "");
        }
        
        public override void SaveXML(System.Xml.XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode != null)
            {
                System.Xml.XmlNode settingNode = null;
                // Debug is written only when true, and a missing node loads as false, so a save
                // and load restores the same value.
                if (this.debug)
                {
                    settingNode = base.CreateNode("Debug", this.debug);
                    this.CurrentNode.AppendChild(settingNode);
                }
                if (this.identifier.Length != 0)
                {
                    settingNode = base.CreateNode("Identifier", this.identifier);
                    this.CurrentNode.AppendChild(settingNode);
                }
            }
        }
    }
}
