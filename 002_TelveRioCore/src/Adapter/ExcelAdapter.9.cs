
namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// The worksheet that is active in the current workbook, looked up on first access
        /// </summary>
        private object ActiveSheet
        {
            get
            {
                // Looks up only once, while object_0 is set; later reads return the cached
                // object_1 until the setter replaces it.
                if (null == object_1 && null != object_0)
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
                    object_1 = ActiveWorkbook.Sheets[index];
                }

                return object_1;
            }

            set { object_1 = value; }
        }
    }
}
