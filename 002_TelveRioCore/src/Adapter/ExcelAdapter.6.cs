using System;
using System.Collections.Generic;
using System.Threading;

namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        private void OpenExcelApplication()
        {
            try
            {
                if (object_0 != null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }

            // Counted only after the object_0 check, so a call that returns early adds no use and
            // needs no matching close.
            int_14++;

            try
            {
                if (AwunvCqelj != null)
                {
                    object_0 = AwunvCqelj;
                    return;
                }
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }

            try
            {
                AwunvCqelj = Activator.CreateInstance(Type.GetTypeFromProgID("Excel.Application"));
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
                AwunvCqelj = null;
                // int_14 stays incremented when creation fails.
                throw new Exception(RM.GetString("ExcelAdapter_1006", new object[0]));
            }

            // Version is compared as a string against "11.0"; anything ordering below it is
            // rejected before any setting is changed.
            if (((string)AwunvCqelj.Version).CompareTo("11.0") >= 0)
            {
                AwunvCqelj.DisplayAlerts = false;
                // Saves the AutoRecover state before disabling it, so CloseExcelApplication can
                // put it back.
                this.bool_19 = (bool)AwunvCqelj.AutoRecover.Enabled;
                AwunvCqelj.AutoRecover.Enabled = false;
                object_0 = AwunvCqelj;
            }
            else
            {
                throw new Exception(RM.GetString("ExcelAdapter_1012", new object[0]));
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        private void CloseExcelApplication()
        {
            int_14--;
            // Only the last release quits the application; the count is clamped at zero if closes
            // outnumber opens.
            if (int_14 <= 0)
            {
                int_14 = 0;
                try
                {
                    if (AwunvCqelj != null)
                    {
                        AwunvCqelj.AutoRecover.Enabled = bool_19;
                        AwunvCqelj.Quit();
                    }
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                }
                finally
                {
                    // Runs even when Quit throws, so the application reference and list_2 are
                    // always reset.
                    AwunvCqelj = null;
                    list_2 = new List<string>();
                    // Thread cultures are restored only when bool_9 is set, then the flag is
                    // cleared.
                    if (bool_9)
                    {
                        bool_9 = false;
                        Thread.CurrentThread.CurrentCulture = cultureInfo_0;
                        Thread.CurrentThread.CurrentUICulture = cultureInfo_1;
                    }
                }
            }
        }
    }
}
