using System;

namespace TelveRio.Core
{
	/// <summary>
	/// Data type of a field, a parameter or a heater value; String (0) counts as untyped.
	/// </summary>
	public enum DataType
	{
		String = 0,
		Integer = 1,
		Decimal = 2,
		Double = 3,
		Currency = 4,
		Boolean = 5,
		Date = 6,
		Time = 7,
		DateTime = 8,
		RAW = 9
	}

	/// <summary>
	/// Side of a step: the read (source) or the write (export) definition.
	/// </summary>
	public enum DefinitionType
	{
		Read = 0,
		Write = 1
	}

	/// <summary>
	/// What a pipe joins: a field or a heater at each end.
	/// </summary>
	public enum PipeType
	{
		OutFieldInField = 0,
		OutFieldInHeater = 1,
		OutHeaterInField = 2,
		OutHeaterInHeater = 3
	}

	/// <summary>
	/// Index of a field image in Field.GetImageList().
	/// </summary>
	public enum ImageIndex
	{
		None = 0,
		Adapter = 1,
		Field = 2,
		PrimaryKeyRead = 3,
		PrimaryKeyWrite = 4,
		PrimaryKeyIdRead = 5,
		PrimaryKeyIdWrite = 6,
		AutoIncrementRead = 7,
		AutoIncrementWrite = 8,
		InMemorySortASC = 24,
		InMemorySortDESC = 25
	}

	/// <summary>
	/// What is dragged on the design surface.
	/// </summary>
	public enum DragDropType
	{
		None = 0,
		FieldOut = 1,
		FieldIn = 2,
		HeaterOut = 3,
		HeaterIn = 4
	}

	/// <summary>
	/// Palette tab of a heater.
	/// </summary>
	public enum HeaterCategory
	{
		Common = 0,
		String = 1,
		Number = 2,
		DateTime = 3,
		Control = 4,
		Others = 5
	}

	/// <summary>
	/// When a heater runs: with its pipes (Standard), at the start or end of a step, or once each row.
	/// </summary>
	public enum HeaterRunAt
	{
		Standard = 0,
		Start = 1,
		End = 2,
		EachRow = 3
	}

	public enum ValueDirection
	{
		IN = 0,
		OUT = 1
	}

	public enum TextAlignment
	{
		Left = 0,
		Right = 1,
		Center = 2
	}

	public enum FHMessageType
	{
		Info = 0,
		Warning = 1,
		Error = 2,
		Debug = 3
	}

	/// <summary>
	/// Sides an adapter serves.
	/// </summary>
	public enum AdapterDirection
	{
		Read = 0,
		Write = 1,
		Both = 2
	}

	public delegate void FHMessageEvent(object sender, FHMessageEventArgs e);
	public delegate void DefinitionChangedEvent(object sender, FHDefinitionChangedEventArgs e);
	public delegate void AfterRowProceededEvent(object sender, AfterRowProceededEventArgs e);
	public delegate void FitterStartEvent(object sender, EventArgs e);
	public delegate void FitterFinishEvent(object sender, FHFitterFinishEventArgs e);
	public delegate void BeforeExecutingStepEvent(object sender, FHBeforeExecutingEventArgs e);
	public delegate void AfterExecutingStepEvent(object sender, FHAfterExecutingEventArgs e);
}

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// How an adapter works: row by row in memory, as mass data, or both.
	/// </summary>
	public enum AdapterWork
	{
		None = 0,
		Memory = 1,
		Massdata = 2,
		Both = 3
	}

	public enum Delimitation
	{
		CutChar = 0,
		FixLength = 1,
		LineBased = 2
	}

	public enum LineBreaks
	{
		Default = 0,
		Unix = 1,
		UserDefinedChar = 2
	}

	public enum RandomValueType
	{
		None = 0,
		String = 1,
		Number = 2,
		DateTime = 3,
		List = 4
	}

	/// <summary>
	/// SQL Server isolation levels; the name, with blanks for underscores, goes into the SET statement.
	/// </summary>
	public enum TransactionIsolationLevel
	{
		READ_UNCOMMITTED = 0,
		READ_COMMITTED = 1,
		REPEATABLE_READ = 2,
		SNAPSHOT = 3,
		SERIALIZABLE = 4
	}

	public enum SqlServerLoginMode
	{
		Windows = 0,
		SqlServer = 1
	}
}

namespace TelveRio.Core.Controls
{
	public delegate void FormatChangedEvent(object sender, EventArgs e);
	public delegate void ColumnChanged(object sender, SelectedColumnChangedEventArgs e);
	public delegate void SizeOfColumnChanged(object sender, SizeOfColumnChangedEventArgs e);
	public delegate void TestDataTypeChangedEventHandler(object sender, TestDataTypeChangedEventArgs e);
}
