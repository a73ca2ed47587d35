using System;
using System.Data;
using System.IO;


namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// Helper to use TelveRio with a DataTable as Source or Target
    /// </summary>
    public class DataTableHelper
    {
        #region fields

        private string readFileName = string.Empty;
        private string writeFileName = string.Empty;
        private Flow flow;

        #endregion fields

        #region events
                
        public event EventHandler FitterAfterRow;

        #endregion events

        #region constructor

        /// <summary>
        /// Loads the definition file and prepares the DataTable adapters for reading and/or writing
        /// </summary>
        /// <param name="TelveRioDefinitionFile">A TelveRio Definition File</param>
        public DataTableHelper(string TelveRioDefinitionFile, bool read, bool write)
        {            
            if (Config.BinsIchImDebugMode)
            {
                this.flow = null;
            }

            if (!Config.BinsIchImDebugMode)
            {
                this.flow = null;
            }

            Config.LHelper = "<license-helper-key>";

            if (System.IO.File.Exists(TelveRioDefinitionFile))
            {
                this.flow = new Flow();
                this.flow.Load(TelveRioDefinitionFile);

                BaseAdapter abRead = this.flow.DefinitionRead.Adapter as BaseAdapter;
                BaseAdapter abWrite = this.flow.DefinitionWrite.Adapter as BaseAdapter;
                
                string readAdapter = string.Empty;
                string writeAdapter = string.Empty;
                // Adapters that are not a BaseAdapter leave an empty short name, which the check
                // below never treats as blocked.
                if (abRead != null) readAdapter = abRead.ShortName.ToUpper();
                if (abWrite != null) writeAdapter = abWrite.ShortName.ToUpper();

                // When the read or the write adapter is one of the blocked database adapters,
                // loading only succeeds inside the listed executables; otherwise the constructor
                // throws before the adapters are prepared.
                if (IsOwnAdapter(readAdapter, writeAdapter))
                {
                    // The file name is upper-cased so the comparison below ignores case, e.g.
                    // "TelveRio.exe" becomes "TELVERIO.EXE".
                    string fileName = System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath).ToUpper();
                 
                    if (!(fileName == "TELVERIO.EXE"
                        || fileName == "FHBATCH.EXE" 
                        || fileName == "MYOWNFH.EXE" 
                        || fileName == "MYOWNFHAPP.EXE" 
                        || fileName == "APPLICATIONSAMPLE.EXE"
                        ))
                        throw new Exception(RM.GetString("DataTableHelper_1003"));
                }
                
                if (read)
                {
                    // Clearing the assembly path and class name leaves the table to be supplied
                    // through the DataTable property. Only a DataTableAdapter is touched; other
                    // adapter types are left as loaded.
                    DataTableAdapter dtAb = abRead as DataTableAdapter;
                    if (dtAb != null)
                    {
                        dtAb.AssemblyPath = "";
                        dtAb.ClassName = "";
                    }
                }

                if (write)
                {
                    DataTableAdapter dtAb = abWrite as DataTableAdapter;
                    if (dtAb != null)
                    {
                        dtAb.AssemblyPath = "";
                        dtAb.ClassName = "";
                    }
                }
            }
            else
            {
                // Thrown when the definition file does not exist; no flow is loaded then.
                throw new FileNotFoundException(string.Format(RM.GetString("DataTableHelper_1000"), TelveRioDefinitionFile),
                    TelveRioDefinitionFile);
            }
        }

        #endregion constructors

        #region properties

        #region has to be public

        /// <summary>
        /// Filename to be read. Overrides the filename of a text file or Excel read adapter.
        /// </summary>
        public string ReadFileName
        {
            get { return readFileName; }
            set 
            {
                // Null is stored as an empty string so DoWork can test Length without a null
                // check.
                if (value == null)
                    readFileName = String.Empty;
                else    
                    readFileName = value;
            }
        }

        /// <summary>
        /// Filename to be written. Overrides the filename of a text file or Excel write adapter.
        /// </summary>
        public string WriteFileName
        {
            get { return writeFileName; }
            set
            {
                if (value == null)
                    writeFileName = String.Empty;
                else
                    writeFileName = value;
            }
        }

        /// <summary>
        /// The Flow loaded from the definition file
        /// </summary>
        public Flow Flow
        {
            get
            {
                return this.flow;
            }
        }

        /// <summary>
        /// Setting assigns the source DataTable of the read adapter, getting returns the DataTable
        /// of the write adapter. Both adapters must be of type DataTableAdapter.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                // Reading goes to the write adapter, because the filled table is the result of the
                // transfer. Any other adapter type throws instead of returning null.
                BaseAdapter ba = this.flow.DefinitionWrite.Adapter as BaseAdapter;

                if (ba is DataTableAdapter == false)
                    throw new InvalidAdapterException(RM.GetString("DataTableHelper_1001"));

                return (ba as DataTableAdapter).DataTable;
            }
            set
            {
                // Assigning goes to the read adapter, so it must happen before DoWork to serve as
                // the source.
                BaseAdapter ba = this.flow.DefinitionRead.Adapter as BaseAdapter;
                if (ba is DataTableAdapter == false)
                    throw new InvalidAdapterException(RM.GetString("DataTableHelper_1002"));

                (ba as DataTableAdapter).DataTable = value;
            }
        }

        #endregion has to be public

        #endregion properties

        #region methods

        /// <summary>
        /// An Alias to DoWork(-1)
        /// </summary>
        public int DoWork()
        {
            // -1 means every row is transferred.
            return DoWork(-1);
        }

        /// <summary>
        /// Start working with the defined Sources and Targets
        /// </summary>
        /// <param name="rows">
        /// Only the specified number of rows are transferred. To transfer all rows, specify -1.
        /// </param>
        public int DoWork(int rows)
        {
            // Set before the run so errors in the definition are not shown in a message box.
            Config.BatchCall = true; //Wenn true, wird keine Fehlermeldungsbox aufgemacht bei der Definition!!!

            // An empty name keeps the file name stored in the definition. Only text file and Excel
            // adapters take the override; for other adapter types it is ignored.
            if (ReadFileName.Length != 0)
            {
                if (flow.DefinitionRead.Adapter is TextFileAdapter)
                {
                    (flow.DefinitionRead.Adapter as TextFileAdapter).Filename = ReadFileName;
                }
                else if (flow.DefinitionRead.Adapter is ExcelAdapter)
                {
                    (flow.DefinitionRead.Adapter as ExcelAdapter).Workbook = ReadFileName;
                }
            }   

            if (WriteFileName.Length != 0)
            {
                if (flow.DefinitionWrite.Adapter is TextFileAdapter)
                {
                    (flow.DefinitionWrite.Adapter as TextFileAdapter).Filename = WriteFileName;
                }
                else if (flow.DefinitionWrite.Adapter is ExcelAdapter)
                {
                    (flow.DefinitionWrite.Adapter as ExcelAdapter).Workbook = WriteFileName;
                }
            }
                        
            // A new Fitter is built on each call, so overrides and the table set beforehand are
            // picked up every run.
            Fitter fitter = new Fitter(this.flow);

            // The handler is attached only when someone listens, and detached after the run so the
            // Fitter holds no reference back to this helper.
            if (FitterAfterRow != null)
                fitter.AfterRowProceeded += new AfterRowProceededEvent(fitter_AfterRowProceeded);
            
            fitter.InitDefinition(); //Fitter mit dem Feld aus der Konfiguration initialisieren
            fitter.DoWork(rows);

            if (FitterAfterRow != null)
                fitter.AfterRowProceeded -= new AfterRowProceededEvent(fitter_AfterRowProceeded);

            // Returns the row count reported by the Fitter, which may be lower than the requested
            // number of rows.
            return fitter.Rows;
        }

        #endregion methods

        #region eventhandler

        private void fitter_AfterRowProceeded(object sender, AfterRowProceededEventArgs e)
        {
            // The event is read again here; removing the last subscriber during a run makes this
            // call throw.
            this.FitterAfterRow(this, e);
        }

        #endregion eventhandler

        private bool IsOwnAdapter(string read, string write)
        {
            bool result = false;
            string[] _blockedAdaters = new string[]{"MySQL", "Oracle", "SQLite", "PostgreSQL"};

            if (read.Length == 0)
            {
                // An empty name is replaced by a filler so an unset adapter cannot match any
                // blocked name; the fillers contain none of the listed names.
                read = "###########################";
            }
            if (write.Length == 0)
            {
                write = "###########################";
            }

            foreach (string item in _blockedAdaters)
            {
                // Matching is a case-insensitive substring test, so any short name containing a
                // listed name, e.g. "MYSQLX", counts as blocked. A match on either side alone is
                // enough.
                if (read.IndexOf(item, StringComparison.CurrentCultureIgnoreCase) >= 0
                    || write.IndexOf(item, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

    }

    /// <summary>
    /// Exception is thrown when the adapter is of wrong type. E.g. a DataTableAdapter is needed and another is specified.
    /// </summary>
    public class InvalidAdapterException : Exception
    {
        public InvalidAdapterException(string msg) : base(msg) { }
    }
    
}
