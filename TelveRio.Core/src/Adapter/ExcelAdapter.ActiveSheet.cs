namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// The worksheet that is active in the current workbook, looked up on first access
        /// </summary>
        private dynamic ActiveSheet
        {
            get
            {
                // Looks up only once, while m_ExcelApplication is set; later reads return the cached
                // m_ActiveSheet until the setter replaces it.
                if (null == m_ActiveSheet && null != m_ExcelApplication)
                {
                    // The workbook's Sheets collection is indexed from 1, so counting starts at 1
                    // to match the indexer below.
                    var index = 1;
                    string activeName = ActiveWorkbook.ActiveSheet.Name;
                    foreach (var sheet in ActiveWorkbook.Sheets)
                    {
                        if (activeName == sheet.Name)
                        {
                            break;
                        }

                        index++;
                    }
                    m_ActiveSheet = ActiveWorkbook.Sheets[index];
                }

                return m_ActiveSheet;
            }

            set { m_ActiveSheet = value; }
        }
    }
}
