/*
 * Writes the adapter's buffered record values into an Excel worksheet and keeps a DataTable
 * recording what happened to each record. When Write is called with bInit, or when the workbook or
 * worksheet has changed, it saves the previous workbook, opens the target again and rebuilds the
 * result table. It can also write a header row and clear old rows before writing. Each record is
 * then updated in place, appended at the next free row, or recorded as ignored. Write returns the
 * number of records it handled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;


namespace TelveRio.Core.Adapter {
	public	partial	class	ExcelAdapter	:	BaseAdapter	{
		static ExcelAdapter() {
			// These static fields are shared by every ExcelAdapter instance and are initialized
			// once per type.
			s_InstanceCount = 0;
			s_ExcelApplication = null;
			s_OpenedFiles = new List<string>();
		}

		#region Methods
		/// <summary>
		/// Write
		/// </summary>
		protected override Int32 Write(Int32 MaxRows, Boolean bInit) {
			Boolean bCreateNew = workbookChanged();
			Boolean bAppend = worksheetChanged();
			if (bInit || bCreateNew || bAppend) {
				if (bInit) {
					InitWork();
				}
				if (FullFilename.Trim().Length > 0) {
					if (bCreateNew && m_ActiveWorkbook != null) {
						// In test mode, the previous workbook is saved only when a temporary file
						// name exists.
						if (!OnlyTest || m_TempFileName != null) {
							ActiveWorkbook.Save();
						}
					}
					//Destroy WorkbooksObject
					ActiveSheet = null;
					ActiveWorkbook = null;

					m_CurrentRow = 0;

					Open(false);
					// Test runs do not add the file to CreatedFiles, and a file that is already
					// listed is not added a second time.
					if (!(OnlyTest) && !(CreatedFiles.Contains(this.FullFilename))) {
						CreatedFiles.Add(this.FullFilename);
					}

					if ((!bAppend && !bAppend) || m_dt == null) {
						m_dt = new DataTable();
						// The two leading bookkeeping columns hold the aggregate row number and
						// the action taken. One Object column is added for each visible field.
						m_dt.Columns.Add(" FH Row ",typeof(Int64));
						m_dt.Columns.Add(" FH Action ");
						foreach (Field field in Fields) {
							if (field.Visible) {
								DataColumn datacolumn = new DataColumn(field.Name, typeof(Object));
								m_dt.Columns.Add(datacolumn);
							}
						}
					}

					ResetCounters();
					// The result of ReplaceParameter(RowFrom) is converted with Convert.ToInt32,
					// so a value that is not numeric throws here.
					m_FirstRowIndex = Convert.ToInt32(ReplaceParameter(RowFrom));
					// Write first line as field names?
					if (FirstLineFieldNames) {
						for (int i=0;i<Fields.Count;i++) {
							 if (Fields[i].Visible) {
									// The "@" text format keeps Excel from converting field names
									// into numbers or dates.
									ActiveSheet.Cells(m_FirstRowIndex, m_FirstColumnIndex + i).NumberFormat = "@";
									// The column offset is the field's position in Fields, so a
									// hidden field leaves an empty column.
									ActiveSheet.Cells(m_FirstRowIndex, m_FirstColumnIndex + i).Value2 = Fields[i].Name;
									ActiveSheet.Cells(m_FirstRowIndex, m_FirstColumnIndex + i).Font.Bold = FirstLineFormatBold;
							 }
						}
						// Data begins on the row below the header.
						m_FirstRowIndex++;
					}

					m_WriteRowIndex = FindRow();
					// Clear Contents ?
					if (ClearRowsBeforeImport) {
						for (Int32 i = 0; i < Fields.Count; i++) {
							if (Fields[i].Visible) {
								// The cleared range runs from the first data row down to the row
								// returned by FindRow, one visible column at a time.
								dynamic range = ActiveSheet.Range(ActiveSheet.Cells(m_FirstRowIndex, m_FirstColumnIndex + i), ActiveSheet.Cells(m_WriteRowIndex, m_FirstColumnIndex + i));
								range.ClearContents();
							}
						}
						// After clearing, writing starts again at the first data row.
						m_WriteRowIndex = m_FirstRowIndex;
					}
					m_CurrentFileName = FullFilename;
					m_CurrentSheetName = ReplaceParameter(Worksheet);
				} else {
					throw new Exception(string.Format(RM.GetString("ExcelAdapter_1002"), "WRITE"));
				}
			}

			Int32 rowcount = 0;
			Int32 recordCount = 0;
			if (this.Fields.Count > 0) {
				recordCount = RowValuesCount;
			}

			for (int recordIndex = 0; recordIndex < recordCount; recordIndex++) {
				// The check is recordIndex > MaxRows, so up to MaxRows + 1 rows are written; with
				// MaxRows of 10, indexes 0 to 10 are processed.
				if ((MaxRows > 0) && (recordIndex > MaxRows))
					break;

				m_AggregateRows++;
				DataRow dataRow = null;
				var action = "";
				var isUpdate = false;
				List<Int32> found = null;
				if (Update) {
					found = FindMatchingRows(recordIndex);
					isUpdate = found != null && found.Count > 0;
				}
				if (isUpdate) {
					m_RowsUpdated++;
					if (found.Count > 1 ) {
						if (OnlyTest) {
							RaiseFHMessageWarning(AggregateRows, RM.GetString("ExcelAdapter_1015"));
						}
						else {
							RaiseFHMessageWarning(AggregateRows, RM.GetString("ExcelAdapter_1016"));
						}
					}
					action = "update";
					foreach (Int32 foundrow in found) {
						dataRow = CreateDataRow(recordIndex, foundrow, true);
					}

				} else if (!Append) {
					dataRow = m_dt.NewRow();
					foreach (Field field in Fields) {
						if (field.Visible) {
							// Ignored records are only copied into the result table and are not
							// written to the sheet.
							dataRow[field.Name] = field.RowValues[recordIndex].GetTypedValue();
						}
					}
					action = "ignore";
				} else {
					m_RowsInserted++;
					action = "append";
					dataRow = this.CreateDataRow(recordIndex, m_WriteRowIndex + m_CurrentRow,false);
				}

				// Store information about the import in " FH Row " and " FH Action ".
				dataRow[" FH Row "] = AggregateRows;
				dataRow[" FH Action "] = action;
				// Rows beyond 100000 are still logged and counted but are not kept in the table.
				if (m_dt.Rows.Count < 100000) {
					m_dt.Rows.Add(dataRow);
				}
				WriteToLogfile(recordIndex, action);

				rowcount++;
				m_Rows++;
				// Only appended rows move the write position. With m_WriteRowIndex 5, two appends
				// put the next append at row 7.
				if (!isUpdate && action != "ignore") {
					m_CurrentRow++;
				}
				RaiseEventAfterRowProcceeded();
				// In MassDataMode the loop stops after one record.
				if (Cancel || MassDataMode) {
					break;
				}
			}
			return rowcount;
		}

		private void ResetCounters() {
			m_RowsInserted = 0;
			m_RowsUpdated = 0;
		}

		private	String	FullFilename {
			get { 
				// An empty or null Workbook yields an empty name, which makes Write throw.
				if (Workbook != null && Workbook.Length > 0) {
					return Path.GetFullPath(ReplaceParameter(Workbook));
				} else {
					return "";
				}
			}
		}

		public override string Filename {
			get { return Workbook; }
			set { Workbook = value; }
		}
		#endregion
	}
}
