/*
 * Extends DataColumn with schema details kept next to the standard column properties: a separate
 * ordinal and column name, primary-key and byte-array flags, a provider-specific type, a provider
 * type code, the column size and the numeric scale. Every property simply stores and returns its
 * value.
 */
using System;
using System.Data;

namespace TelveRio.Core.Adapter
{
    public class FHDataColumn : DataColumn
    {
        #region inner vars
        /// <summary>
        /// The integer settings start at -1, the name empty, the flags false and the type null
        /// until a caller assigns them.
        /// </summary>
        private int _mFHOrdinal = -1;
        private string _mFHColumnName = string.Empty;
        private bool _mbPrimaryKey = false;
        private bool _mbByteArray = false;
        private Type _mType = null;
        private int _mColumnSize = -1;
        private int _mNumericScale = -1;
        private int _mProviderType = -1;
        #endregion

        public FHDataColumn() : base()
        {
        }

        #region props

        public int FHOrdinal
        {
            get { return _mFHOrdinal; }
            set { _mFHOrdinal = value; }
        }

        /// <summary>
        /// FHColumnName and FHOrdinal are separate from DataColumn.ColumnName and Ordinal, so
        /// setting them neither renames nor moves the column within its table.
        /// </summary>
        public string FHColumnName
        {
            get { return _mFHColumnName; }
            set { _mFHColumnName = value; }
        }

        public bool PrimaryKey
        {
            get { return _mbPrimaryKey; }
            set { _mbPrimaryKey = value; }
        }

        public Type ProviderSpecificDataType
        {
            get { return _mType; }
            set { _mType = value; }
        }

        public int ColumnSize
        {
            get { return _mColumnSize; }
            set { _mColumnSize = value; }
        }

        public int NumericScale
        {
            get { return _mNumericScale; }
            set { _mNumericScale = value; }
        }

        public int ProviderType
        {
            get { return _mProviderType; }
            set { _mProviderType = value; }
        }

        public bool IsByteArray
        {
            get { return _mbByteArray; }
            set { _mbByteArray = value; }
        }

        #endregion
    }
}
