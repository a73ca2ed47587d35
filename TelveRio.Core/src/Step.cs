/*
 * Holds one step of a flow: its on/off flag, warning and logging switches, its description, and
 * five child parts (read and write definitions, heaters, pipes, layers), and moves all of this to
 * and from XML. Each child part is built the first time its property is read, and it copies the
 * step's XML and Flow values as they are at that moment. This means Flow and XML must be set
 * before any child is touched. LoadXML reads the step's own attributes and elements, then passes
 * the same step node to each child. SaveXML builds a new Step element under the given parent and
 * has each child write into it.
 */
using TelveRio.Core.Heater;
using System;
using System.Collections.Generic;
using System.Text;

namespace TelveRio.Core
{
    public class Step : FH
    {
        /// <summary>
        /// Starts true, so a step with no "active" attribute in its XML stays active after LoadXML.
        /// </summary>
        private bool active = true;

        private bool raiseWarningIfInactive = true;

        private bool ignoreWarnings = false;

        private bool logStart = false;

        private bool logEnd = false;

        private bool logEachRow = false;

        private bool logWarnings = false;

        private bool logErrors = false;

        private string logText = string.Empty;

        private string description = string.Empty;

        /// <summary>
        /// Backing field for the lazily built DefinitionWrite. Dispose resets it to null so the
        /// next access builds a new one.
        /// </summary>
        private Definition definitionWrite;

        private Definition definitionRead;

        private Heaters heaters;

        private Pipes pipes;

        private Layers layers;

        private Flow flow;

        public Step()
        {
            // This resource-based name is also the fallback LoadXML uses when the "name" attribute
            // is missing.
            this.Name = RM.GetString("Step_1000", new object[0]);
        }

        ~Step()
        {
            this.Dispose();
        }

        /// <summary>
        /// Empties the three collections and disposes both definitions, then nulls every child
        /// field. After this, reading any child property builds a new empty child with the step's
        /// current XML and Flow. It does not touch the flags, texts or Flow.
        /// </summary>
        public void Dispose()
        {
            if (this.heaters != null)
            {
                this.heaters.Clear();
            }
            this.heaters = null;
            if (this.pipes != null)
            {
                this.pipes.Clear();
            }
            this.pipes = null;
            if (this.layers != null)
            {
                this.layers.Clear();
            }
            this.layers = null;
            if (this.definitionWrite != null)
            {
                this.definitionWrite.Dispose();
            }
            this.definitionWrite = null;
            if (this.definitionRead != null)
            {
                this.definitionRead.Dispose();
            }
            this.definitionRead = null;
        }

        public bool Active
        {
            get
            {
                return this.active;
            }
            set
            {
                this.active = value;
            }
        }

        public bool RaiseWarningIfInactive
        {
            get
            {
                return this.raiseWarningIfInactive;
            }
            set
            {
                this.raiseWarningIfInactive = value;
            }
        }

        public bool IgnoreWarnings
        {
            get
            {
                return this.ignoreWarnings;
            }
            set
            {
                this.ignoreWarnings = value;
            }
        }

        public bool LogStart
        {
            get
            {
                return this.logStart;
            }
            set
            {
                this.logStart = value;
            }
        }

        public bool LogEnd
        {
            get
            {
                return this.logEnd;
            }
            set
            {
                this.logEnd = value;
            }
        }

        public bool LogEachRow
        {
            get
            {
                return this.logEachRow;
            }
            set
            {
                this.logEachRow = value;
            }
        }

        public bool LogWarnings
        {
            get
            {
                return this.logWarnings;
            }
            set
            {
                this.logWarnings = value;
            }
        }

        public bool LogErrors
        {
            get
            {
                return this.logErrors;
            }
            set
            {
                this.logErrors = value;
            }
        }

        public string LogText
        {
            get
            {
                return this.logText;
            }
            set
            {
                this.logText = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// Built on first read with the step's XML and Flow at that time. If Flow is still null
        /// here, the definition keeps a null Flow, because setting Step.Flow later does not update
        /// children that already exist.
        /// </summary>
        public Definition DefinitionWrite
        {
            get
            {
                if (this.definitionWrite == null)
                {
                    this.definitionWrite = new Definition(DefinitionType.Write);
                    this.definitionWrite.XML = this.XML;
                    this.definitionWrite.Flow = this.Flow;
                    this.definitionWrite.Step = this;
                }
                return this.definitionWrite;
            }
        }

        public Definition DefinitionRead
        {
            get
            {
                if (this.definitionRead == null)
                {
                    this.definitionRead = new Definition(DefinitionType.Read);
                    this.definitionRead.XML = this.XML;
                    this.definitionRead.Flow = this.Flow;
                    this.definitionRead.Step = this;
                }
                return this.definitionRead;
            }
        }

        /// <summary>
        /// Same lazy pattern as the definitions, but no back-reference to the step is set; the
        /// collection only receives XML and Flow.
        /// </summary>
        public Heaters Heaters
        {
            get
            {
                if (this.heaters == null)
                {
                    this.heaters = new Heaters();
                    this.heaters.XML = this.XML;
                    this.heaters.Flow = this.Flow;
                }
                return this.heaters;
            }
        }

        public Pipes Pipes
        {
            get
            {
                if (this.pipes == null)
                {
                    this.pipes = new Pipes();
                    this.pipes.XML = this.XML;
                    this.pipes.Flow = this.Flow;
                }
                return this.pipes;
            }
        }

        public Layers Layers
        {
            get
            {
                if (this.layers == null)
                {
                    this.layers = new Layers();
                    this.layers.XML = this.XML;
                    this.layers.Flow = this.Flow;
                }
                return this.layers;
            }
        }

        /// <summary>
        /// Finds the step's position by reference in Flow.Steps. For example, it returns 2 when
        /// this object is the third entry, and -1 when it is not in the list. With a null Flow the
        /// property access throws NullReferenceException.
        /// </summary>
        public int Index
        {
            get
            {
                int position = 0;
                using (List<Step>.Enumerator enumerator = this.Flow.Steps.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current == this)
                        {
                            return position;
                        }
                        position++;
                    }
                }
                return -1;
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Missing attributes and child elements fall back to the current property values, so
        /// loading a partial node keeps whatever was set before. A null node returns at once and
        /// changes nothing.
        /// </summary>
        public override void LoadXML(System.Xml.XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            this.CurrentNode = node;
            // A missing id gets a fresh Guid, so the step takes a new identity on each load. A
            // present but malformed id makes the Guid constructor throw FormatException.
            this.ID = new System.Guid(this.GetNodeAttribute(node, "id", System.Guid.NewGuid().ToString()));
            this.Name = this.GetNodeAttribute(node, "name", this.Name);
            this.Active = this.GetNodeAttributeBoolean(node, "active", this.Active);
            System.Xml.XmlNode childNode = node.SelectSingleNode("Description");
            this.Description = this.GetNodeValue(childNode, this.Description);
            childNode = node.SelectSingleNode("IgnoreWarnings");
            this.IgnoreWarnings = this.GetNodeValueBoolean(childNode, this.IgnoreWarnings);
            childNode = node.SelectSingleNode("LogText");
            this.LogText = this.GetNodeValueString(childNode, this.LogText);
            childNode = node.SelectSingleNode("LogStart");
            this.LogStart = this.GetNodeValueBoolean(childNode, this.LogStart);
            childNode = node.SelectSingleNode("LogEnd");
            this.LogEnd = this.GetNodeValueBoolean(childNode, this.LogEnd);
            childNode = node.SelectSingleNode("LogEachRow");
            this.LogEachRow = this.GetNodeValueBoolean(childNode, this.LogEachRow);
            childNode = node.SelectSingleNode("LogWarnings");
            this.LogWarnings = this.GetNodeValueBoolean(childNode, this.LogWarnings);
            childNode = node.SelectSingleNode("LogErrors");
            this.LogErrors = this.GetNodeValueBoolean(childNode, this.LogErrors);
            // The children read from the step node itself rather than from a child element.
            // Touching these properties also creates any child that does not exist yet, using the
            // XML and Flow current at this point.
            this.DefinitionWrite.LoadXML(node);
            this.DefinitionRead.LoadXML(node);
            this.Heaters.LoadXML(node);
            this.Pipes.LoadXML(node);
            this.Layers.LoadXML(node);
            // Ensures that a step whose XML yields no layers still ends up with a default layer
            // after loading.
            if (this.Layers.Count == 0 || "4.3.8".CompareTo("2.0.6") < 0)
            {
                this.Layers.CreateDefaultLayer();
            }
        }

        /// <summary>
        /// Unlike LoadXML, this does not write into the given node. It creates a new Step element,
        /// appends it to the parent, and writes everything beneath it. The parent must not be null,
        /// because AppendChild is called on it.
        /// </summary>
        public override void SaveXML(System.Xml.XmlNode node)
        {
            System.Xml.XmlNode stepNode = this.CreateNode("Step");
            this.CurrentNode = stepNode;
            this.SetNodeAttribute(stepNode, "name", this.Name);
            this.SetNodeAttribute(stepNode, "id", this.ID);
            this.SetNodeAttribute(stepNode, "active", this.Active);
            // The element is attached to the parent before its children are added, so the parent
            // already holds a partly filled Step element if any later step throws.
            node.AppendChild(stepNode);
            System.Xml.XmlNode xmlNode = null;
            xmlNode = this.CreateNode("IgnoreWarnings", this.IgnoreWarnings);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("Description", this.Description);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("LogText", this.LogText);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("LogStart", this.LogStart);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("LogEnd", this.LogEnd);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("LogEachRow", this.LogEachRow);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("LogWarnings", this.LogWarnings);
            stepNode.AppendChild(xmlNode);
            xmlNode = this.CreateNode("LogErrors", this.LogErrors);
            stepNode.AppendChild(xmlNode);
            this.DefinitionRead.SaveXML(stepNode);
            this.DefinitionWrite.SaveXML(stepNode);
            this.Heaters.SaveXML(stepNode);
            // Removes unused pipes from the live collection before writing, so saving changes the
            // in-memory Pipes as well as the output.
            this.Pipes.ClearUnusedPipes();
            this.Pipes.SaveXML(stepNode);
            this.Layers.SaveXML(stepNode);
        }

        /// <summary>
        /// Plain setter: assigning a new Flow does not reach children already created, which keep
        /// the Flow they were given at creation.
        /// </summary>
        public Flow Flow
        {
            get
            {
                return this.flow;
            }
            set
            {
                this.flow = value;
            }
        }
    }
}
