using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace TelveRio.Core
{
    /// <summary>
    /// Holds the steps
    /// </summary>
    public class Steps : List<Step>
    {
        /// <summary>
        /// Is needed for the Add Method to set the Flow property of the steps
        /// </summary>
        private Flow _flow = null;

        /// <summary>
        /// The Xml Document of the Flow
        /// </summary>
        private XmlDocument _xml = null;

        public Steps()
        {
        }

        ~Steps()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            foreach (Step step in this)
            {
                step.Dispose();
            }
            this.Clear();
        }

        /// <summary>
        /// Loads the steps
        /// </summary>
        /// <param name="node"></param>
        public void LoadXML(XmlNode node)
        {
            if (node != null)
            {

                XmlNode encrNode = node.SelectSingleNode("Steps-Encrypted");
                if (encrNode != null)
                {
                    Crypt crypt = new Crypt();
                    string InnerXml = crypt.Decrypt(encrNode.InnerText.Trim(), "ENCRYPTION_KEY_PLACEHOLDER", false);
                    if ((InnerXml != null) && (InnerXml.Length > 0))
                    {
                        // create a new node
                        Step step = new Step();
                        step.XML = node.OwnerDocument;
                        XmlNode steps = step.CreateNode("Steps");
                        steps.InnerXml = InnerXml;
                        node.AppendChild(steps);
                    }
                }

                XmlNode stepsNode = node.SelectSingleNode("Steps");
                if (stepsNode != null)
                {                    
                    // now load from the xml
                    foreach (XmlNode stepNode in stepsNode)
                    {
                        Step step = new Step();
                        step.XML = this.XML;
                        this.Add(step);
                        step.LoadXML(stepNode);
                    }

                }
                else
                {
                    // this flow does not know steps
                    Step step = new Step();
                    step.XML = this.XML;
                    this.Add(step);
                    step.LoadXML(node);
                }
            }
        }

        /// <summary>
        /// Saves the steps
        /// </summary>
        /// <param name="node"></param>
        /// <param name="onlyforundo"></param>
        public void SaveXML(XmlNode node, bool onlyforundo = true)
        {
            if (node != null)
            {
                // define the helper
                Step step = new Step();
                step.XML = node.OwnerDocument;

                XmlNode stepsNode = step.CreateNode("Steps");

                // add a step, if there is no step
                if (this.Count == 0)
                {
                    Step stp = new Step();
                    stp.Name = RM.GetString("Step_1000");
                    this.Add(stp);
                }

                // save the current step
                Step currentStep = this.Flow.CurrentStep;

                // loop through the steps
                foreach (Step stp in this)
                {
                    // set the current step
                    this.Flow.CurrentStep = stp;

                    // save the step
                    stp.SaveXML(stepsNode);
                }

                // set the current step back to what it was
                this.Flow.CurrentStep = currentStep;

                if ((Config.StoreDefinitionUnencrypted == false) && (onlyforundo == false))
                {
                    // encrypt the xml
                    Crypt crypt = new Crypt();

                    string crypted = crypt.Encrypt(stepsNode.InnerXml, "ENCRYPTION_KEY_PLACEHOLDER", false);

                    // beautify the Text for xml
                    StringBuilder newval = new StringBuilder();
                    int counter = 0;
                    newval.Append(Environment.NewLine);
                    foreach (char c in crypted.ToCharArray())
                    {
                        counter++;
                        newval.Append(c.ToString());
                        if (counter % 80 == 0)
                        {
                            counter = 0;
                            newval.Append(Environment.NewLine);
                        }
                    }
                    
                    newval.Append(Environment.NewLine);

                    XmlNode encryptedStepsNode = step.CreateNode("Steps-Encrypted");
                    encryptedStepsNode.InnerText = newval.ToString();
                    node.AppendChild(encryptedStepsNode);
                }
                else
                {
                    // add the steps node
                    node.AppendChild(stepsNode);
                }
            }
        }

        public new void Insert(int index, Step step)
        {
            step.Flow = this.Flow;
            step.XML = this.XML;
            base.Insert(index, step);
        }

        public new void Add(Step step)
        {
            step.Flow = this.Flow;
            step.XML = this.XML;
            base.Add(step);
        }

        internal Flow Flow
        {
            get { return _flow; }
            set { _flow = value; }
        }

        public XmlDocument XML
        {
            get { return _xml; }
            set { _xml = value; }
        }
    }
}
