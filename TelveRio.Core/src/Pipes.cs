/*
 * Holds the links of one flow as an ordered list and keeps each new entry tied to the collection's
 * Flow and XmlDocument. Add filters input, so loading from XML drops self links and repeated
 * pairs. ClearUnusedPipes checks every link against the flow's read and write field definitions
 * and its heaters. The query and delete helpers select links by their in or out Guid. Selection is
 * tracked through Bold, which drives GetBoldPipes and XMLString.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TelveRio.Core.Heater;

namespace TelveRio.Core
{
	public class Pipes : System.Collections.Generic.List<Pipe>, System.IDisposable
	{
		#region private
		private Flow flow;
		private XmlDocument xml;
		#endregion

		#region constructor
		public Pipes() { }
		~Pipes() { this.Dispose(); }
		public void Dispose()
		{
			this.Clear();
		}
		#endregion

		#region public
		/// <summary>
		/// Ignores null, a link whose two ends are the same Guid, and a second link with the same
		/// in and out pair even if its layer differs. Accepted pipes get this collection's Flow and
		/// XML.
		/// </summary>
		public new void Add(Pipe pipe)
		{
			if (pipe == null)
			{
				return;
			}
			//ignor pipe from and to the same object
			if (pipe.GuidIn.CompareTo(pipe.GuidOut) == 0)
			{
				return;
			}
			foreach (Pipe p in this)
			{
				if (p.GuidIn == pipe.GuidIn && p.GuidOut == pipe.GuidOut)
				{
					return;
				}
			}
			pipe.Flow = this.Flow;
			pipe.XML = this.XML;
			base.Add(pipe);
		}
		/// <summary>
		/// Unlike Add, no duplicate or self-link check is done. An index out of range is clamped to
		/// the nearest end, so -3 inserts first and Count+5 appends.
		/// </summary>
		public new void Insert(int index, Pipe pipe)
		{
			pipe.Flow = this.Flow;
			pipe.XML = this.XML;
			if (index < 0)
			{
				index = 0;
			}
			else if (index > this.Count)
			{
				index = Count;
			}
			base.Insert(index, pipe);
		}

		public new bool Remove(Pipe pipe)
		{
			return base.Remove(pipe);
		}
		internal Flow Flow
		{
			get { return flow; }
			set { flow = value; }
		}
		public XmlDocument XML
		{
			get { return xml; }
			set { xml = value; }
		}
		/// <summary>
		/// Returns null without a document. Otherwise builds a detached CopyPipes element holding
		/// only the bold pipes and returns its markup.
		/// </summary>
		public string XMLString()
		{
			if (this.XML == null)
				return null;

			XmlNode root = XML.CreateElement("CopyPipes");

				foreach (Pipe pipe in this)
				{

					if (pipe.Bold)
					{
						pipe.SaveXML(root);
					}
				}
			return root.OuterXml;
		}
		/// <summary>
		/// GuidOut is looked up on the read side, or as a heater, and GuidIn on the write side, or
		/// as a heater. A link is dropped when either lookup gives null. Flow must be set first.
		/// </summary>
		public void ClearUnusedPipes()
		{
			bool missingobject = true;

			while (missingobject)
			{
				missingobject = false;
				foreach (Pipe pipe in this)
				{
					Field fieldwrite; BaseHeater heaterin; Field fieldread; 
					switch (pipe.PipeType)
					{
						case PipeType.OutFieldInField:
							fieldread = this.Flow.DefinitionRead.GetField(pipe.GuidOut);
							fieldwrite = this.Flow.DefinitionWrite.GetField(pipe.GuidIn);
							
							if (fieldread == null || fieldwrite == null)
							{
								missingobject = true;
								this.Remove(pipe);
							}
							break;
						case PipeType.OutFieldInHeater:
							fieldread = this.Flow.DefinitionRead.GetField(pipe.GuidOut);
							heaterin = this.Flow.Heaters[pipe.GuidIn];

							if (fieldread == null || heaterin == null)
							{
								missingobject = true;
								this.Remove(pipe);
							}
							break;
						case PipeType.OutHeaterInField:
							BaseHeater heaterout = this.Flow.Heaters[pipe.GuidOut];
							fieldwrite = this.Flow.DefinitionWrite.GetField(pipe.GuidIn);
							
							if (heaterout == null || fieldwrite == null)
							{
								missingobject = true;
								this.Remove(pipe);
							}
							break;
						case PipeType.OutHeaterInHeater:
							BaseHeater heaterout1 = this.Flow.Heaters[pipe.GuidOut];
							BaseHeater heaterin1 = this.Flow.Heaters[pipe.GuidIn];
							if (heaterout1 == null || heaterin1 == null)
							{
								missingobject = true;
								this.Remove(pipe);
							}
							break;
						default:
							break;
					}
					// Removing inside the foreach would break the enumerator, so the pass stops
					// right after a removal and the while loop starts a new scan. It ends after a
					// pass that removes nothing.
					if (missingobject)
					{
						break;
					}
					
				}
			}
		}


		/// <summary>
		/// Moves the pipe one place toward the front. An entry already first (index 0) or not found
		/// (-1) stays where it is.
		/// </summary>
		public void PipeUp(Pipe pipe)
		{
			int id = -1;
		  int c = 0;
			foreach (Pipe p in this)
			{
				if (p.ID==pipe.ID)
				{
					id = c;
					break;
				}
				c++;
			}
			if (id > 0)
			{
				int newid = id - 1;
				RemoveAt(id);
				Insert(newid, pipe);
			}
		}
		/// <summary>
		/// Moves the pipe one place toward the end. The last entry is left in place.
		/// </summary>
		public void PipeDown(Pipe pipe)
		{
			int id = -1;
			int c = 0;
			foreach (Pipe p in this)
			{
				if (p.ID == pipe.ID)
				{
					id = c;
					break;
				}
				c++;
			}
			if (id >= this.Count - 1)
			{ return; }
			int newid = id + 1;
			RemoveAt(id);
			Insert(newid, pipe);
		}
		public int GetPipeCountIN(Guid guidIN)
		{
			int count = 0;
			foreach (Pipe pipe in this)
			{
				if (pipe.GuidIn == guidIN) { count = count + 1; }
			}
			return count;
		}
		public int GetPipeCountOUT(Guid guidOUT)
		{
			int count = 0;
			foreach (Pipe pipe in this)
			{
				if (pipe.GuidOut == guidOUT) { count = count + 1; }
			}
			return count;
		}
		public bool IsPipeIN(Guid guidIN, Guid LayerID)
		{
			foreach (Pipe pipe in this)
			{
				if ((pipe.GuidIn == guidIN) && (pipe.Layer == LayerID))
				{ return true; }
			}
			return false;
		}
		public bool IsPipeOUT(Guid guidOUT, Guid LayerID)
		{
			foreach (Pipe pipe in this)
			{
				if ((pipe.GuidOut == guidOUT) && (pipe.Layer == LayerID))
				{ return true; }
			}
			return false;
		}
		public void DeleteNearPipes(Guid guid)
		{
			DeleteNearINPipes(guid);
			DeleteNearOUTPipes(guid);
		}
		/// <summary>
		/// GetNearINPipes returns a separate array, so removing while looping over it does not
		/// alter the list being iterated.
		/// </summary>
		public void DeleteNearINPipes(Guid guid)
		{
			Pipe[] pipes = GetNearINPipes(guid);
			if (pipes != null)
			{
				foreach (Pipe pipe in pipes)
				{
					Remove(pipe);
				}
			}
		}
		public void DeleteNearOUTPipes(Guid guid)
		{
			Pipe[] pipes = GetNearOUTPipes(guid);
			if (pipes != null)
			{
				foreach (Pipe pipe in pipes)
				{
					Remove(pipe);
				}
			}
		}
		/// <summary>
		/// Returns null, not an empty array, when no pipe has this in Guid. Callers must check for
		/// null.
		/// </summary>
		public Pipe[] GetNearINPipes(Guid guidIN)
		{
			List<Pipe> plist = new List<Pipe>();
			foreach (Pipe p in this)
			{
				if (p.GuidIn == guidIN)
				{
					plist.Add(p);
				}
			}
			if (plist.Count == 0)
			{
				return null;
			}
			int count = plist.Count;
			Pipe[] pipes = new Pipe[count];
			count = 0;
			foreach (Pipe pipe in plist)
			{
				pipes[count++] = pipe;
			}
			return pipes;
		}
		public Pipe[] GetNearOUTPipes(Guid guidOUT)
		{
			List<Pipe> plist = new List<Pipe>();
			foreach (Pipe p in this)
			{
				if (p.GuidOut == guidOUT)
				{
					plist.Add(p);
				}
			}
			if (plist.Count == 0)
			{ return null; }
			int count = plist.Count;
			Pipe[] pipes = new Pipe[count];
			count = 0;
			foreach (Pipe pipe in plist)
			{
				pipes[count++] = pipe;
			}
			return pipes;
		}
		public void ClearBold()
		{
			foreach (Pipe p in this)
			{
				p.Bold = false;
			}
		}
		/// <summary>
		/// Counts first so that the array is sized exactly. With no bold pipes this gives an empty
		/// array, not null.
		/// </summary>
		public Pipe[] GetBoldPipes()
		{
			int count = 0;
			foreach (Pipe p in this)
			{
				if (p.Bold)
				{
					count += 1;
				}
			}
			Pipe[] pipes = new Pipe[count];
			int cRel = 0;
			for (int i = 0; i < this.Count; i++)
			{

				if (this[i].Bold == true)
				{
					pipes[cRel] = this[i];
					cRel += 1;
				}
			}
			return pipes;
		}

		#endregion

		#region xml

		/// <summary>
		/// Each child of the pipes element becomes one Pipe through Add, so duplicates and self
		/// links in the file are dropped.
		/// </summary>
		public void LoadXML(XmlNode node)
		{
			if (node == null) { return; }

			XmlNode root = node.SelectSingleNode("pipes");
			if (root != null)
			{
				Pipe pipe;
				foreach (XmlNode item in root)
				{
					pipe = new Pipe();
					pipe.LoadXML(item);
					this.Add(pipe);
				}
			}
		}
		public void SaveXML(XmlNode node)
		{
			if (node == null)
			{
				return;
			}
			//use a pipe to save so there is no object copy outside the collection
			Pipe pipe = new Pipe();
			pipe.XML = node.OwnerDocument;

			XmlNode root = pipe.CreateNode("pipes");
			node.AppendChild(root);
			// Each pipe appends its own pipe element under the new pipes node.
			foreach (Pipe p in this)
			{
				p.SaveXML(root);
			}
		}
		#endregion
	}
}
