/*
 * Holds one named value for a flow, which falls back to a stored default until a value is
 * assigned; the default is decrypted on read when the parameter is marked encoded. Getters convert
 * the value to integer, boolean, date, decimal, double or string. Every conversion runs through
 * the private GetValueTyped. It wraps the value in a RowValue and uses either a given format or
 * the format of the flow's write adapter, and it raises a warning through the flow when a non-null
 * value converts to null. SetValue converts and stores a value, Reset returns to the default, and
 * SaveXML and LoadXML persist either the full definition or only the current value as text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core
{
    public class Parameter : FH
    {
        /// <summary>
        /// Declared type of the value; GetValueTyped also passes it to RowValue as the source type
        /// for every conversion.
        /// </summary>
        DataType dataType = DataType.RAW;

        string defaultValue;
        object paraValue;

        Flow flow;

        DataTypeFormat dataTypeFormat = null;

        /// <summary>
        /// True until Value is assigned and again after Reset; while true, reading Value yields
        /// DefaultValue when one is set.
        /// </summary>
        bool empty = true;
        /// <summary>
        /// When set, DefaultValue is held encrypted and decrypted on each read, and value-only
        /// saves encrypt the written text.
        /// </summary>
        bool encoded = false;
        bool store = false;

        #region Properties

        public DataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        public DataTypeFormat DataTypeFormat
        {
            get { return dataTypeFormat; }
            set { dataTypeFormat = value; }
        }


        public bool IsEmpty                                                       { get { return this.empty; } }

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public object Value
        {
            // The default is used only while nothing has been assigned, so an assigned null is
            // returned as null. Example: with DefaultValue "5" and no assignment, Value is "5";
            // after Value = null it is null.
            get { if (this.IsEmpty && this.DefaultValue != null) 
                  { if (this.Encoded) return TelveRio.Core.Config.ParameterDeCrypt(this.DefaultValue);
                    else return this.DefaultValue; 
                  } else return paraValue; 
                }
            set
            { if (value is Parameter)
                    { Parameter valueParameter = (Parameter)value; paraValue = valueParameter.GetValue(); }
                  else paraValue = value;
            // Any assignment, including null, marks the parameter as filled.
            this.empty = false;
            }
        }

        public Flow Flow
        {
            get { return flow; }
            set { flow = value; }
        }
        public bool Encoded
        {
            get { return encoded; }
            set { encoded = value; }
        }

        public bool Store
        {
            get { return store; }
            set { store = value; }
        }
        #endregion
        #region constructors

        public Parameter()
        { }

        public Parameter(string name)
        {
            this.Name = name; 
        }
        #endregion

        #region methods



        private Object GetValueTyped(DataType dataType)
        {
            return GetValueTyped(this.Value, dataType);
        }

        private Object GetValueTyped(Object value, DataType dataType)
        {
            return GetValueTyped(value, dataType, null ); 
        }

        /// <summary>
        /// The source type is always this parameter's DataType and the target type is the argument.
        /// Without an explicit format, the format of Flow.DefinitionWrite.Adapter is used, so Flow
        /// must be set for those calls.
        /// </summary>
        private Object GetValueTyped(Object value, DataType dataType, DataTypeFormat dataTypeFormat)
        {
            RowValue rowValue = new RowValue();
             rowValue.DataType = this.DataType; // initial DataType of this parameter         
             rowValue.Value = value;
        
            Object return_value = null;

             if (dataTypeFormat != null)
                    return_value = rowValue.GetTypedValue(dataType, dataTypeFormat, value);
                else
                    return_value = rowValue.GetTypedValue(dataType, this.Flow.DefinitionWrite.Adapter.DataTypeFormat, value);

                // A null result from a non-null input counts as a failed conversion, while a null
                // input that yields null raises no message.
                if (value != null && return_value == null)
                 {
                     FHMessageEventArgs ge = new FHMessageEventArgs();
                     ge.MessageType = FHMessageType.Warning;
                     ge.Message = "Fehler Parameterumwandlung";
                     ge.OrginalSender = this;
                     ge.Source = "Parameter";
                     ge.SourceDescription = this.Name;

                     // The literal message set above is replaced here by the localized resource
                     // text, filled with the source value and the target type.
                     ge.Message = String.Format(RM.GetString("Parameter_1000"), rowValue.GetValue().ToString(), dataType.ToString());

                     this.Flow.RaiseFHMessage(ge);
                 }
                


             return return_value;
        }


        /// <summary>
        /// return value as an integer
        /// </summary>
        public Object GetInt()
        {
            // A failed or null conversion passes through as null; otherwise Convert.ToInt32 forces
            // an Int32 result.
            Object returnValue = GetValueTyped(DataType.Integer);
            
            if (returnValue == null)
                return returnValue;

            return Convert.ToInt32(returnValue);
        }
        /// <summary>
        /// return value as an integer
        /// </summary>
        public Object GetInteger()
        {
            return this.GetInt();
        }

        /// <summary>
        /// return value as an Long
        /// </summary>
        public Object GetLong()
        {
            return GetValueTyped(DataType.Integer);
        }

        /// <summary>
        /// return value as an bool
        /// </summary>
        public Object GetBool()
        {
            return GetValueTyped(DataType.Boolean);
        }
        /// <summary>
        /// return value as an bool
        /// </summary>
        public Object GetBoolean()
        {
            return GetValueTyped(DataType.Boolean);
        }

        /// <summary>
        /// return value as an datetime
        /// </summary>

        public Object GetDateTime()
        {
            return GetValueTyped(DataType.DateTime);
        }


        /// <summary>
        /// return value as an string
        /// </summary>

        public object GetString()
        {
            // Two steps: first normalize to the parameter's declared type using the flow format,
            // then format as a string with the parameter's own DataTypeFormat. When that format is
            // null, GetValueTyped falls back to the flow format. A null after the first step
            // yields an empty string instead of null.
            Object returnValue = GetValueTyped(this.Value, this.DataType);
            
            if (returnValue == null)
            {
                returnValue = ""; 

                return returnValue; 
            }   

            return GetValueTyped(returnValue, DataType.String, this.DataTypeFormat);
        }



        /// <summary>
        /// return value as an decimal
        /// </summary>
        public Object GetDecimal()
        {
            return GetValueTyped(DataType.Decimal);
        }

        /// <summary>
        /// return value as an double
        /// </summary>
        public Object GetDouble()
        {
            Object returnValue = GetValueTyped(DataType.Decimal);
            if (returnValue == null)
                return returnValue;

            return Convert.ToDouble(returnValue);
        }



        /// <summary>
        /// Clears only the assigned value, so reads fall back to DefaultValue again; DefaultValue
        /// itself is kept.
        /// </summary>
        internal void Reset()
        {
            this.paraValue = null;
            this.empty = true; 
        }

        /// <summary>
        /// returns the value
        /// </summary>
        public object GetValue()
        {
            return this.Value;
        }

/// <summary>
/// sets the value
/// the type is determinated
/// </summary>
/// 
        public void SetValue(Object value)
        {
        // After unwrapping a Parameter, the runtime value picks the DataType through
        // DataTypeMapper; when no mapping is found, the current DataType is kept.
        if (value is Parameter) value = ((Parameter)value).GetValue();
               
           DataType datatype;
          
            if(!DataTypeMapper.GetTelveRioDataType(value, out datatype)) 
                datatype = DataType; 

            this.SetValue(value,datatype);
        }

        public void SetValue(Object value, DataType datatype)
        {
            if (value is Parameter)
                value = ((Parameter)value).GetValue();

            // DataType is changed before converting, so the new type serves as both source and
            // target in GetValueTyped. A failed conversion stores null and still marks the
            // parameter as filled.
            DataType = datatype;
            Value = GetValueTyped(value, datatype);
        }

        #endregion

        #region Fileactions
        public override void SaveXML(XmlNode node)
        {SaveXML(node, false);
        }


        /// <summary>
        /// A parameter without DefaultValue writes nothing in either mode, even when a value has
        /// been assigned.
        /// </summary>
        public void SaveXML(XmlNode node, bool bOnlyValues)
        {
            if (node != null)
            {
                System.Xml.XmlNode nodeParameter;
                if (this.DefaultValue == null) return;

                nodeParameter =  CreateNode("parameter");
                node.AppendChild(nodeParameter);
                SetNodeAttribute(nodeParameter, "name", this.Name);

                // Full mode writes id, DataType, the optional Encoded and Store flags, the
                // DefaultValue exactly as held (already encrypted when Encoded) and the format.
                // The else branch writes only the current value as a string.
                if (!bOnlyValues)
                {
                    // set Attributes
                    SetNodeAttribute(nodeParameter, "id", this.ID);
                    SetNodeAttribute(nodeParameter, "DataType", this.DataType.ToString());

                    XmlNode attrNode=null; 
                    // set Subnodes
                    if (this.Encoded == true)
                    {
                        attrNode = (XmlNode)CreateNode("Encoded", this.Encoded);
                        nodeParameter.AppendChild(attrNode);
                    }

                    if (this.Store == true)
                    {
                        attrNode = CreateNode("Store", this.Store);
                        nodeParameter.AppendChild(attrNode);
                    }

                    attrNode = CreateNode("DefaultValue");
                    SetNodeValueString(attrNode, this.DefaultValue);
                    nodeParameter.AppendChild(attrNode);

                    if (this.DataTypeFormat != null)
                    {
                        this.DataTypeFormat.SaveXML(nodeParameter);
                    }

                }
                else// remove unnecessary xml tags for written values
                {
                    // set Subnodes

                    XmlNode attrNode = CreateNode("Value");

                    // always string
                    if (this.Encoded == false)
                        SetNodeValueString(attrNode, this.GetString().ToString());
                    else
                        SetNodeValueString(attrNode, TelveRio.Core.Config.ParameterEnCrypt(this.GetString().ToString()));

          
                    nodeParameter.AppendChild(attrNode);

                    // The Encoded marker is written only for encoded values, so that a reader can
                    // tell whether the Value text must be decrypted.
                    if (this.Encoded == false) return;

                    attrNode = (XmlNode)CreateNode("Encoded", "1");
                    nodeParameter.AppendChild(attrNode);
                }
            }
        }

       
        /// <summary>
        /// Reads only the full-definition layout and never a Value node, so after loading the
        /// parameter is empty and reads fall back to DefaultValue. The id attribute must hold a
        /// Guid string, otherwise the Guid constructor throws.
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            this.Name = GetNodeAttribute(node, "name");
            this.ID = new Guid( GetNodeAttribute(node, "id"));
            this.DataType = (DataType)GetNodeAttributeEnum(node, "DataType", typeof(DataType), 0);
            XmlNode attrNode = node.SelectSingleNode(@"Encoded");
            this.Encoded = GetNodeValueBoolean(attrNode, this.Encoded);
            attrNode = node.SelectSingleNode(@"Store");
            this.Store = GetNodeValueBoolean(attrNode, this.Store);

            attrNode = node.SelectSingleNode(@"DefaultValue");
            this.DefaultValue =  GetNodeValueString(attrNode, this.DefaultValue);

            attrNode = node.SelectSingleNode(@"DataTypeFormat");
            if (attrNode != null)
            {
                this.DataTypeFormat = new DataTypeFormat();
                this.DataTypeFormat.XML = this.XML; // needed for back participation: because datatypeformat is not of object or fh as parent.xml
                // The format is read from the parameter node itself; the DataTypeFormat child
                // found above only decides whether a format is created.
                this.DataTypeFormat.LoadXML(node);
            }
        }

        #endregion
    }
}
