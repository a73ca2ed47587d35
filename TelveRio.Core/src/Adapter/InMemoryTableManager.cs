/*
 * Holds the in-memory tables of a flow and answers simple SELECT queries against them. Each
 * InMemoryTable pairs an ID and a name with a DataTable that is created on first access; the
 * manager is a list of these, searched by ID or by case-insensitive name. InitFlow walks the write
 * and read definitions of every step, and RegisterAdapter adds each missing column, typed Object,
 * to the table whose ID the adapter references, so tables must already be in the list. Execute
 * parses a restricted SELECT, filters rows with DataTable.Select and returns one value or a count.
 * Reset empties every table.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// Pairs an ID and a name with a DataTable; the manager finds tables by either of them.
    /// </summary>
    internal class InMemoryTable : IDisposable
    {
        #region class attributes
        private System.Data.DataTable m_Table;
        /// <summary>
        /// A new GUID is generated unless the two-argument constructor supplies one.
        /// </summary>
        private Guid m_ID = Guid.NewGuid();
        private string m_Name = string.Empty;
        #endregion

        #region constructors
        internal InMemoryTable(string tableName)
        {
            Name = tableName;
        }

        internal InMemoryTable(string tableName, Guid id)
        {
            ID = id;
            Name = tableName;
        }
        #endregion

        #region IDispose
        /// <summary>
        /// The Dispose method clears all managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion // IDispose

        #region  public get/setter
        public System.Data.DataTable Table
        {
            get
            {
                // Created lazily and named after the table; CaseSensitive set to false makes
                // string comparisons in Select filters ignore case.
                if (m_Table == null)
                {
                    m_Table = new System.Data.DataTable(Name);
                    m_Table.CaseSensitive = false;
                }
                return m_Table;
            }
            set { m_Table = value; }
        }

        public Guid ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        #endregion

        #region internal get/setter
        internal string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        #endregion

        #region public methodes
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }

    /// <summary>
    /// A list of tables; entries are added through the list methods, and Dispose empties every
    /// table through Reset.
    /// </summary>
    internal class InMemoryTableManager : System.Collections.Generic.List<InMemoryTable>, System.IDisposable
    {
        #region constructors
        internal InMemoryTableManager()
        {
        }
        #endregion

        #region IDispose

        /// <summary>
        /// The Dispose method clears all managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Reset();
        }
        #endregion // IDispose

        #region public methodes

        /// <summary>
        /// The Exists method checks if a table exist in the list
        /// </summary>
        /// <param name="name">The table name that should be checked.</param>
        /// <returns>true if the table exist otherwise false.</returns>
        public bool Exists(string name)
        {
            // Names are compared upper-cased, so Orders and ORDERS count as the same table.
            foreach (InMemoryTable table in this)
            {
                if (table.Name.ToUpper() == name.ToUpper())
                    return true;
            }
            return false;
        }

        public bool ContainsTable(Guid id)
        {
            foreach (InMemoryTable table in this)
            {
                if (table.ID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The Reset method empties and disposes the data tables of all entries in the list.
        /// </summary>
        public void Reset()
        {
            // Reading Table creates a DataTable when none exists, so the null check passes for
            // every entry; after Reset the next access yields a new empty table without columns,
            // so columns must be registered again before use.
            foreach (InMemoryTable table in this)
            {
                if (table.Table != null)
                {
                    table.Table.Rows.Clear();
                    table.Table.Dispose();
                    table.Table = null;
                }
            }
        }

        /// <summary>
        /// The Execute method parse and process a sql command on the in memory database
        /// </summary>
        public Object Execute(string sql)
        {
            // Accepts only two forms: SELECT column FROM table WHERE filter [ORDER BY sort], which
            // returns the column value of the first matching row or null if none match, and SELECT
            // COUNT(*) FROM table [WHERE filter], which returns the number of matching rows.
            // Keywords are found case-insensitively but need a space on each side.
            Object result = null;
            bool isOK = false;
            string table = string.Empty;
            string wherePart = string.Empty;
            string sortPart = string.Empty;
            string columnPart = string.Empty;
            int start;
            int pos;
            bool count = false;

            sql = sql.Trim();
            try
            {
                ///////////////////////
                // SELECT Part mit count(*) ....
                start = 0;
                // The query must start with SELECT; a match at any other position leaves isOK
                // false and ends in the syntax error.
                pos = sql.IndexOf("SELECT ", 0, StringComparison.OrdinalIgnoreCase);
                if (pos == 0)
                {
                    ///////////////////////
                    // SELECT .....
                    start = pos;
                    pos = sql.IndexOf(" FROM ", start, StringComparison.OrdinalIgnoreCase);
                    if (pos >= 0)
                    {
                        // get the column names or the count()
                        columnPart = sql.Substring(7, pos - 7);
                        if (columnPart.StartsWith("["))
                            columnPart = columnPart.Substring(1);
                        if (columnPart.EndsWith("]"))
                            columnPart = columnPart.Substring(0, columnPart.Length - 1);

                        // COUNT(*) anywhere in the column text switches to counting, and the
                        // column name is then not validated.
                        if (columnPart.IndexOf("COUNT(*)", StringComparison.OrdinalIgnoreCase) >= 0)
                            count = true;

                        ///////////////////////
                        // FROM Part mit WHERE und ORDER BY ....
                        start = pos + 6;
                        pos = sql.IndexOf(" WHERE ", start, StringComparison.OrdinalIgnoreCase);
                        // A plain column query needs WHERE; COUNT(*) may go without it, in which
                        // case the rest of the string is taken as the table name.
                        if (pos >= 0 || count)
                        {
                            //  ' FROM' Teil kann bei count(*) auch ohne WHERE vorkommen
                            if (count && pos < 0)
                                table = sql.Substring(start).Trim();
                            else
                                table = sql.Substring(start, pos - start);
                            if (table.StartsWith("["))
                                table = table.Substring(1);
                            if (table.EndsWith("]"))
                                table = table.Substring(0, table.Length - 1);

                            if (pos >= 0)
                            {
                                // ' WHERE ' available
                                start = pos + 7;

                                // The first ORDER BY after WHERE splits the filter from the sort,
                                // e.g. WHERE Id = 5 ORDER BY Price DESC gives wherePart "Id = 5"
                                // and sortPart "Price DESC".
                                pos = sql.IndexOf(" ORDER BY ", start, StringComparison.OrdinalIgnoreCase);
                                if (pos >= 0)
                                {
                                    wherePart = sql.Substring(start, pos - start);
                                    start = pos + 10;
                                    sortPart = sql.Substring(start);
                                }
                                else
                                    wherePart = sql.Substring(start);

                                isOK = true;
                            }
                            else
                            {
                                // nur 'Select count(*) FROM .... '
                                if (count)
                                    isOK = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during parsing, such as a substring out of range, is traced and
                // reported as the same syntax error as a malformed query.
                TelveRio.Core.FHTrace.Write(ex);
                isOK = false;
            }

            if (isOK == false)
            {
                // Fehlerhaftes Syntax - Abbruch
                throw new Exception(TelveRio.Core.RM.GetString("InMemoryAdapterConfig_1006"));
            }
            else
            {
                InMemoryTable inMemoryTable;
                System.Data.DataRow[] selectDataRows = null;

                ///////////////////////
                // Alles scheinbar syntaktisch korrekt
                if (Exists(table) == false)
                    throw new Exception(string.Format(TelveRio.Core.RM.GetString("InMemoryAdapterConfig_1007"), table));

                // Exists and the indexer both match the name case-insensitively, so this lookup
                // finds the table that Exists confirmed.
                inMemoryTable = this[table];
                if (count == false)
                {
                    if (inMemoryTable.Table.Columns.Contains(columnPart) == false)
                        throw new Exception(string.Format(TelveRio.Core.RM.GetString("InMemoryAdapterConfig_1008"), columnPart, table));
                }

                try
                {
                    // The WHERE text is passed to DataTable.Select as its filter expression and
                    // the ORDER BY text as its sort; a COUNT(*) query without WHERE passes an
                    // empty filter, which selects all rows.
                    if (sortPart.Length > 0)
                        selectDataRows = inMemoryTable.Table.Select(wherePart, sortPart);
                    else
                        selectDataRows = inMemoryTable.Table.Select(wherePart);

                    if (selectDataRows != null)
                    {
                        if (count)
                        {
                            result = selectDataRows.Length;
                        }
                        else
                        {
                            if (selectDataRows.Length > 0)
                            {
                                // Only the value from the first row is returned; if no row
                                // matches, result stays null.
                                result = selectDataRows[0][columnPart];
                            }
                        }
                    }
                    else
                    {
                        if (count)
                            result = 0;
                    }
                }
                catch (Exception ex)
                {
                    TelveRio.Core.FHTrace.Write(ex);
                    // Filter or sort errors are traced and rethrown with the syntax message
                    // followed by the original message.
                    throw new Exception(TelveRio.Core.RM.GetString("InMemoryAdapterConfig_1006") + " - " + ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// The InitFlow method create the in memory tables from a flow.
        /// </summary>
        /// <param name="flow"></param>
        public void InitFlow(TelveRio.Core.Flow flow)
        {
            // Write definitions are registered before read definitions in each step; since columns
            // are added only when missing, this order affects the column order, not the set of
            // columns.
            foreach (TelveRio.Core.Step step in flow.Steps)
            {
                foreach (BaseAdapter definitionAdapter in step.DefinitionWrite.Adapters)
                {
                    if (definitionAdapter is InMemoryAdapter)
                    {
                        RegisterAdapter((InMemoryAdapter)definitionAdapter);
                    }
                }
                foreach (BaseAdapter definitionAdapter in step.DefinitionRead.Adapters)
                {
                    if (definitionAdapter is InMemoryAdapter)
                    {
                        RegisterAdapter((InMemoryAdapter)definitionAdapter);
                    }
                }
            }
        }

        /// <summary>
        /// The RegisterAdapter method inseret a table from a Adapter
        /// </summary>
        /// <param name="inMemoryAdapter"></param>
        public void RegisterAdapter(InMemoryAdapter inMemoryAdapter)
        {
            // Tables are only looked up by the adapter's TableID, never created here, so an
            // adapter whose table is not in the list is ignored.
            InMemoryTable inMemoryTable = GetTable(inMemoryAdapter.TableID);
            if (inMemoryTable == null)
                return;

            foreach (Field field in inMemoryAdapter.Fields)
            {
                // Every column is typed Object, so it can hold any value; existing columns are
                // kept, which lets several adapters share one table.
                if (inMemoryTable.Table.Columns.Contains(field.Name) == false)
                {
                    System.Data.DataColumn column = new System.Data.DataColumn(field.Name, typeof(System.Object));
                    inMemoryTable.Table.Columns.Add(column);
                }
            }
        }
        #endregion // public methodes

        #region public get/setter

        public InMemoryTable GetTable(Guid id)
        {
            foreach (InMemoryTable table in this)
            {
                if (table.ID == id)
                    return table;
            }
            return null;
        }

        public InMemoryTable this[string name]
        {
            get
            {
                // Returns the first entry whose name matches case-insensitively, or null; Execute
                // checks Exists before it uses this lookup.
                name = name.ToUpper();
                foreach (InMemoryTable table in this)
                {
                    if (table.Name.ToUpper() == name)
                        return table;
                }
                return null;
            }
        }
        #endregion // public get/setter
    }
}
