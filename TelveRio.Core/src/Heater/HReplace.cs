/*
 * Replaces text in the string form of the first input. InitRun runs once per run and turns the
 * Find and Replace settings into the values used, resolving placeholders such as TAB or NEWLINE,
 * and loads a find/replace list from ReplaceList text or a ReplaceFile. DoWork then uses one of
 * four modes, checked in this order: HTML tag removal, the loaded list, an in-memory table, or the
 * single Find/Replace pair. Every mode except HTML calls ReplaceText per pair, which applies the
 * matching flags, and MatchesItsReplacement decides whether RepeatReplace needs another pass.
 * SaveXML writes list settings or table settings depending on the source in use, and LoadXML reads
 * them back.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Heater
{
	public class HReplace : BaseStringHeater
	{
		public HReplace()
		{
			this.m_DisplayName	= "Replace";
			this.m_Image 		= LoadBitmapResource("Replace.bmp");
			this.m_MultiIN		= false;
		}

		#region Properties
			/// <summary>
			/// Parallel lists filled by InitRun, entry i of findlist pairs with entry i of
			/// replacelist; both are null when neither ReplaceFile nor ReplaceList is set.
			/// </summary>
			private List<string>	replacelist			= null;
			private List<string>	findlist			= null;
		
			/// <summary>
			/// True until InitRun runs; Reset with InitNewRun sets it again, so the next DoWork
			/// reloads the list and placeholders.
			/// </summary>
			private bool initRun = true;
			/// <summary>
			/// Set by InitRun from the Find placeholder: HTML tag mode, or newline mode with its
			/// lone "\n" and "\r" fallback.
			/// </summary>
			private bool IsHtml = false;
			private bool IsNewLine = false;

			private bool _WholeStringCompare = false;
			private bool _IgnoreCase = false;
			private bool _OnlyFirstMatch = false;
			private bool _StartsWith = false;
			private bool _EndsWith = false;
			private bool _RepeatReplace = false;
			private bool _CompleteReplace = false;

			private string _Find			= string.Empty;
			private string _Replace			= string.Empty;
			/// <summary>
			/// The Find and Replace values after InitRun has turned their placeholders into real
			/// characters; the single-pair and HTML modes use these.
			/// </summary>
			private string _FindValue		= string.Empty;
			private string _ReplaceValue	= string.Empty;
			/// <summary>
			/// This sentinel means that when nothing matches, the input stays as it is; any other
			/// value replaces the input in that case.
			/// </summary>
			private string _DefaultIfNoMatch = " -<INPUT VALUE>- ";
			private string _ReplaceList		= "";
			private string _ReplaceFile		= "";
			/// <summary>
			/// Starts as the system default ANSI code page and is used only to read ReplaceFile.
			/// </summary>
			private int _CodePage			= System.Text.Encoding.Default.CodePage;
			/// <summary>
			/// Empty means the Delimiter getter fills it from the registry on first read.
			/// </summary>
			private string _Delimiter		= string.Empty;
			private int _ColumnFind			= 1;
			private int _ColumnReplace		= 2;
			private bool _CancelListProcessingAfterFirstMatch = true;
			private string _InMemoryTableName = string.Empty;
			private Guid _InMemoryTableID	= Guid.Empty;
			private string _InMemorySearchField = string.Empty;
			private string _InMemoryReplaceField = string.Empty;
		
			public string Find
			{
				get 
				{
					if (this._Find == null)
					{
						this._Find = string.Empty;
					}
					return this._Find;
				}
				set 
				{
					this._Find = value;
				}
			}

			public string Replace 
			{
				get 
				{
					if (this._Replace == null)
					{
						this._Replace = string.Empty;
					}
					return this._Replace;
				}
				set { this._Replace = value; }
			}

			public bool WholeStringCompare
			{
				get{ return this._WholeStringCompare; }
				set { this._WholeStringCompare = value; }
			}

			public bool IgnoreCase
			{
				get{ return this._IgnoreCase; }
				set { this._IgnoreCase = value; }
			}

			public bool OnlyFirstMatch
			{
				get{ return this._OnlyFirstMatch; }
				set { this._OnlyFirstMatch = value; }
			}

			public bool StartsWith
			{
				get{ return this._StartsWith; }
				set { this._StartsWith = value; }
			}

			public bool EndsWith
			{
				get{ return this._EndsWith; }
				set { this._EndsWith = value; }
			}

			public bool RepeatReplace
			{
				get{ return this._RepeatReplace; }
				set { this._RepeatReplace = value; }
			}

			public bool CompleteReplace
			{
				get{ return this._CompleteReplace; }
				set { this._CompleteReplace = value; }
			}

			public string DefaultIfNoMatch
			{
				get{ return this._DefaultIfNoMatch; }
				set { this._DefaultIfNoMatch = value; }
			}

			public string ReplaceList
			{
				get{ return this._ReplaceList; }
				set
				{ 
					// ReplaceList and ReplaceFile exclude each other: a non-empty value in either
					// setter clears the other.
					this._ReplaceList = value; 
					if (this._ReplaceList.Length != 0)
						this._ReplaceFile = string.Empty;
				}
			}

			public string ReplaceFile
			{
				get{ return this._ReplaceFile; }
				set
				{ 
					this._ReplaceFile = value; 
					if (this._ReplaceFile.Length != 0)
						this._ReplaceList = string.Empty;
				}
			}
			public int CodePage
			{
				get{ return this._CodePage; }
				set
				{
					// GetEncoding throws for an unknown code page, so only valid values are
					// stored; otherwise the old value stays and an error message is raised.
					try
					{
						System.Text.Encoding.GetEncoding(value);
						this._CodePage = value; 
					}
					catch (Exception ex)
					{
						FHTrace.Write(ex);
						base.RaiseFHMessageError(string.Empty, ex);
					}
				}
			}

			public string Delimiter
			{
				get
				{ 
					// When empty, it reads the user's list separator ("sList" under Control
					// Panel\International) with "," as the fallback and caches it.
					if (this._Delimiter.Length == 0)
					{
						FHRegistry r = new FHRegistry();
						r.RegKey = @"Control Panel\International\";
						this._Delimiter = r.GetUserValue("sList", ",").ToString();
					}
					return this._Delimiter; 
				}
				set
				{ 
					this._Delimiter = value; 
					// Assigning an empty string goes through the getter above and ends up with the
					// registry value.
					if (this._Delimiter.Length == 0)
						this._Delimiter = this.Delimiter;
				}
			}

			public int ColumnFind
			{
				get{ return this._ColumnFind; }
				set
				{ 
					// Columns are 1-based; values outside 1..9999 become 1 here and 2 for
					// ColumnReplace.
					this._ColumnFind = value;
					if (this._ColumnFind < 1 || this._ColumnFind > 9999)
						this._ColumnFind = 1;
				}
			}

			public int ColumnReplace
			{
				get{ return this._ColumnReplace; }
				set
				{ 
					this._ColumnReplace = value;
					if (this._ColumnReplace < 1 || this._ColumnReplace > 9999)
						this._ColumnReplace = 2;
				}
			}

			public bool CancelListProcessingAfterFirstMatch
			{
				get{ return this._CancelListProcessingAfterFirstMatch; }
				set { this._CancelListProcessingAfterFirstMatch = value; }
			}

			public string InMemoryTableName
			{
				get{ return this._InMemoryTableName; }
				set
				{ 
					this._InMemoryTableName = value; 
				}
			}

			public Guid InMemoryTableID
			{
				get{ return this._InMemoryTableID; }
				set { this._InMemoryTableID = value; }
			}

			public string InMemorySearchField
			{
				get{ return this._InMemorySearchField; }
				set { this._InMemorySearchField = value; }
			}

			public string InMemoryReplaceField
			{
				get{ return this._InMemoryReplaceField; }
				set { this._InMemoryReplaceField = value; }
			}
		#endregion

		public override void DoWork(Pipe pipe)
		{
			// InitRun runs before the input check, so settings are loaded even on a call without
			// input.
			if (initRun)
			{
				this.InitRun();
			}
			if (this.InValues.Count == 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			// A null typed value skips all replacing and leaves the output unset.
			object inValue = this.InValues[0].GetTypedValue();
			if (inValue != null)
			{
				string inString	= inValue.ToString();
				if (!this.IsHtml)
				{
					#region ReplaceString
					if (this.findlist != null)
					{
						bool ReplaceDone = false;
						bool Repeat = true;

						// One pass applies every list entry in order. With RepeatReplace the
						// passes repeat until a pass changes nothing but entries whose replacement
						// holds their find text; without it exactly one pass runs. With
						// CancelListProcessingAfterFirstMatch a pass stops at the first entry that
						// matched.
						while(Repeat)
						{
							Repeat = false;
							for(int i=0; i<this.findlist.Count; i++)
							{
								// defaultReplace is false, so DefaultIfNoMatch is handled once
								// below rather than per entry.
								if (this.ReplaceText(ref inString, this.findlist[i], this.replacelist[i], false))
								{
									ReplaceDone = true;
									Repeat = Repeat || !this.MatchesItsReplacement(this.findlist[i], this.replacelist[i]);
									if (this.CancelListProcessingAfterFirstMatch)
									{
										break;
									}
								}
							}

							if (!this.RepeatReplace)
							{
								break;
							}
							if (!Repeat)
							{
								break;
							}
						}
						// In list mode the default is applied whenever no entry matched, whether
						// or not CompleteReplace is set; it goes through ReplaceParameter first.
						if (!ReplaceDone && this.DefaultIfNoMatch.CompareTo(" -<INPUT VALUE>- ") != 0)
						{
							inString = this.ReplaceParameter(this.DefaultIfNoMatch);
						}

					}
					else if (this.InMemoryTableID != Guid.Empty)
					{
						bool ReplaceDone = false;
						bool Repeat = true;

						#region Check Attributes
						// The table and both columns are checked first, and each missing one
						// raises its own error message.
						if (!Adapter.InMemoryAdapter.GetTables().ContainsTable(this.InMemoryTableID))
						{
							this.RaiseFHMessageError(
								string.Format(RM.GetString("HReplace_1003"),
								this.InMemoryTableName,this.InMemoryTableID.ToString()));
						}

						DataTable data = Adapter.InMemoryAdapter.GetTables().GetTable(this.InMemoryTableID).Table;
						if (!data.Columns.Contains(this.InMemorySearchField))
						{
							this.RaiseFHMessageError(
								string.Format(RM.GetString("HReplace_1004"),
								this.InMemorySearchField,this.InMemoryTableName));
						}
						if (!data.Columns.Contains(this.InMemoryReplaceField))
						{
							this.RaiseFHMessageError(
								string.Format(RM.GetString("HReplace_1004"),
								this.InMemoryReplaceField,this.InMemoryTableName));
						}
						#endregion

						// Without WholeStringCompare the table rows act like list entries, with
						// the same pass and repeat rules as list mode.
						if (!this.WholeStringCompare)
						{
							while(Repeat)
							{
								Repeat = false;
								foreach(DataRow row in data.Rows)
								{
									if (this.ReplaceText(ref inString, row[this._InMemorySearchField].ToString(), 
										row[this._InMemoryReplaceField].ToString(), false))
									{
										ReplaceDone = true;
										Repeat = Repeat || !this.MatchesItsReplacement(row[this._InMemorySearchField].ToString(), row[this._InMemoryReplaceField].ToString());
										if (this.CancelListProcessingAfterFirstMatch)
										{
											break;
										}
									}
								}

								if (!this.RepeatReplace)
								{
									break;
								}
								if (!Repeat)
								{
									break;
								}
							}
						}
						else //Compare whole string --> Search in Database
						{
							// With WholeStringCompare the table is queried for the row whose
							// search field equals the whole input; single quotes are doubled so
							// the value stays one SQL literal, e.g. O'Neil becomes 'O''Neil'. A
							// non-null result replaces the input.
							string inFilter = string.Format("select {0} from {1} where {2} = '{3}'", 
								this.InMemoryReplaceField,
								data.TableName,
								this.InMemorySearchField,
								inString.Replace("'", "''"));

							//Filter
							object replace = Adapter.InMemoryAdapter.GetTables().Execute(inFilter);
							if (replace != null)
							{
								ReplaceDone = true;
								inString = replace.ToString();
							}
						}

						if (!ReplaceDone && this.DefaultIfNoMatch.CompareTo(" -<INPUT VALUE>- ") != 0)
						{
							inString = this.ReplaceParameter(this.DefaultIfNoMatch);
						}	
					}
					else
					{
						bool ReplaceDone = false;
						bool Repeat = true;

						while(Repeat)
						{
							// The single pair applies DefaultIfNoMatch after the loop when
							// CompleteReplace is set and no pass matched.
							Repeat = this.ReplaceText(ref inString, this._FindValue, this._ReplaceValue, false);
							// In NEWLINE mode "\r\n" is tried first; only when it is not found are
							// lone "\n" and "\r" replaced by the same replacement.
							if (this.IsNewLine && !Repeat)
							{
								if (this.ReplaceText(ref inString, "\n", this._ReplaceValue, false))
								{
									Repeat = true;
								}
								if (this.ReplaceText(ref inString, "\r", this._ReplaceValue, false))
								{
									Repeat = true;
								}
							}
							if (Repeat)
							{
								ReplaceDone = true;
							}

							// One pass without RepeatReplace. With it, passes go on while a pass
							// matches; for example find two spaces and replace one space turns "a
							// b" into "a  b" and then "a b", and the third pass ends the loop. A
							// replacement that holds its find text stops after one pass.
							if (!this.RepeatReplace || this.MatchesItsReplacement(this._FindValue, this._ReplaceValue))
							{
								break;
							}
						}
						if (!ReplaceDone && this.CompleteReplace && this.DefaultIfNoMatch.CompareTo(" -<INPUT VALUE>- ") != 0)
						{
							inString = this.ReplaceParameter(this.DefaultIfNoMatch);
						}
					}
					#endregion
				}
				else 
					#region ReplaceHTML
					inString = Regex.Replace(inString, "<.*?>", this._ReplaceValue);
				#endregion

				// The output is set only when there was a typed input value.
				this.OutValues[pipe].Value = inString;
				base.DoWork(pipe);

			}
			else
			{
				// no input value
				base.DoWork(pipe);
			}

		}

		private void InitRun()
		{
			if (this.initRun)
			{
				// Cleared first, so the settings are read at most once per run, even if the
				// replace file is missing.
				this.initRun = false;

				// With no file and no list the lists stay null, so DoWork falls through to table
				// or single-pair mode.
				if (this.ReplaceFile.Length == 0 && this.ReplaceList.Length == 0)
				{
					this.replacelist	= null;
					this.findlist		= null;
				}
				else
				{
					string data = string.Empty;
					
					if (this.ReplaceFile.Length == 0)
					{
						data = this.ReplaceList;
					}
					else
					{
						// The file name goes through ReplaceParameter, and the file is read with
						// the CodePage encoding.
						string file = this.ReplaceParameter(this.ReplaceFile);
						if (!File.Exists(file))
						{
							// The error shows the full path and InitRun returns before building
							// lists or resolving the Find and Replace placeholders.
							RaiseFHMessageError(string.Format(RM.GetString("HReplace_1000"), Path.GetFullPath(file)), null);
							return;
						}
						data = File.ReadAllText(file, System.Text.Encoding.GetEncoding(this.CodePage));
					}

					

					this.replacelist	= new List<string>();
					this.findlist		= new List<string>();
					StringReader reader = new StringReader(data);
					string line = null;
					while((line = reader.ReadLine()) != null)
					{
						string[] values;
						// The placeholders " -<TAB>- " and " -<SPACE>- " stand for a tab and a
						// space. StringSplitOptions.None keeps empty fields, so column positions
						// stay fixed: "a;;b" split on ";" gives "a", "" and "b".
						if (this.Delimiter.CompareTo(" -<TAB>- ") == 0)
						{
							values = line.Split(new string[1]{"\t"}, StringSplitOptions.None);
						}
						else if (this.Delimiter.CompareTo(" -<SPACE>- ") == 0)
						{
							values = line.Split(new string[1]{" "}, StringSplitOptions.None);
						}
						else
						{
							values = line.Split(new string[1]{this.Delimiter}, StringSplitOptions.None);
						}
			
						// A line with too few fields is skipped with a warning per missing column;
						// a blank line gives one empty field, so with the default columns 1 and 2
						// it is skipped with the ColumnReplace warning.
						if (this.ColumnFind <= values.Length && this.ColumnReplace <= values.Length)
						{
							this.findlist.Add(values[this.ColumnFind-1]);
							this.replacelist.Add(values[this.ColumnReplace-1]);
						}
						else
						{
							if (this.ColumnFind > values.Length)
							{
								string msg = string.Format(RM.GetString("HReplace_1001"), line);
								base.RaiseFHMessageWarning(msg);
							}
							if (this.ColumnReplace > values.Length)
							{
								string msg = string.Format(RM.GetString("HReplace_1002"), line);
								base.RaiseFHMessageWarning(msg);
							}
						}
					}
				}

				// HTML mode leaves _FindValue as it was, because it matches tags with a regex
				// instead.
				if (this.Find.CompareTo(" -<HTML Tags>- ") == 0 )
				{
					this.IsHtml = true;
					this.IsNewLine = false;
				}
				else if (this.Find.CompareTo(" -<NEWLINE>- ") == 0 )
				{
					this._FindValue = "\r\n";
					this.IsNewLine = true;
					this.IsHtml = false;
				}
				else
				{
					this.IsNewLine = false;
					this.IsHtml = false;
					if (this.Find.CompareTo(" -<TAB>- ") == 0 )
					{
						this._FindValue = "\t";
					}
					else if (this.Find.CompareTo(" -<SPACE>- ") == 0 )
					{
						this._FindValue = " ";
					}
					else
					{
						this._FindValue = this.Find;
					}
				}

				// Replace accepts the NEWLINE, TAB and SPACE placeholders but not the HTML one;
				// any other text is used literally.
				if (this.Replace.CompareTo(" -<NEWLINE>- ") == 0 )
				{
					this._ReplaceValue = "\r\n";
				}
				else if (this.Replace.CompareTo(" -<TAB>- ") == 0 )
				{
					this._ReplaceValue = "\t";
				}
				else if (this.Replace.CompareTo(" -<SPACE>- ") == 0 )
				{
					this._ReplaceValue = " ";
				}
				else
				{
					this._ReplaceValue = this.Replace;
				}
			}
		}

		/// <summary>
		/// A pair whose replacement holds its find text matches again on every pass, so it asks
		/// for no further pass of RepeatReplace.
		/// </summary>
		private bool MatchesItsReplacement(string find, string replace)
		{
			// Both sides go through ReplaceParameter as in ReplaceText, and IgnoreCase applies.
			// Find "a" with replace "aa" returns true, so no extra pass is asked for and the text
			// does not keep growing.
			find = this.ReplaceParameter(find);
			return find.Length > 0 && this.ReplaceParameter(replace).IndexOf(find, this.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
		}

		/// <summary>
		/// Applies one find/replace pair to inString in place and returns whether it matched under
		/// the current flags; StartsWith, EndsWith and CompleteReplace only substitute after the
		/// search loop.
		/// </summary>
		private bool ReplaceText(ref string inString, string find, string replace, bool defaultReplace)
		{
			#region Start
			bool ReplaceDone		= false;
			int pos					= 0;
			int counter				= 0;
			StringComparison comp	= StringComparison.Ordinal;
			#endregion

			find = this.ReplaceParameter(find);
			replace = this.ReplaceParameter(replace);

			// An empty find never matches, so the pair returns false and leaves the string as it
			// is.
			if (find.Length > 0)
			{
				#region SetIgnoreCase
				if (this.IgnoreCase) 
					comp = StringComparison.OrdinalIgnoreCase; 
				#endregion

				#region FindReplace
				// The condition is always true, so the loop ends only through one of the breaks.
				while (this.EndsWith || (!this.EndsWith))
				{	
					if (this.EndsWith)
					{
						// EndsWith searches backwards for the last occurrence.
						pos = inString.LastIndexOf(find, inString.Length-1, comp);
					}
					else
					{
						// The forward search starts at counter, which lies past the text just
						// inserted, so find "a" with replace "aa" on "a" gives "aa" and stops.
						pos = inString.IndexOf(find, counter, comp);
						
					}
					if (pos < 0){break;}

					// StartsWith, EndsWith and WholeStringCompare only test the first position
					// found and stop; StartsWith is checked first. For StartsWith the first
					// occurrence must be at 0, and for EndsWith the last must end at the end of
					// the string.
					if (this.StartsWith)
						{if (pos == 0){ReplaceDone = true;}break;}
					if (this.EndsWith)
						{if (pos == inString.Length-find.Length){ReplaceDone = true;}break;}
					if (this.WholeStringCompare)
						{if (pos == 0 && find.Length == inString.Length){ReplaceDone = true;}break;}
					
					#region Replace
					ReplaceDone		= true;
					// CompleteReplace needs just one hit; the whole string is replaced after the
					// loop.
					if (this.CompleteReplace)
						{break;}
					// Example: "a-b-c" with find "-" and replace "+" becomes "a+b-c" with counter
					// 2, then "a+b+c".
					inString =  inString.Substring(0,pos) + replace + inString.Substring(pos + find.Length);
					counter = pos + replace.Length;
					if (this.OnlyFirstMatch){break;}
					#endregion
				}
				#endregion
			}

			#region EndReplace
			// With CompleteReplace any match replaces the whole input with the replacement, e.g.
			// "Hello world" with find "world" and replace "X" gives "X".
			if (this.CompleteReplace)
			{
				if (ReplaceDone)
				{
					inString = replace;
				}
				else if (defaultReplace)
				{
					// No caller in this class passes defaultReplace true; list, table and single-pair
					// callers apply DefaultIfNoMatch themselves after all entries.
					if (this.DefaultIfNoMatch.CompareTo(" -<INPUT VALUE>- ") != 0)
					{
						inString = this.ReplaceParameter(this.DefaultIfNoMatch);
					}
				}
			}
			else
			{
				if (ReplaceDone)
				{
					// The StartsWith match was at 0, so the prefix of find's length is swapped.
					if (this.StartsWith)
					{
						inString = replace + inString.Substring(find.Length);
					}
					else if (this.EndsWith)
					{
						// pos is the start of the last occurrence, which the check above found at
						// inString.Length - find.Length, so only the tail is replaced.
						inString =  inString.Substring(0,pos) + replace;
					}
				}
			}
				#endregion

			return ReplaceDone;
		}
	
		#region internal functions
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset(InitNewRun, RowFiltered);

			if (InitNewRun)
			{
				// Makes the next DoWork call InitRun again, which reloads the replace file and
				// placeholders.
				this.initRun = true;
			}
			
		}

		#endregion

		#region LoadXML
		public override void LoadXML(XmlNode node)
		{
			#region Start Version 4
			#region Heater Version 2.5
			// Missing nodes keep the current property values, except IgnoreCase and
			// OnlyFirstMatch, which fall back to false.
			base.LoadXML(node);

			if (this.CurrentNode == null)
			{
				return;
			}
			#endregion

			XmlNode RdWrNode = null;
			
			#region Find
			RdWrNode	= this.CurrentNode.SelectSingleNode("Find");
			this.Find			= this.GetNodeValueString(RdWrNode, this.Find);
			#endregion

			#region Replace
			RdWrNode	= this.CurrentNode.SelectSingleNode("Replace");
			this.Replace		= this.GetNodeValueString(RdWrNode, this.Replace);
			#endregion

			#region WholeStringCompare <Version2.8.5.8>
			RdWrNode	= this.CurrentNode.SelectSingleNode("WholeStringCompare");
			this.WholeStringCompare	= this.GetNodeValueBoolean(RdWrNode, this.WholeStringCompare);
			#endregion

			#region StartsWith <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("StartsWith");
			this.StartsWith		= this.GetNodeValueBoolean(RdWrNode, this.StartsWith);
			#endregion

			#region EndsWith <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("EndsWith");
			this.EndsWith		= this.GetNodeValueBoolean(RdWrNode, this.EndsWith);
			#endregion

			#region IgnoreCase <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("IgnoreCase");
			this.IgnoreCase	    = this.GetNodeValueBoolean(RdWrNode, false);
			#endregion

			#region OnlyFirstMatch  <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("OnlyFirstMatch");
			this.OnlyFirstMatch	= this.GetNodeValueBoolean(RdWrNode, false);
			#endregion

			#region RepeatReplace  <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("RepeatReplace");
			this.RepeatReplace	= this.GetNodeValueBoolean(RdWrNode, this._RepeatReplace);
			#endregion

			#region CompleteReplace  <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("CompleteReplace");
			this.CompleteReplace	= this.GetNodeValueBoolean(RdWrNode, this._CompleteReplace);
			#endregion

			#region DefaultIfNoMatch  <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("DefaultIfNoMatch");
			this.DefaultIfNoMatch	= this.GetNodeValueString(RdWrNode, this._DefaultIfNoMatch);
			#endregion

			#region ReplaceFile <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("ReplaceFile");
			// ReplaceFile is read before ReplaceList, and the setters clear each other when given
			// a non-empty value, so a non-empty list read later clears the file.
			this.ReplaceFile	= this.GetNodeValue(RdWrNode, this.ReplaceFile);
			#endregion

			#region CodePage <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("CodePage");
			this.CodePage	= this.GetNodeValueInteger(RdWrNode, this._CodePage);
			#endregion

			#region ReplaceList <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("ReplaceList");
			this.ReplaceList	= this.GetNodeValueString(RdWrNode, this.ReplaceList);
			#endregion

			#region Delimiter <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("Delimiter");
			// The raw field is the default, so a missing node with no delimiter set goes through
			// the setter to the registry separator.
			this.Delimiter	= this.GetNodeValueString(RdWrNode, this._Delimiter);
			#endregion

			#region ColumnFind <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("ColumnFind");
			this.ColumnFind	= this.GetNodeValueInteger(RdWrNode, this._ColumnFind);
			#endregion

			#region ColumnReplace <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("ColumnReplace");
			this.ColumnReplace	= this.GetNodeValueInteger(RdWrNode, this._ColumnReplace);
			#endregion

			#region CancelListProcessingAfterFirstMatch <Version2.8.0>
			RdWrNode	= this.CurrentNode.SelectSingleNode("CancelListProcessingAfterFirstMatch");
			this.CancelListProcessingAfterFirstMatch	= this.GetNodeValueBoolean(RdWrNode, this._CancelListProcessingAfterFirstMatch);
			#endregion

			#region InMemoryTableName <Version2.8.5.22>
			RdWrNode	= this.CurrentNode.SelectSingleNode("InMemoryTableName");
			this.InMemoryTableName	= this.GetNodeValueString(RdWrNode, this._InMemoryTableName);
			if (this._InMemoryTableName.Length > 0)
			{
				// The table ID is read from the ID attribute of the InMemoryTableName node, and
				// the search and replace fields are read only when a table name exists.
				this.InMemoryTableID	= new Guid(base.GetNodeAttributeString(RdWrNode, "ID", this._InMemoryTableID.ToString()));

				#region InMemorySearchField
				RdWrNode	= this.CurrentNode.SelectSingleNode("InMemorySearchField");
				this.InMemorySearchField	= this.GetNodeValueString(RdWrNode, this._InMemorySearchField);
				#endregion

				#region InMemoryReplaceField
				RdWrNode	= this.CurrentNode.SelectSingleNode("InMemoryReplaceField");
				this.InMemoryReplaceField	= this.GetNodeValueString(RdWrNode, this._InMemoryReplaceField);
				#endregion
			}

			#endregion

			#endregion
		}
		#endregion

		#region SaveXML
		public override void SaveXML(XmlNode node)
		{
			#region Version 4
			#region Heater Version 2.5
			// Returns early when the base class has no node to write into.
			base.SaveXML(node);
			if (this.CurrentNode == null)
			{
				return;
			}
			#endregion

			#region Start Version 4
			XmlNode RdWrNode = null;

			#region Find
			// Find and Replace are written only when non-empty; LoadXML keeps the current value
			// when a node is missing.
			if (this.Find.Length > 0)
			{
				RdWrNode	= this.CreateNode("Find");
				this.SetNodeValueString(RdWrNode, this.Find);
				this.CurrentNode.AppendChild(RdWrNode);
			}
			#endregion

			#region Replace
			if (this.Replace.Length > 0)
			{
				RdWrNode	= this.CreateNode("Replace");
				this.SetNodeValueString(RdWrNode, this.Replace);
				this.CurrentNode.AppendChild(RdWrNode);
			}
			#endregion

			#region WholeStringCompare <Version2.8.0>
			RdWrNode	= this.CreateNode("WholeStringCompare", this.WholeStringCompare);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region StartsWith <Version2.8.5.8>
			RdWrNode	= this.CreateNode("StartsWith", this.StartsWith);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region EndsWith <Version2.8.5.8>
			RdWrNode	= this.CreateNode("EndsWith", this.EndsWith);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region IgnoreCase <Version2.8.0>
			RdWrNode	= this.CreateNode("IgnoreCase", this.IgnoreCase);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region OnlyFirstMatch <Version2.8.0>
			RdWrNode	= this.CreateNode("OnlyFirstMatch", this.OnlyFirstMatch);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region RepeatReplace <Version2.8.0>
			RdWrNode	= this.CreateNode("RepeatReplace", this.RepeatReplace);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region CompleteReplace <Version2.8.0>
			// CompleteReplace and DefaultIfNoMatch are written only when CompleteReplace is set.
			if (this.CompleteReplace)
			{
				RdWrNode	= this.CreateNode("CompleteReplace", this.CompleteReplace);
				this.CurrentNode.AppendChild(RdWrNode);

				RdWrNode	= this.CreateNode("DefaultIfNoMatch");
				this.SetNodeValueString(RdWrNode, this.DefaultIfNoMatch);
				this.CurrentNode.AppendChild(RdWrNode);
			}
			#endregion

			// Table settings and list settings are saved exclusively: table settings when a table
			// ID is set, otherwise list settings only when a file or list exists.
			if (this.InMemoryTableID == Guid.Empty)
			{
				if (this.ReplaceFile.Length > 0 || this.ReplaceList.Length > 0)
				{
					#region Delimiter <Version2.8.0>
					RdWrNode	= this.CreateNode("Delimiter");
					this.SetNodeValueString(RdWrNode, this.Delimiter);
					this.CurrentNode.AppendChild(RdWrNode);
					#endregion

					#region ColumnFind <Version2.8.0>
					RdWrNode	= this.CreateNode("ColumnFind", this.ColumnFind);
					this.CurrentNode.AppendChild(RdWrNode);
					#endregion

					#region ColumnReplace <Version2.8.0>
					RdWrNode	= this.CreateNode("ColumnReplace", this.ColumnReplace);
					this.CurrentNode.AppendChild(RdWrNode);
					#endregion

					#region ReplaceFile <Version2.8.0>
					if (this.ReplaceFile.Length > 0)
					{
						RdWrNode	= this.CreateNode("ReplaceFile", this.ReplaceFile);
						this.CurrentNode.AppendChild(RdWrNode);

						RdWrNode	= this.CreateNode("CodePage", this.CodePage);
						this.CurrentNode.AppendChild(RdWrNode);
					}
					#endregion

					#region ReplaceList <Version2.8.0>
					if (this.ReplaceList.Length > 0)
					{
						RdWrNode	= this.CreateNode("ReplaceList");
						this.SetNodeValueString(RdWrNode, this.ReplaceList);
						this.CurrentNode.AppendChild(RdWrNode);
					}
					#endregion

					#region CancelListProcessingAfterFirstMatch <Version2.8.0>
					RdWrNode	= this.CreateNode("CancelListProcessingAfterFirstMatch", this.CancelListProcessingAfterFirstMatch);
					this.CurrentNode.AppendChild(RdWrNode);
					#endregion
				}
			}
			else
			{
				#region InMemoryTableName <Version2.8.5.22>
				RdWrNode	= this.CreateNode("InMemoryTableName", this.InMemoryTableName);

				// The ID goes into an attribute, which LoadXML reads back into InMemoryTableID.
				this.SetNodeAttribute(RdWrNode, "ID", this.InMemoryTableID.ToString());
				this.CurrentNode.AppendChild(RdWrNode);
				#endregion

				#region InMemorySearchField
				RdWrNode	= this.CreateNode("InMemorySearchField", this.InMemorySearchField);
				this.CurrentNode.AppendChild(RdWrNode);
				#endregion

				#region InMemoryReplaceField
				RdWrNode	= this.CreateNode("InMemoryReplaceField", this.InMemoryReplaceField);
				this.CurrentNode.AppendChild(RdWrNode);
				#endregion
			}

			#endregion
			#endregion
		}
		#endregion

		#region Show
		public override DialogResult ShowProperties()
		{
			// Opens the settings dialog bound to this heater, placed from the mouse position.
			frmReplace m_DialogHeater	= new frmReplace() { Heater = this };
            m_DialogHeater.Location = m_DialogHeater.PointToScreen(Control.MousePosition);
			return m_DialogHeater.ShowDialog();
		}
		#endregion

		public override int HelpFile
		{
			get { return 1067; }
		}

	}
}
