/*
 * Describes how one field gets random test data and produces those values. The settings cover one
 * of four kinds of value: a string of random characters, a number in a range, a date or time in a
 * range, or a pick from a fixed list. LoadXML and SaveXML read and write these settings as child
 * nodes of the field's XML node, optionally after the base Field data. GetTestRow uses the current
 * settings to build one RowValue. When Unique is on it redraws up to 50 times and records each
 * accepted value in a table that lasts until ClearControlValues replaces it. All instances draw
 * from one shared random generator that is created on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Before any load or set, the defaults are type None, lengths 0 to 50, numbers 0 to 1000, and
	/// date only without time. The date range covers the whole year current at construction, from
	/// its first day to its last second.
	/// </summary>
	public class TestDataAdapterField : Field
	{
		#region Variables

		/// <summary>
		/// True if load/save only random values
		/// </summary>
		bool bool_OnlyForTestData = false;

		/// <summary>
		/// Type of random values
		/// </summary>
		RandomValueType randomValueType = RandomValueType.None;

		/// <summary>
		/// True if Unique values
		/// </summary>
		bool unique = false;

		/// <summary>
		/// List of values used to obtaning random values
		/// </summary>
		List<string> listValues = null;			

		#region String

		/// <summary>
		/// True if fixed length
		/// </summary>
		private bool fixedLength = false;

		/// <summary>
		/// From this length
		/// </summary>
		private int lengthFrom = 0;

		/// <summary>
		/// To this length
		/// </summary>
		private int lengthTo = 50;

		/// <summary>
		/// List of chars to generate strings
		/// </summary>
		private string charsToUse = string.Empty;

		#endregion
		#region Number

		/// <summary>
		/// From this number
		/// </summary>
		private double numberFrom = 0;

		/// <summary>
		/// To this number
		/// </summary>
		private double numberTo = 1000;

		#endregion
		#region DateTime

		/// <summary>
		/// True if use date
		/// </summary>
		private bool bool_UseDate = true;

		/// <summary>
		/// True if use time
		/// </summary>
		private bool bool_UseTime = false;

		/// <summary>
		/// From this date
		/// </summary>
		private DateTime dateTimeFrom = new DateTime(DateTime.Now.Year, 1, 1);

		/// <summary>
		/// To this date
		/// </summary>
		private DateTime dateTimeTo = new DateTime(DateTime.Now.Year, 12, 31, 23, 59, 59);

		#endregion

		/// <summary>
		/// Table for unique values
		/// </summary>
        Hashtable hashtable_UniqueValues = new Hashtable();

		#endregion

		#region Constructor

		/// <summary>
		/// Leaves bool_OnlyForTestData false, so LoadXML and SaveXML also run the base Field
		/// versions.
		/// </summary>
		public TestDataAdapterField()
		{  
		}

		/// <param name="OnlyForTestData">
		/// True to load or save only lazy options
		/// </param>
		internal TestDataAdapterField(bool OnlyForTestData)
		{
			// When true, LoadXML and SaveXML skip the base Field handling and only read or write
			// the random-value child nodes of the node they are given.
			bool_OnlyForTestData = OnlyForTestData;
		}

		#endregion

		/// <summary>
		/// Carregamos os dados pelo XML
		/// </summary>
		public override void LoadXML(XmlNode node)
		{
			// In test-data-only mode the node is simply stored as CurrentNode. Otherwise
			// base.LoadXML runs first and loading continues with whatever CurrentNode it leaves. A
			// null CurrentNode ends the load with every setting unchanged.
			if (!bool_OnlyForTestData) base.LoadXML(node); else CurrentNode = node;
            if (CurrentNode == null)
            {
                return;
            }

            XmlNode localNode = null;

            #region Load Common Values

            localNode = CurrentNode.SelectSingleNode("RandomValue");

            if (localNode != null)
            {
                // The type is set through the property, so None or List also clears unique. A
                // missing RandomValue node leaves the type as it was rather than resetting it to
                // None.
                RandomValueType = (RandomValueType)GetNodeAttributeInteger(localNode, "Type", Convert.ToInt32(RandomValueType.None));
            }

            // Only the child nodes of the chosen type are read, and any missing node leaves that
            // setting at its current value.
            switch (RandomValueType)
            {
                case RandomValueType.Number:
                    localNode = CurrentNode.SelectSingleNode("NumberFrom");
                    if (localNode != null)
                    {
                        this.NumberFrom = GetNodeValueDouble(localNode, 0);
                    }

                    localNode = CurrentNode.SelectSingleNode("NumberTo");
                    if (localNode != null)
                    {
                        this.NumberTo = GetNodeValueDouble(localNode, 1000);
                    }
                    break;
                case RandomValueType.String:
                    localNode = CurrentNode.SelectSingleNode("FixedLength");
                    if (localNode != null)
                    {
                        this.FixedLength = GetNodeValueBoolean(localNode, false);
                    }

                    // SaveXML omits LengthFrom when FixedLength is true. In that case LengthFrom
                    // keeps its prior value, which is 0 on a new instance.
                    localNode = CurrentNode.SelectSingleNode("LengthFrom");
                    if (localNode != null)
                    {
                        this.LengthFrom = GetNodeValueInteger(localNode, 0);
                    }

                    localNode = CurrentNode.SelectSingleNode("LengthTo");
                    if (localNode != null)
                    {
                        this.LengthTo = GetNodeValueInteger(localNode, 50);
                    }

                    localNode = CurrentNode.SelectSingleNode("CharsToUse");
                    if (localNode != null)
                    {
                        // An empty value here makes the CharsToUse getter fall back to its
                        // built-in alphabet on the next read.
                        this.CharsToUse = GetNodeValue(localNode, "");
                    }
                    break;
                case RandomValueType.DateTime:
                    localNode = CurrentNode.SelectSingleNode("UseDate");
                    if (localNode != null)
                    {
                        this.UseDate = GetNodeValueBoolean(localNode, true);
                    }

                    localNode = CurrentNode.SelectSingleNode("UseTime");
                    if (localNode != null)
                    {
                        this.UseTime = GetNodeValueBoolean(localNode, false);
                    }

                    localNode = CurrentNode.SelectSingleNode("DateTimeFrom");
                    if (localNode != null)
                    {
                        this.DateTimeFrom = GetNodeValueDateTime(localNode);
                    }

                    localNode = CurrentNode.SelectSingleNode("DateTimeTo");
                    if (localNode != null)
                    {
                        this.DateTimeTo = GetNodeValueDateTime(localNode);
                    }
                    break;

                case RandomValueType.List:
                    localNode = CurrentNode.SelectSingleNode("ListValues");

                    XmlNodeList nl = localNode.SelectNodes("Value");

                    if (nl != null)
                    {
                        foreach (XmlNode n in nl)
                        {
                            // Each Value child is appended in document order to ListValues, which
                            // keeps any entries it already held.
                            ListValues.Add(GetNodeValue(n, ""));
                        }
                    }

                    break;


            }

            // Read last, after the type is set, because the RandomValueType setter clears unique
            // for None and List. The value is written to the field directly.
            localNode = CurrentNode.SelectSingleNode("Unique");
            if (localNode != null)
                this.unique = GetNodeValueBoolean(localNode, false);
            #endregion

            

        }

		/// <summary>
		/// Salvamos os dados em XML
		/// </summary>
		public override void SaveXML(XmlNode node)
		{
            // Mirrors LoadXML: in test-data-only mode only the random-value settings are written,
            // as children of the given node.
            if (bool_OnlyForTestData) CurrentNode = node; else base.SaveXML(node);
            if (CurrentNode == null)
            {
                return;
            }

            XmlNode localNode = null;

            #region Save Common Values


            // No RandomValue node is written for None. Because LoadXML keeps the current type when
            // that node is missing, a saved None field reloads with whatever type the instance
            // already had.
            if (RandomValueType != RandomValueType.None)
            {
                localNode = CreateNode("RandomValue");
                SetNodeAttribute(localNode, "Type", Convert.ToInt32(RandomValueType));
                CurrentNode.AppendChild(localNode);
            }

            switch (RandomValueType)
            {
                case RandomValueType.Number:

                    localNode = CreateNode("NumberFrom", NumberFrom);
                    CurrentNode.AppendChild(localNode);

                    localNode = CreateNode("NumberTo", NumberTo);
                    CurrentNode.AppendChild(localNode);
                    break;
                case RandomValueType.String:
                    localNode = CreateNode("FixedLength", FixedLength);
                    CurrentNode.AppendChild(localNode);

                    // LengthFrom is written only for variable lengths, because GetTestRow uses
                    // LengthTo alone as the length when FixedLength is true.
                    if (!FixedLength)
                    {
                        localNode = CreateNode("LengthFrom", LengthFrom);
                        CurrentNode.AppendChild(localNode);
                    }


                    localNode = CreateNode("LengthTo", LengthTo);
                    CurrentNode.AppendChild(localNode);

                    // Going through the getter means an empty setting is saved as the 63-character
                    // default alphabet, which the getter has also stored in the field by then.
                    localNode = CreateNode("CharsToUse", CharsToUse);
                    CurrentNode.AppendChild(localNode);

                    break;
                case RandomValueType.DateTime:
                    localNode = CreateNode("UseDate", UseDate);
                    CurrentNode.AppendChild(localNode);

                    localNode = CreateNode("UseTime", UseTime);
                    CurrentNode.AppendChild(localNode);

                    localNode = CreateNode("DateTimeFrom", DateTimeFrom);
                    CurrentNode.AppendChild(localNode);

                    localNode = CreateNode("DateTimeTo", DateTimeTo);
                    CurrentNode.AppendChild(localNode);
                    break;

                case RandomValueType.List:
                    // Values go under one ListValues node as Value children, the shape LoadXML
                    // reads back.
                    localNode = CreateNode("ListValues");

                    foreach (string value in ListValues)
                    {
                        XmlNode n = CreateNode("Value", value);
                        localNode.AppendChild(n);
                    }

                    CurrentNode.AppendChild(localNode);

                    break;
            }

            // Unique is written only when true and when the type is not None or List. This matches
            // the RandomValueType setter and GetTestRow, which both force it off for those types.
            if (unique && RandomValueType != RandomValueType.None && RandomValueType != RandomValueType.List)
            {
                localNode = CreateNode("Unique", unique);
                CurrentNode.AppendChild(localNode);
            }
            #endregion
        }

		#region Prop

		#region Common

		/// <summary>
		/// Property to store Random Value
		/// </summary>
		[DefaultValue(RandomValueType.None)]
		public RandomValueType RandomValueType
		{
            get
            {
                return randomValueType;
            }
            set
            {
                randomValueType = value;

                // GetTestRow also sets Unique to false for these types before its uniqueness check
                // runs.
                if (randomValueType == RandomValueType.None || randomValueType == RandomValueType.List)
                {
                    unique = false;
                }
            }
		}
		#endregion
		#region String

		/// <summary>
		/// Property to store Unique
		/// </summary>
		[DefaultValue(true)]
		public bool Unique
		{
            get
            {
                return unique;
            }
            set
            {
                // Setting true while the type is None or List does not last, because the next
                // GetTestRow call resets it to false.
                unique = value;
            }
		}

		[Browsable(false)]
		public List<string> ListValues
		{
            get
            {
                // Never returns null: the list is created on first access, so LoadXML, SaveXML and
                // GetTestRow use it without null checks.
                if (listValues == null)
                {
                    listValues = new List<string>();
                }

                return listValues;
            }
		}

		/// <summary>
		/// Property to store FixedLength
		/// </summary>
		[System.ComponentModel.Category("String")]
		[DefaultValue(false)]
		public bool FixedLength
		{
            get
            {
                return fixedLength;
            }
            set
            {
                fixedLength = value;
            }
		}

		/// <summary>
		/// Property to store LengthFrom
		/// </summary>
		[System.ComponentModel.Category("String")]
		[DefaultValue(0)]
		public int LengthFrom
		{
            get
            {
                return lengthFrom;
            }
            set
            {
                lengthFrom = value;
            }
		}

		/// <summary>
		/// Property to store LengthTo
		/// </summary>
		[System.ComponentModel.Category("String")]
		[DefaultValue(50)]
		public int LengthTo
		{
            get
            {
                return lengthTo;
            }
            set
            {
                lengthTo = value;
            }
		}

		/// <summary>
		/// Property to store CharsToUse
		/// </summary>
		[System.ComponentModel.Category("String")]
		public string CharsToUse
		{
			get
			{				
				// An empty character set is replaced on first read by the digits, a space, and
				// each letter as an upper then lower case pair ("0123456789 AaBb...Zz"), 63
				// characters in all. The result is stored in the field, so later reads see it and
				// an empty set never reaches GetTestRow.
				if (charsToUse.Length == 0)
				{
					char ch = '0';
					for(;ch <= '9';ch++)
						charsToUse += ch.ToString();

					charsToUse += " ";

                    ch = 'A';
                    for(;ch <= 'Z';ch++)
						charsToUse += ch.ToString() + ch.ToString().ToLower();
				}
				return charsToUse;
			}   
			set
			{
				charsToUse = value;
			}
		}

    	#endregion
		#region Number

		/// <summary>
		/// Property to store NumberFrom
		/// </summary>
		[System.ComponentModel.Category("Number")]
		[DefaultValue(0d)]
		public double NumberFrom
		{
			get
            {
                return numberFrom;
            }
			set
            {
                numberFrom = value;
            }
		}

		/// <summary>
		/// Property to store NumberTo
		/// </summary>
		[System.ComponentModel.Category("Number")]
		[DefaultValue(1000d)]
        public double NumberTo
		{
			get
            {
                return numberTo;
            }
			set
            {
                numberTo = value;
            }
		}

		#endregion
		#region DateTime

		/// <summary>
		/// Property to store UseDate
		/// </summary>
		[System.ComponentModel.Category("DateTime")]
		[DefaultValue(true)]
		public bool UseDate
		{
			get
            {
                return bool_UseDate;
            }
            set
            {
                bool_UseDate = value;
            }
		}

		/// <summary>
		/// Property to store UseTime
		/// </summary>
		[System.ComponentModel.Category("DateTime")]
		[DefaultValue(false)]
		public bool UseTime
		{
            get
            {
                return bool_UseTime;
            }
            set
            {
                bool_UseTime = value;
            }
		}

		/// <summary>
		/// Property to store DateTimeFrom
		/// </summary>
		[System.ComponentModel.Category("DateTime")]
		public DateTime DateTimeFrom
		{
            get
            {
                return dateTimeFrom;
            }
            set
            {
                dateTimeFrom = value;
            }
		}

		/// <summary>
		/// Property to store DateTimeTo
		/// </summary>
		[System.ComponentModel.Category("DateTime")]
		public DateTime DateTimeTo
		{
            get
            {
                return dateTimeTo;
            }
            set
            {
                dateTimeTo = value;
            }
		}

		#endregion

		#endregion

		/// <summary>
		/// Starts a new uniqueness table, so values produced earlier no longer count as taken.
		/// Until this is called, the table keeps every value this instance has accepted, across
		/// calls.
		/// </summary>
		internal void ClearControlValues()
		{
			hashtable_UniqueValues = new Hashtable();
		}

		/// <summary>
		/// Gera uma linha de dados
		/// </summary>
		internal RowValue GetTestRow()
		{
			RowValue value = null;

			bool bool_Ok = false;

			int i = 0;
			
			// Each pass draws one candidate and the loop stops at the first one accepted. Without
			// Unique a single pass runs; with Unique at most 50 draws are tried.
			for(;i < 50;i++)
			{
				switch (RandomValueType)
				{
					// Covers None and any other type: an empty RowValue with Unique forced off, so
					// the first pass accepts it. This changes the Unique property on the instance,
					// not just for this call.
					default:
						Unique = false;
						value = new RowValue();
						break;
					case RandomValueType.String:
					{
						string returnValue = string.Empty;

						// The bounds are ordered first and the exclusive upper bound of
						// Random.Next gets +1. So From 5 and To 3 give lengths 3, 4 or 5.
						int li_MinLength = Math.Min(LengthFrom, LengthTo);
						int li_MaxLength = Math.Max(LengthFrom, LengthTo);

						int li_AleatoryLength;

						// A fixed length uses LengthTo as given, not the larger bound, so From 5
						// and To 3 with FixedLength yield exactly 3 characters.
						if (!FixedLength)
							li_AleatoryLength = Random.Next(li_MinLength, li_MaxLength + 1);
						else
							li_AleatoryLength = LengthTo;

						for (int j2 = 0;j2 < li_AleatoryLength; j2++)
						{
							// Each character is picked uniformly by index from CharsToUse, whose
							// getter refills an empty setting before this read.
							int li_CharIndex = Random.Next(0, CharsToUse.Length);

							returnValue += CharsToUse[li_CharIndex];
						}

						value = new RowValue(returnValue, this);

						break;
					}
					case RandomValueType.Number:
					{
						// Ordering the bounds lets a reversed From and To behave like the normal
						// range.
						double ll_Min = Math.Min(NumberFrom, NumberTo);
						double ll_Max = Math.Max(NumberFrom, NumberTo);

						double ll_Random = 0;

                        do
						{
							// Equal bounds return that value directly. Otherwise the redraw loop
							// could never produce a fractional value that equals the bound. The
							// same holds for whole-number types when no whole number lies in range.
							if (ll_Min == ll_Max || (!(DataType == DataType.Decimal || DataType == DataType.Currency || DataType == DataType.Double) && Math.Ceiling(ll_Min) > ll_Max))
							{
								ll_Random = ll_Min;
							}
							else
							{
								// Random.Next takes only whole numbers and its upper bound is
								// exclusive, so both bounds are rounded down and 1 is added to the
								// top. For example, From 1.5 and To 3.2 draw 1..3, and for
								// fractional data types a fraction in [0,1) is added. Results
								// outside [1.5, 3.2] are thrown away by the loop condition.
								ll_Random = Random.Next(Convert.ToInt32(Math.Floor(ll_Min)), Convert.ToInt32(Math.Floor(ll_Max)) + 1);

								if (DataType == DataType.Decimal || DataType == DataType.Currency || DataType == DataType.Double)
									ll_Random += Random.NextDouble();
							}

						}while (ll_Random > ll_Max || ll_Random < ll_Min);

						// Fractional types keep the double. Other types are converted to a 64-bit
						// integer, which rounds to nearest with ties to even. So equal bounds of
						// 2.5 give 2, and bounds 2.3 to 2.7 with no whole number between them give
						// 2.
						if (DataType == DataType.Decimal || DataType == DataType.Currency || DataType == DataType.Double)
							value = new RowValue(ll_Random, this);
						else
							value = new RowValue(Convert.ToInt64(ll_Random), this);
                        break;
					}
					case RandomValueType.DateTime:
					{
						DateTime dateTimeToGo = DateTime.Now;
						// The earlier bound becomes dateTimePart and the later becomes
						// dateTimeLimit, whichever order From and To were given in.
						DateTime dateTimePart = DateTimeFrom > DateTimeTo ? DateTimeTo : DateTimeFrom;
						DateTime dateTimeLimit = DateTimeFrom >= DateTimeTo ? DateTimeFrom:DateTimeTo;

						do
						{

							#region Adjuste dateparts to same base

							// Without a date only the time of day counts, so both bounds move to
							// one common day. With a date but no time, both are cut to midnight.
							// These steps repeat on every pass but give the same result after the
							// first.
							if (!UseDate)
							{
								dateTimePart = new DateTime(1970,1,1, dateTimePart.Hour,dateTimePart.Minute, dateTimePart.Second);
								dateTimeLimit = new DateTime(1970,1,1, dateTimeLimit.Hour,dateTimeLimit.Minute, dateTimeLimit.Second);
								// The times of day are ordered again after moving them onto the same day.
								if (dateTimePart > dateTimeLimit)
								{
									DateTime dateTimeSwap = dateTimePart;
									dateTimePart = dateTimeLimit;
									dateTimeLimit = dateTimeSwap;
								}
							}
							else if (!UseTime)
							{
								dateTimePart = new DateTime(dateTimePart.Year, dateTimePart.Month, dateTimePart.Day);
								dateTimeLimit = new DateTime(dateTimeLimit.Year, dateTimeLimit.Month, dateTimeLimit.Day);
							}

							#endregion

							#region Ajust Time Parts and call them

							dateTimeToGo = dateTimePart;

							// Bounds that are equal after trimming leave only one possible value,
							// which is returned at once without drawing.
							if (dateTimePart == dateTimeLimit)
							{
								break;
							}

							TimeSpan ts1 = dateTimeLimit - dateTimePart;

							long TotalTicks = 0;
							long TicksFromDays = 0;
							long TicksFromSeconds = 0;

							// The draw is a whole number of days from 0 to ts1.Days and, when time
							// is in use, a second of the day from 0 to 86399. Both are turned into
							// ticks (10,000,000 per second) and added. For a range of 1 day 22
							// hours the day part is 0 or 1, so candidates reach almost 2 days past
							// the start, and any beyond the limit are rejected below.
							if(UseDate) TotalTicks = Random.Next(0, ts1.Days + 1);
							if (UseTime) TicksFromSeconds = Random.Next(0, 3600 * 24);
							TicksFromDays = TicksFromSeconds * 1000 * 1000 * 10;

							TicksFromDays += TotalTicks * 3600 * 24 * 1000 * 1000 * 10;

							ts1 = new TimeSpan(TicksFromDays);

							// The span was built from whole seconds, so adding its seconds,
							// minutes, hours and days parts adds the whole drawn offset.
							dateTimeToGo = dateTimeToGo.AddSeconds(ts1.Seconds);
							dateTimeToGo = dateTimeToGo.AddMinutes(ts1.Minutes);
							dateTimeToGo = dateTimeToGo.AddHours(ts1.Hours);
							dateTimeToGo = dateTimeToGo.AddDays(ts1.Days);
							#endregion

							#region if not use date or use Time, then ignore the other part

							// The candidate is trimmed again to the parts in use, so date-only
							// results fall at midnight and time-only results sit on the common
							// day. This matches the trimmed bounds it is compared with next.
							if (UseDate)
							{
								if (!UseTime)
								{
									dateTimeToGo = new DateTime(dateTimeToGo.Year, dateTimeToGo.Month, dateTimeToGo.Day);
								}
							}
							else dateTimeToGo = new DateTime(1970, 1, 1, dateTimeToGo.Hour, dateTimeToGo.Minute, dateTimeToGo.Second);

							#endregion

							#region Test if is break point

							// The inner loop repeats until a candidate lands between the trimmed
							// bounds, both inclusive.
							if (dateTimeToGo <= dateTimeLimit && dateTimeToGo >= dateTimePart)
								break;
							
							#endregion

						}while(true);

						value = new RowValue(dateTimeToGo, this);
						break;
					}
					case RandomValueType.List:
						Unique = false;
						// With an empty list, Random.Next(0, 0) returns 0. That fails the index
						// check below and yields an empty RowValue instead of an index error.
						int li_Random = Random.Next(0, ListValues.Count);

						if (li_Random < ListValues.Count)
						{
							value = new RowValue(ListValues[li_Random], this);
						}
						else
						{
							value = new RowValue();
						}
						break;
				}

                // Uniqueness compares the raw drawn value, before it is converted to the field's
                // data type below, using the hashtable's key equality.
                if (Unique)
				{
					if (!hashtable_UniqueValues.ContainsKey(value.Value))
					{
						bool_Ok = true;
						hashtable_UniqueValues.Add(value.Value, null);
						break;
					}
				}
				else
				{
					bool_Ok = true;
					break;
				}
			}

			// Reached only when all 50 draws repeated earlier values. For example, once all 63
			// one-character strings over the default alphabet are taken, every further call fails
			// here until ClearControlValues runs.
			if (!bool_Ok)
				throw new Exception(RM.GetString("TestDataAdapterField_1001"));

            // The accepted value is tagged with the field's DataType, and its content is replaced
            // by what GetTypedValue returns for that type.
            if (value != null)
            {
                value.DataType = DataType;
                value.Value = value.GetTypedValue(DataType);
            }

			return value;
		}

        #region Properties and globals
        /// <summary>
        /// One generator, created on first use and kept in a static field, serves every instance,
        /// so all fields draw from a single sequence.
        /// </summary>
        private static Random Random
        {
            get
            {
                if (random != null)
                    return random;

                random = new Random();
                return random;
            }
        }

        private static Random random = null;
        #endregion
    }
}
