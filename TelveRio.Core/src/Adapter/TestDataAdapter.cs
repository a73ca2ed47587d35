namespace TelveRio.Core.Adapter
{
    #region Using Directives
    using System;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    #endregion

    public class TestDataAdapter : BaseAdapter 
	{
		/// <summary>
		/// Number of test rows produced per run. Read caps its output at this value, and LoadXML
		/// and SaveXML keep it in the "Cycles" node.
		/// </summary>
		private int cycles = 1000;
		
		/// <summary>
		/// Default Konstruktor der Klasse <em>TestDataAdapter</em>
		/// </summary>
		public TestDataAdapter()
		{
			// The adapter only reads. Write always throws, so reading is the only direction that
			// works.
			this.m_HandleWork	 = AdapterWork.Both;
			this.m_HandleDirection = AdapterDirection.Read;
			this.m_Description   = RM.GetString("TestDataAdapter_1000");

			this.InitDefaultParameters();
		}

		/// <summary>
		/// Setzt den Adapter und alle Felder zurück
		/// </summary>
		public override void CleanUp(bool bInit) 
		{			
			
			base.CleanUp(bInit);
			// Every field is cast to TestDataAdapterField, which is the type NewField creates.
			foreach (Field field in Fields)
			{				
				((TestDataAdapterField)field).ClearControlValues();				
			}
		}

		/// <summary>
		/// Initialiesiert alle weiteren Eigenschaften
		/// </summary>
		public override void InitDefaultParameters() 
		{			
			m_AllowMultiFieldNames = true;
			m_AllowMoveFieldsOnRead = true;			
		}

		protected override int Read(int nRows, bool bFirst) 
		{
			int nOut, nRowsLoc;
			int rowCount = 0;
			RowValue rv;
			
			if( bFirst)
				this.InitWork();

			if( !BaseAdapter.MassDataMode) 
			{
				// Outside mass data mode, a request from 1 to Cycles-1 is honored. Zero, negative
				// or too large requests fall back to Cycles, so nRows 0 with Cycles 1000 yields
				// 1000 rows.
				if( ((nRows > 0)&& (nRows < Cycles))) 
				{
					m_AggregateRows = nRows;
					nRowsLoc = nRows;
					rowCount = nRowsLoc;
				}
				else
				{
					m_AggregateRows = Cycles;
					nRowsLoc = Cycles;
					rowCount = nRowsLoc;
				}
			}
			else
				rowCount = Math.Min(nRows, Cycles - m_AggregateRows);

			// In mass data mode m_AggregateRows counts rows across calls. With Cycles 1000, 900
			// rows done and nRows 250, the call yields 100 rows; once the total reaches Cycles, it
			// returns 0.
			if((BaseAdapter.MassDataMode)&& (m_AggregateRows >= (Cycles)))
				return nOut = 0;

			nOut = 0;
			for (int i=0; i<rowCount; i++) 
			{
				// Only visible fields get a value. Each value is appended to that field's
				// RowValues, so the visible fields stay aligned by row.
				foreach(Field field in Fields) 
				{
					if (field.Visible)
					{
						// CurrentField must be set before GetTestRow so per-field processing
						// refers to this field.
						CurrentField = field;       // immer auf dem aktuellen Field arbeiten!
					
						TestDataAdapterField fieldOut = (TestDataAdapterField)field;				
						rv = fieldOut.GetTestRow();

						fieldOut.RowValues.Add(rv);
					}
				}
                m_Rows++;
                nOut++;
				
				if (BaseAdapter.MassDataMode)
					m_AggregateRows++;
				
				RaiseEventAfterRowProcceeded();			
				// Cancel is checked after the row is counted and the event is raised, so a
				// cancelled run still returns the row it finished.
				if (Cancel) 
					break;
			}			
			return nOut;
		}

		protected override int Write(int MaxRows, bool bInit) 
		{
			throw new Exception("Diese Funktion steht im TestDataAdapter nicht zur Verfügung!");
		}

		private int DoWork(int nRows, bool bFirst) 
		{
			return this.Read(nRows, bFirst);						
		}

		protected override DialogResult ShowConfigDialog() 
		{
			TestDataAdapterConfig cfg = new TestDataAdapterConfig();
			cfg.Adapter = this;
			return cfg.ShowDialog();
		}


		/// <summary>
		/// Gibt eine neue <strong>TestDataAdapterField</strong>-Klasse zurück
		/// </summary>
		public override Field NewField() 
		{
				return new TestDataAdapterField();
		}

		public override void LoadXML(XmlNode node) 
		{
			base.LoadXML(node);
			if (CurrentNode != null) 
			{
				XmlNode tmpNode=null;
				// A missing Cycles node leaves the current value unchanged. 1000 is passed to
				// GetNodeValueInteger as its fallback.
				tmpNode = CurrentNode.SelectSingleNode("Cycles");
				if (tmpNode != null) 
				{
					Cycles = GetNodeValueInteger(tmpNode, 1000);
				}
			}
		}
		public override void SaveXML(XmlNode node) 
		{
			base.SaveXML(node);
			
			if (CurrentNode != null) 
			{				
				XmlNode tmpNode;
				tmpNode = CreateNode("Cycles", Cycles);				
				CurrentNode.AppendChild(tmpNode);
			}
		}

		public Int32 Cycles 
		{
			get 
			{ 
				return cycles;
			}
			set 
			{
				cycles = value;
			}
		}
	}
}
