/*
 * Emits one generated test value per row from a TestDataAdapterField. The field is created on
 * first use, bound to the write-side adapter. DoWork takes a test row from the field and sets the
 * output DataType from the value's CLR type. LoadXML, SaveXML and Reset hand their work to the
 * field, and Reset clears the field's control values on a new run.
 */
using TelveRio.Core.Adapter;
using System;

namespace TelveRio.Core.Heater
{
    public class HTestData : BaseCommonHeaters
    {
        public HTestData()
        {
            m_DisplayName = "TestData";
            m_InValuesCount = 0;
            m_MultiIN = false;
            m_Image = BaseHeater.LoadBitmapResource("TestData.bmp");
        }

        public override int HelpFile {
            get {
                return 1057;
            }
        }
        public override void DoWork(Pipe pipe)
        {
            object value = this.TestDataField.GetTestRow().Value;
            if (value is string)
            {
                this.m_DataTypeOUT = DataType.String;
            }
            else if (value is decimal || value is double)
            {
                this.m_DataTypeOUT = DataType.Decimal;
            }
            else if (value is long)
            {
                this.m_DataTypeOUT = DataType.Integer;
            }
            else if (value is bool)
            {
                this.m_DataTypeOUT = DataType.Boolean;
            }
            else if (value is DateTime)
            {
                // The DateTime flags pick the type: both set gives DateTime, no date gives Time,
                // and date without time gives Date.
                if (this.TestDataField.UseDate && this.TestDataField.UseTime)
                {
                    this.m_DataTypeOUT = DataType.DateTime;
                }
                else if (!this.TestDataField.UseDate)
                {
                    this.m_DataTypeOUT = DataType.Time;
                }
                else
                {
                    this.m_DataTypeOUT = DataType.Date;
                }
            }
            this.OutValues[pipe].Value = value;
            base.DoWork(pipe);
        }

        public override void LoadXML(System.Xml.XmlNode node)
        {
            base.LoadXML(node);
            if (this.CurrentNode != null)
            {
                // Reading TestDataField here creates the field if needed, which needs FlowObject
                // to be set already.
                this.TestDataField.LoadXML(this.CurrentNode);
            }
        }

        public override void SaveXML(System.Xml.XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null)
            {
                return;
            }
            this.TestDataField.SaveXML(this.CurrentNode);
        }

        public override System.Windows.Forms.DialogResult ShowProperties()
        {
            TelveRio.Core.Heater.frmTestData frmTestData = new TelveRio.Core.Heater.frmTestData();
            frmTestData.Heater = this;
            frmTestData.Location = frmTestData.PointToScreen(System.Windows.Forms.Control.MousePosition);
            return frmTestData.ShowDialog();
        }

        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            base.Reset(InitNewRun, RowFiltered);
            if (InitNewRun)
            {
                // A new run clears the field's control values; between rows they are kept.
                this.TestDataField.ClearControlValues();
            }
        }

        private TestDataAdapterField testDataField;
        public TestDataAdapterField TestDataField
        {
            get
            {
                // The field is created on first use, bound to the write-side adapter and set to
                // String by default. This needs FlowObject to be set.
                if (this.testDataField == null)
                {
                    this.testDataField = new TestDataAdapterField(true);
                    this.testDataField.Adapter = this.FlowObject.DefinitionWrite.Adapter;
                    this.testDataField.RandomValueType = RandomValueType.String;
                }
                if (this.testDataField.XML == null)
                {
                    // The heater's XML is copied in whenever the field has none, including a field
                    // assigned through the setter.
                    this.testDataField.XML = this.XML;
                }
                return this.testDataField;
            }
            set
            {
                this.testDataField = value;
            }
        }
    }
}
