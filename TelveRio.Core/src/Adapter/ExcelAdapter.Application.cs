using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        private void OpenExcelApplication()
        {
            try
            {
                if (m_ExcelApplication != null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }

            // Counted only after the m_ExcelApplication check, so a call that returns early adds no use and
            // needs no matching close.
            s_InstanceCount++;

            try
            {
                if (s_ExcelApplication != null)
                {
                    m_ExcelApplication = s_ExcelApplication;
                    return;
                }
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }

            try
            {
                s_ExcelApplication = Activator.CreateInstance(GetTypeFromProgID("Excel.Application"));
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
                s_ExcelApplication = null;
                // s_InstanceCount stays incremented when creation fails.
                throw new Exception(RM.GetString("ExcelAdapter_1006", new object[0]));
            }

            // Version is compared as a string against "11.0"; anything ordering below it is
            // rejected before any setting is changed.
            if (((string)s_ExcelApplication.Version).CompareTo("11.0") >= 0)
            {
                s_ExcelApplication.DisplayAlerts = false;
                // Saves the AutoRecover state before disabling it, so CloseExcelApplication can
                // put it back.
                this.m_AutoRecoverEnabled = (bool)s_ExcelApplication.AutoRecover.Enabled;
                s_ExcelApplication.AutoRecover.Enabled = false;
                m_ExcelApplication = s_ExcelApplication;
            }
            else
            {
                throw new Exception(RM.GetString("ExcelAdapter_1012", new object[0]));
            }
        }

        /// <summary>
        /// The COM class of the ProgID; where COM activation is not available (Mono), the class marked
        /// [ProgId] with it from an assembly beside the program. Null if there is none.
        /// </summary>
        private static Type GetTypeFromProgID(string progId)
        {
            try
            {
                return Type.GetTypeFromProgID(progId);
            }
            catch (NotImplementedException ex)
            {
                FHTrace.Write(ex);
            }
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetTypes())
                    {
                        foreach (ProgIdAttribute attribute in type.GetCustomAttributes(typeof(ProgIdAttribute), false))
                        {
                            if (attribute.Value == progId)
                            {
                                return type;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        private void CloseExcelApplication()
        {
            s_InstanceCount--;
            // Only the last release quits the application; the count is clamped at zero if closes
            // outnumber opens.
            if (s_InstanceCount <= 0)
            {
                s_InstanceCount = 0;
                try
                {
                    if (s_ExcelApplication != null)
                    {
                        s_ExcelApplication.AutoRecover.Enabled = m_AutoRecoverEnabled;
                        s_ExcelApplication.Quit();
                    }
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                }
                finally
                {
                    // Runs even when Quit throws, so the application reference and s_OpenedFiles are
                    // always reset.
                    s_ExcelApplication = null;
                    s_OpenedFiles = new List<string>();
                    // Thread cultures are restored only when m_CultureChanged is set, then the flag is
                    // cleared.
                    if (m_CultureChanged)
                    {
                        m_CultureChanged = false;
                        Thread.CurrentThread.CurrentCulture = m_OriginalCulture;
                        Thread.CurrentThread.CurrentUICulture = m_OriginalUICulture;
                    }
                }
            }
        }
    }
}
