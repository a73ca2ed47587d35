/*
 * Sorts heaters into tab pages. Five fixed pages, with titles looked up by resource key, hold
 * heaters by category. Custom scripts go into extra pages created on demand, one per group name,
 * and are tracked in a list. ClearCustomScripts can then empty and remove those group pages while
 * leaving the fixed pages in place.
 */
using TelveRio.Core.Heater;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
    public class FHTabControl : TabControl
    {
        private FHTabPage commonPage = new FHTabPage(RM.GetString("Designer_1000", new object[0]));

        private FHTabPage stringPage = new FHTabPage(RM.GetString("Designer_1001", new object[0]));

        private FHTabPage dateTimePage = new FHTabPage(RM.GetString("Designer_1002", new object[0]));

        private FHTabPage numberPage = new FHTabPage(RM.GetString("Designer_1003", new object[0]));

        private FHTabPage controlPage = new FHTabPage(RM.GetString("Designer_1004", new object[0]));

        private List<FHTabPage> customScriptPages = new List<FHTabPage>();

        public FHTabControl()
        {
            // Tab order is string, number, date-time, common, control, regardless of the order the
            // fields are declared.
            this.TabPages.Add(this.stringPage);
            this.TabPages.Add(this.numberPage);
            this.TabPages.Add(this.dateTimePage);
            this.TabPages.Add(this.commonPage);
            this.TabPages.Add(this.controlPage);
        }

        public void AddHeater(BaseHeater heater)
        {
            // Categories without a page here are ignored, so such a heater is neither placed nor
            // shown.
            switch (heater.HeaterCategory)
            {
                case HeaterCategory.Common:
                    this.commonPage.AddHeater(heater);
                    return;
                case HeaterCategory.String:
                    this.stringPage.AddHeater(heater);
                    return;
                case HeaterCategory.Number:
                    this.numberPage.AddHeater(heater);
                    return;
                case HeaterCategory.DateTime:
                    this.dateTimePage.AddHeater(heater);
                    return;
                case HeaterCategory.Control:
                    this.controlPage.AddHeater(heater);
                    return;
                default:
                    return;
            }
        }

        public void AddCustomScript(string group, HCustomScript heater)
        {
            FHTabPage fHTabPage = null;
            // Groups match the page title exactly and case-sensitively, and the first match wins.
            foreach (FHTabPage page in this.customScriptPages)
            {
                if (page.Text != group)
                {
                    continue;
                }
                fHTabPage = page;
                break;
            }
            // For the first script of a new group, create its page, append it after the existing
            // tabs and record it so ClearCustomScripts can find it.
            if (fHTabPage == null)
            {
                fHTabPage = new FHTabPage(group);
                this.TabPages.Add(fHTabPage);
                this.customScriptPages.Add(fHTabPage);
            }
            fHTabPage.AddHeater(heater);
        }

        public void ClearCustomScripts()
        {
            // Each page's heater list is emptied before the page leaves the tab control. The
            // tracking list is cleared only after the loop, so indexes stay valid while iterating.
            for (int i = 0; i < this.customScriptPages.Count; i++)
            {
                this.customScriptPages[i].Clear();
                this.TabPages.Remove(this.customScriptPages[i]);
            }
            this.customScriptPages.Clear();
        }
    }
}
