/*
 * Runs a loaded flow: records come in through a read adapter, pass through heaters that are wired
 * to fields and to each other by pipes, and go out through a write adapter, with progress, message
 * and finish events raised to the caller. DoWork takes one of two paths. The buffered path handles
 * a single step: it buffers all rows, may sort them, runs every row through the heaters and then
 * hands the output to the write adapter. In mass-data mode it walks every step and reads,
 * processes and writes one record at a time. Before a heater or field takes a value, ResolveFields
 * pulls values along the pipes leading into it, and flow-control heaters decide whether a row is
 * skipped, grouped, duplicated or ends the step. The counters _iRead, _iWrite and _iFitter and the
 * status field are shared with OnMessage, which numbers messages from them; Flow.CurrentStep is
 * switched while looping over steps and restored afterwards.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Text;
using TelveRio.Core.Adapter;
using System.IO;
using TelveRio.Core.Heater;
using System.Windows.Forms;

namespace TelveRio.Core
{

    /// <summary>
    /// Drives runs of one Flow: construct it with a flow or a definition file, call InitDefinition,
    /// set AdapterWork and optionally Debug, subscribe to the events, then call DoWork.
    /// </summary>
    public class Fitter
    {
        /// <summary>
        /// Phase the run is in; OnMessage picks the read, fitter or write counter from it to give a
        /// message its row number.
        /// </summary>
        private enum FitterStatus
        {
            ReadRow = 0,
            FitterRow = 1,
            WriteRow = 2
        }

        /// <summary>
        /// Raised after each processed row with a shared args object whose Cancel flag is read
        /// back, and also raised for adapter progress with the three row counters filled in.
        /// </summary>
        public event AfterRowProceededEvent AfterRowProceeded;
        public event FitterStartEvent Start;
        /// <summary>
        /// Finish carries totals summed over the adapters of all steps; Message receives each
        /// message that passes the filters in OnMessage.
        /// </summary>
        public event FitterFinishEvent Finish; public event FHMessageEvent Message;

        /// <summary>
        /// Exit code requested by a Stop heater; it stays int.MinValue when no Stop action fired
        /// since InitDefinition and is handed to Finish as ChangeExitCode. BeforeExecutingStep and
        /// AfterExecutingStep are raised only in mass-data mode, around each active step.
        /// </summary>
        private int _exitCode = int.MinValue; public event BeforeExecutingStepEvent BeforeExecutingStep; public event AfterExecutingStepEvent AfterExecutingStep;
        private string _currentStepname = string.Empty;
        /// <summary>
        /// One-based index of the running step; log text and the warning filter read
        /// Flow.Steps[CurrentStepIndex - 1]. The buffered path never assigns it, while
        /// DoWorkMassdata sets it to each step in turn.
        /// </summary>
        private int _currentStepIndex = 1;

        /// <summary>
        /// Cache for SetParameters: -1 means not yet checked, 0 means no read field has
        /// ProvideAsParameter, 1 means at least one has. InitDefinition and InitStep set it back to
        /// -1.
        /// </summary>
        private int _iParameterStatus = -1;

        private Flow _flow;
        private FitterStatus _fitterStatus;
        /// <summary>
        /// Errors and Warnings as they stood after the previous row was logged; a difference tells
        /// the per-row logging that the current row added an error or warning.
        /// </summary>
        private int _lastErrors;
        private int _lastWarnings;
        /// <summary>
        /// Row counters of the current step, reset by InitStep. _iRead indexes the buffered read
        /// rows (in mass-data mode it counts passes, group-out copies included), _iWrite the output
        /// rows and _iFitter the rows run through the heaters; OnMessage and the adapter progress
        /// event report them.
        /// </summary>
        private int _iRead;
        private int _iWrite;
        private int _iFitter;
        /// <summary>
        /// Warnings and errors raised by heaters and by the flow itself, counted in heater_Message
        /// and Flow_Message and exposed as Warnings and Errors; adapter messages are not counted
        /// here.
        /// </summary>
        private int _intDesignerWarnings;
        private int _intDesignerErrors;

        /// <summary>
        /// Also stores the flow in Config.Flow, which the definition-file constructor does not do.
        /// </summary>
        public Fitter(Flow flow)
        {
            _flow = flow;
            Config.Flow = flow;
        }

        /// <summary>
        /// Creates a new Flow and loads it from the file; Config.Flow is left unchanged.
        /// </summary>
        public Fitter(string DefinitionFile)
        {
            _flow = new Flow();
            _flow.Load(DefinitionFile);
        }

        /// <summary>
        /// Ends a run. Unless cancelling, the parameter values are stored, which is skipped when
        /// BaseAdapter.OnlyTest is set. Then, step by step, the row values of all adapters are
        /// cleared, and when cancelling each adapter's own CleanUp is called. Each failure is
        /// written to FHTrace and swallowed, so one failing adapter or step does not keep the
        /// others from being cleaned.
        /// </summary>
        public void CleanUp(bool bCancelException)
        {
            if (!bCancelException)
            {
                if (!BaseAdapter.OnlyTest)
                {
                    Flow.Parameters.StoreValues();
                }
            }

            // MultiStep
            Step s = Flow.CurrentStep;
            // Each step is made current before its fields are reset and its adapters cleaned, and
            // the saved step s is made current again after the loop.
            foreach (Step step in Flow.Steps)
            {
                Flow.CurrentStep = step;
                try
                {
                    this.ResetAllFields();
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                }
                // Adapters get their own CleanUp here only on cancel; on a normal end DoWork and
                // DoWorkMassdata have already cleaned the adapters they ran.
                if (bCancelException)
                {
                    foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                    {
                        try
                        {
                            baseAdapter.CleanUp(false, bCancelException);
                        }
                        catch (Exception ex)
                        {
                            FHTrace.Write(ex);
                        }
                    }
                    foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                    {
                        try
                        {
                            baseAdapter.CleanUp(false, bCancelException);
                        }
                        catch (Exception ex)
                        {
                            FHTrace.Write(ex);
                        }
                    }
                }
            }
            Flow.CurrentStep = s;

            try
            {
                // A full collection after the run; any exception from it is only traced.
                System.GC.Collect();
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }
        }

        /// <summary>
        /// Must called once only (after loading the flow and -parameters)
        /// </summary>
        public void InitDefinition()
        {
            // Rows, the designer error and warning counters, the exit code and the step name start
            // fresh for a new run.
            this.Rows = 0; this._intDesignerErrors = 0; this._intDesignerWarnings = 0;
            _exitCode = int.MinValue;
            this.CurrentStepName = string.Empty;

            // Raise Init() on all Adapters
            Step s = Flow.CurrentStep;
            // Every adapter of every step gets InitDefinition, with each step made current while
            // its adapters are visited.
            foreach (Step step in Flow.Steps)
            {
                Flow.CurrentStep = step;
                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    baseAdapter.InitDefinition();
                }
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    baseAdapter.InitDefinition();
                }
            }
            Flow.CurrentStep = s;

            // To set now current directory, before init heaters
            string dn;
            // The process-wide current directory becomes the folder of the flow file, so relative
            // paths used later resolve against it; a relative FileName is first made absolute
            // against the current directory. Nothing changes when the flow has no file name.
            if (this.Flow.FileName != null && this.Flow.FileName.Length > 0)
            {
                dn = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(this.Flow.FileName));
                if (dn.Length > 0)
                    System.Environment.CurrentDirectory = dn;
            }
            // Forces SetParameters to scan the read fields again on the next row.
            _iParameterStatus = -1;

            this.Flow.Parameters.ResetValues();
        }

        /// <summary>
        /// Prepares the current step: clears its counters and the parameter cache, fully resets the
        /// heaters and all row values, sets the status to ReadRow, sorts the flow's heaters into
        /// the cached groups the row loops use, and calls InitStep on the step's adapters. DoWork
        /// calls it once; DoWorkMassdata calls it for every step, after making that step current
        /// and before checking whether it is active.
        /// </summary>
        private void InitStep()
        {
            _lastErrors = 0;
            _lastWarnings = 0;
            _iParameterStatus = -1;
            _iRead = 0;
            _iWrite = 0;
            _iFitter = 0;

            // Group-by state is cleared with false, then all heaters are reset with bExtern true,
            // as at the start of a step.
            this.ResetGroupByHeater(false);
            this.ResetStep(true, false);
            this.ResetAllFields();
            this.SetFitterStatus(FitterStatus.ReadRow);

            // Connect Heaters to flow control by type
            this.FlowControlHeaters = this.getFlowCtrlHeater();
            // Each group is null when the flow has no heater of that kind, which is why the row
            // loops test for null before iterating.
            this.SetHeaters = this.getHeaterSetHeater();
            this.StartHeaters = this.getStartHeaters();
            this.EndHeaters = this.getEndHeaters();
            this.EachRowHeaters = this.getEachRowHeaters();

            // Init Adapters
            foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
            {
                baseAdapter.InitStep();
            }
            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
            {
                baseAdapter.InitStep();
            }
        }

        /// <summary>
        /// Runs the flow after restoring the parameter values. In mass-data mode Sort heaters are
        /// rejected in every step and the work goes to DoWorkMassdata. Otherwise the single step
        /// runs in passes: the read adapter buffers all rows up to MaxRows, a Sort heater may
        /// reorder them, each buffered row is run through the heaters into write rows, and the
        /// write adapter writes the output. MaxRows of -1 means no limit, and the licence limit may
        /// lower it.
        /// </summary>
        public void DoWork(int MaxRows)
        {
            Flow.Parameters.RestoreValues();

            if (this.AdapterWork == Adapter.AdapterWork.Massdata)
            {
                BaseAdapter.MassDataMode = true;

                // No Sort-heaters allowed for massdata mode
                foreach (Step s in this.Flow.Steps)
                {
                    // The check covers the heaters of every step before any step runs, so a Sort
                    // heater anywhere stops the whole run with an exception.
                    foreach (BaseHeater heater in s.Heaters)
                    {
                        if (heater is HSort) throw new Exception(RM.GetString("Fitter_1003"));
                    }
                }

                this.DoWorkMassdata(MaxRows);
                return;
            }

            // Start is raised before the single-step and single-adapter checks below, so a
            // listener can get Start without Finish when one of them throws.
            FireOnStart();

            // The buffered path handles exactly one step; a flow with more steps has to run with
            // AdapterWork set to Massdata.
            if (this.Flow.Steps.Count > 1)
                throw new Exception(RM.GetString("Fitter_1008"));

            // LogStart is taken from the first step, while the log text comes from the step at
            // CurrentStepIndex and is passed through Parameters.Replace.
            if (this.Flow.Steps[0].LogStart)
            {
                FHMessageEventArgs e = new FHMessageEventArgs();
                e.MessageType = FHMessageType.Info;
                e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                OnMessage(e);
            }

            // MassDataMode is a static flag on BaseAdapter, so it is shared by every adapter in
            // the process and holds the choice of the last DoWork call.
            BaseAdapter.MassDataMode = false;

            // Only one read and one write adapter are allowed, because the passes below work
            // through AdapterReadCurrentStep and AdapterWriteCurrentStep alone.
            if (this.Flow.DefinitionRead.Adapters.Count > 1 || this.Flow.DefinitionWrite.Adapters.Count > 1)
                throw new Exception(RM.GetString("Fitter_1006"));

            this.SetFitterStatus(FitterStatus.ReadRow);
            // Flow messages and the read adapter's progress and messages are hooked up before
            // reading; the adapter handlers are removed as soon as reading ends, the flow handler
            // after writing.
            this.Flow.FHMessage += new FHMessageEvent(Flow_Message);
            this.AdapterReadCurrentStep.AfterRowProcceeded += new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
            this.AdapterReadCurrentStep.FHMessage += new FHMessageEvent(baseAdapter_Message);

            TelveRio.Core.License.FHLicense4 txtLicense4 = new TelveRio.Core.License.FHLicense4();
            // A positive licence limit caps MaxRows: with a limit of 100, MaxRows -1 or 500
            // becomes 100, while MaxRows 50 stays 50.
            int iRowLimit = txtLicense4.LimitRowsTo(this._flow);
            if (iRowLimit > 0)
                if (MaxRows == -1 || MaxRows > iRowLimit)
                    MaxRows = iRowLimit;

            // InitStep runs after the handlers are hooked up and before the start heaters, so the
            // heater groups it builds are ready for them.
            this.InitStep();

            // Counts heaters of type HFile whose Direction is exactly "Write"; when any exist,
            // WorkDebugFilesAfterProcess runs them after every kept row. Every heater's messages
            // are routed through heater_Message, which counts warnings and errors.
            int intDebugFile = 0;
            foreach (BaseHeater heater in Flow.Heaters)
            {
                heater.FHMessage += new FHMessageEvent(heater_Message);
                if (heater is HFile && ((HFile)heater).Direction == "Write") intDebugFile++;
            }

            // Start heaters run once, before any row is read.
            this.WorkStartHeaters();

            // Read all rows of the source
            this.AdapterReadCurrentStep.DoWork(MaxRows);
            // After reading, the read adapter is cleaned up and unhooked; the loop below walks its
            // buffered row values by the index _iRead.
            this.AdapterReadCurrentStep.CleanUp(false);
            this.AdapterReadCurrentStep.AfterRowProcceeded -= new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
            this.AdapterReadCurrentStep.FHMessage -= new FHMessageEvent(baseAdapter_Message);

            // The sort, if any, runs on the complete buffer, so the loop below sees the rows in
            // sorted order.
            this.WorkSortHeater();

            // From here messages are numbered by _iFitter; _iRead starts again at 0 because the
            // sort pass used it.
            this.SetFitterStatus(FitterStatus.FitterRow);
            _iWrite = 0;
            _iFitter = 0;

            bool bIgnoreRow = false;
            bool bGroupByRow = false;
            bool bGroupOutRow = false;
            bool bStopStep = false;
            // Number of copies that group-out actions inserted into the buffer; the loop bound
            // grows by the same amount so the copies are processed too. Example: 10 rows read and
            // one action inserting 2 copies make the loop run until _iRead reaches 12.
            int iOutRows = 0;

            _iRead = 0;
            while (_iRead < this.AdapterReadCurrentStep.Rows + iOutRows)
            {
                // MaxRows also counts inserted copies, since it is compared with the buffer index.
                if (MaxRows > 0 && _iRead >= MaxRows) break;

                // Fields marked ProvideAsParameter publish this row's values as parameters before
                // any heater runs, so Set heaters and flow control can use them.
                this.SetParameters(_iRead);

                // Set Heater / Parameters
                if (this.SetHeaters != null)
                {
                    // Set heaters run first on each row, each after its input pipes are resolved
                    // for this read row and write row.
                    foreach (HParameter heater in this.SetHeaters)
                    {
                        this.ResolveFields(heater.ID, _iRead, _iWrite);
                        heater.DoWork(null);
                    }
                }

                // Flow control
                if (this.FlowControlHeaters != null)
                {
                    // The flags are cleared here only when flow-control heaters exist; without
                    // them they keep their initial false.
                    bIgnoreRow = false;
                    bGroupByRow = false;
                    bGroupOutRow = false;

                    // Heaters are visited in the order built by getFlowCtrlHeater: Stop, Sort,
                    // Filter, GroupOut, GroupBy, Message. Each is resolved and run, and its Action
                    // counts only when HandleAction is set.
                    foreach (HFlowCtrl hff in this.FlowControlHeaters)
                    {
                        this.ResolveFields(hff.ID, _iRead, _iWrite);
                        hff.DoWork(null);

                        if (hff.HandleAction)
                        {
                            switch (hff.Action)
                            {
                                case HFlowCtrl.FlowCtrlAction.IgnoreRow:
                                    bIgnoreRow = true;
                                    break;

                                // GroupByRow merges this row into the previous output row: _iWrite
                                // is stepped back below, and the group-by heaters are reset with
                                // true.
                                case HFlowCtrl.FlowCtrlAction.GroupByRow:
                                    bGroupByRow = true;
                                    this.ResetGroupByHeater(true);
                                    break;

                                case HFlowCtrl.FlowCtrlAction.GroupOutRow:
                                    // A GroupOutRow action is handled as coming from an HGroupOut;
                                    // the cast throws for any other type.
                                    HGroupOut heater = (HGroupOut)hff;

                                    if (heater.GroupOutCount > 0)
                                    {
                                        // GroupOutCount copies of the current buffered row are
                                        // inserted at _iRead in every read field, so the next loop
                                        // passes handle the copies and the original moves down
                                        // behind them.
                                        this.InsertOutRows(heater.GroupOutCount, _iRead);

                                        iOutRows += heater.GroupOutCount;
                                        bGroupOutRow = true;

                                        // Both branches reset the group-out heaters with true;
                                        // only a positive count inserts rows and sets
                                        // bGroupOutRow.
                                        this.ResetGroupOutHeater(true);
                                    }
                                    else
                                        this.ResetGroupOutHeater(true);

                                    break;

                                case HFlowCtrl.FlowCtrlAction.Stop:
                                    HStop stp = (HStop)hff;
                                    // A Stop records its exit code and ends the row loop after the
                                    // switch; the write pass, end heaters and Finish still run.
                                    this._exitCode = stp.ChangeExitCode; bStopStep = true;
                                    break;
                            } // switch

                            // Stop and IgnoreRow end the flow-control pass for this row, so later
                            // heaters in the order do not run on it; GroupBy and GroupOut let the
                            // remaining ones run.
                            if (bStopStep | bIgnoreRow) break;
                        }
                    }
                    // Leaving here skips ResetStep, the Rows count and the progress event for the
                    // stopping row.
                    if (bStopStep) break;
                }

                // Ignored rows get no output row. For a grouped row the write index steps back by
                // one unless it is 0: after output rows 0 and 1, a GroupByRow sets _iWrite to 1,
                // share-out fills row 1 again and _iWrite ends at 2.
                if (!bIgnoreRow)
                {
                    // GroupBy: the previous record is replaced
                    if (bGroupByRow && _iWrite > 0) _iWrite--;

                    // Rows that do not join a group reset the group-by and group-out heaters with
                    // false before the per-row heaters run.
                    if (!bGroupByRow)
                    {
                        this.ResetGroupByHeater(bGroupByRow);
                    }
                    if (!bGroupOutRow) this.ResetGroupOutHeater(bGroupOutRow);

                    // EachRow heaters run only for kept rows, after flow control and before
                    // share-out.
                    if (this.EachRowHeaters != null)
                        foreach (BaseHeater baseHeater in this.EachRowHeaters)
                        {
                            this.ResolveFields(baseHeater.ID, _iRead, _iWrite);
                            baseHeater.DoWork(null);
                        }

                    // Move/Copy field values to the DefinitionWrite Fields
                    foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                    {
                        // Every write field, and each of its sub fields, pulls its value along its
                        // pipes from read row _iRead into write row _iWrite.
                        this.ShareOutWithFields(baseAdapter.Fields, _iRead, _iWrite);
                    }

                    // Handle debug files
                    if (intDebugFile != 0)
                        this.WorkDebugFilesAfterProcess(_iRead, _iWrite);

                    // _iWrite advances only for kept rows: with five read rows and the third
                    // ignored, the kept rows go to write rows 0, 1, 2 and 3.
                    this._iWrite++;
                }

                // Heaters are reset after every row, told whether it was ignored; Rows counts
                // ignored rows too.
                this.ResetStep(false, bIgnoreRow);
                this.Rows++;
                // A listener can stop the loop by setting Cancel on the event args; the write pass
                // and Finish still follow.
                this.FireAfterRowProceeded();

                if (this.Cancel)
                    break;

                this._iFitter++;
                // Collects garbage every 20000 processed rows, at 20000, 40000 and so on.
                if (this._iFitter >= 20000 && this._iFitter % 20000 == 0)
                    System.GC.Collect();

                // Per-row logging only happens when the step has a log text. A new error wins over
                // a new warning, and a warning over LogEachRow, so at most one message is sent per
                // row. Example: Errors goes from 0 to 1 on this row with LogErrors set, so an
                // Error message is sent; the snapshot then holds 1 and the next row sends nothing
                // unless the count grows again.
                if (this.Flow.Steps[this.CurrentStepIndex - 1].LogText.Length > 0)
                {
                    if (this.Flow.Steps[this.CurrentStepIndex - 1].LogErrors && _lastErrors != this.Errors)
                    {
                        FHMessageEventArgs e = new FHMessageEventArgs();
                        e.MessageType = FHMessageType.Error;
                        e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                        OnMessage(e);
                    }
                    else
                    {
                        if (this.Flow.Steps[this.CurrentStepIndex - 1].LogWarnings && _lastWarnings != this.Warnings)
                        {
                            FHMessageEventArgs e = new FHMessageEventArgs();
                            e.MessageType = FHMessageType.Warning;
                            e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                            OnMessage(e);
                        }
                        else
                        {
                            if (this.Flow.Steps[this.CurrentStepIndex - 1].LogEachRow)
                            {
                                FHMessageEventArgs e = new FHMessageEventArgs();
                                e.MessageType = FHMessageType.Info;
                                e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                                OnMessage(e);
                            }
                        }
                    }
                    _lastErrors = this.Errors;
                    _lastWarnings = this.Warnings;
                }

                // _iRead moves by one per pass, inserted copies included.
                _iRead++;
            }

            // Disconnect Heaters from events
            foreach (BaseHeater baseHeater in Flow.Heaters)
            {
                // Heater messages stop reaching heater_Message here, so what the end heaters
                // report later is not seen by it.
                baseHeater.FHMessage -= new FHMessageEvent(heater_Message);
            }

            // Write pass: the write adapter writes the buffered output rows, up to MaxRows, with
            // messages numbered by _iWrite.
            this.SetFitterStatus(FitterStatus.WriteRow);
            this.AdapterWriteCurrentStep.AfterRowProcceeded += new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
            this.AdapterWriteCurrentStep.FHMessage += new FHMessageEvent(baseAdapter_Message);

            this.AdapterWriteCurrentStep.DoWork(MaxRows);
            this.WorkEndHeaters(); // before CleanUp => Heater itself can call Filewrite::Writerecord()

            this.AdapterWriteCurrentStep.CleanUp(false);
            this.AdapterWriteCurrentStep.AfterRowProcceeded -= new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
            this.AdapterWriteCurrentStep.FHMessage -= new FHMessageEvent(baseAdapter_Message);

            this.Flow.FHMessage -= new FHMessageEvent(Flow_Message);
            // Reaching the licence limit shows its description, on the console for batch calls or
            // in a dialog otherwise.
            if (iRowLimit > 0)
                if (this.Rows >= iRowLimit)
                    FHMessageBox(txtLicense4.LimitDescription);

            // Cleanup
            this.CleanUp(false);

            // Notify 
            this.NotifyEndWork();

            // LogEnd is read from the first step, like LogStart.
            if (this.Flow.Steps[0].LogEnd)
            {
                FHMessageEventArgs e = new FHMessageEventArgs();
                e.MessageType = FHMessageType.Info;
                e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                OnMessage(e);
            }

            // Finish comes last, after cleanup and the end-of-work notice.
            this.FireOnFinish();
        }

        /// <summary>
        /// Resets the heaters of the flow.
        /// </summary>
        private void ResetStep(bool bExtern, bool bIgnore)
        {
            // bExtern is true at step start and after the sort pass; per row it is false, with
            // bIgnore telling the heaters whether the row was ignored.
            this.Flow.Heaters.Reset(bExtern, bIgnore);
        }

        private void ResetAllFields()
        {
            // Clears the buffered row values of every write and read adapter listed by the flow's
            // definitions.
            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
            {
                baseAdapter.Fields.ResetRowValues();
            }
            foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
            {
                baseAdapter.Fields.ResetRowValues();
            }
        }

        private void ResetGroupByHeater(bool bFilterPreviously)
        {
            // DoWork and DoWorkMassdata pass true right after a GroupByRow action and false for
            // rows outside a group.
            this.Flow.Heaters.ResetGroupBy(bFilterPreviously);
        }

        private void ResetGroupOutHeater(bool bGroupOutRow)
        {
            // Called with true after any GroupOutRow action and with false for rows where none
            // happened.
            this.Flow.Heaters.ResetGroupOut(bGroupOutRow);
        }

        /// <summary>
        /// Return count of buffered row values of the read adapter.
        /// </summary>
        /// <returns></returns>
        private int GetCountAllFields()
        {
            return this.AdapterReadCurrentStep.RowValuesCount;
        }

        /// <summary>
        /// Return count of buffered row values of the write adapter.
        /// </summary>
        private int GetCountAllWriteFields()
        {
            // In mass-data mode a non-zero count means a record is waiting in the write fields,
            // which drives the flush before a new group and at the end of a step.
            return this.AdapterWriteCurrentStep.RowValuesCount;
        }

        /// <summary>
        /// Set in case ProvideAsParameter the current values as parameters.
        /// 
        /// ProvideAsParameters may have a massive
        /// impact to the performance, therefore works only if needed at least one.
        /// </summary>
        /// <param name="intRow"></param>
        private void SetParameters(int intRow)
        {
            // Once a scan found no ProvideAsParameter field, every later row returns at once until
            // InitStep or InitDefinition sets the cache back to -1.
            if (this._iParameterStatus == 0) return;

            if (this._iParameterStatus == -1)
            {
                // The first call scans the read adapter's fields once and stops at the first
                // flagged one.
                this._iParameterStatus = 0;
                foreach (Field f in this.Flow.DefinitionRead.Adapter.Fields)
                {
                    if (f.ProvideAsParameter) { this._iParameterStatus = 1; break; }
                }
            }

            // Each flagged field's value at row intRow goes into the parameter of the same name;
            // in buffered mode intRow is the buffer index, in mass-data mode the copy index
            // iFitterRow.
            foreach (Field f in this.Flow.DefinitionRead.Adapter.Fields)
            {
                if (f.ProvideAsParameter)
                    this.Flow.Parameters[f.Name].Value = f.RowValues[intRow].Value;
            }
        }

        /// <summary>
        /// Resolves the pipes of all fields (and their sub fields) for the given rows.
        /// </summary>
        private void ShareOutWithFields(Fields fields, int currentReadRow, int currentWriteRow)
        {
            foreach (Field f in fields)
            {
                // Parent fields are resolved before their sub fields, depth first.
                this.ResolveFields(f.ID, currentReadRow, currentWriteRow);
                this.ShareOutWithFields(f.Fields, currentReadRow, currentWriteRow);
            }
        }

        /// <summary>
        /// For output to FileWrite. Moves data from non-array fields to array fields.
        /// </summary>
        private void WorkDebugFilesAfterProcess(int currentReadRow, int currentWriteRow)
        {
            // Runs each write-direction HFile heater after its inputs are resolved for the given
            // rows, in Flow.Heaters order.
            foreach (BaseHeater b in this.Flow.Heaters)
            {
                if (!(b is HFile)) continue;
                HFile heater = (HFile)b;
                if (heater.Direction != "Write") continue;
                this.ResolveFields(heater.ID, currentReadRow, currentWriteRow);
                heater.DoWork(null);
            }
        }

        /// <summary>
        /// If Start-Heater are available, raise Dowork() on it.
        /// </summary>
        private void WorkStartHeaters()
        {
            // Start heaters run without ResolveFields, so no input pipe values are pulled for
            // them.
            if (this.StartHeaters == null) return;
            foreach (BaseHeater heater in this.StartHeaters)
            {
                heater.DoWork(null);
            }
        }

        /// <summary>
        /// If End-Heater are available, raise Dowork() on it.
        /// </summary>
        private void WorkEndHeaters()
        {
            // End heaters, like start heaters, run without their input pipes being resolved.
            if (this.EndHeaters == null) return;
            foreach (BaseHeater heater in this.EndHeaters)
            {
                heater.DoWork(null);
            }
        }

        /// <summary>
        /// Checks FlowControlHeaters for HSort and execute it. Work on Fields
        /// if one was found. If no findings nothing happens.
        /// </summary>
        private void WorkSortHeater()
        {
            if (this.FlowControlHeaters == null) return;

            // Only one Sort heater is allowed; a second one throws. For each buffered row the sort
            // heater's inputs are resolved and it is run, and its SortHelper, tagged with the row
            // index, is collected; the list is then sorted with SortHelper's default comparer and
            // used to reorder the read fields.
            int iSort = 0;
            HSort heater = null;

            foreach (HFlowCtrl hff in this.FlowControlHeaters)
            {
                if (!(hff is HSort)) continue;
                iSort++; heater = (HSort)hff;
            }
            if (iSort == 0) return;
            if (iSort > 1)
                throw new Exception(RM.GetString("Fitter_1004"));

            System.Collections.Generic.List<HSort.SortHelper> lst = new List<HSort.SortHelper>();

            this._iRead = 0;
            while (this._iRead < this.AdapterReadCurrentStep.Rows)
            {
                // Resetting all heaters and the sort heater before each row makes the collected
                // helper depend on that row alone.
                this.ResetStep(false, false);
                heater.Reset(true, false);

                this.ResolveFields(heater.ID, this._iRead, 0);
                heater.DoWork(null);
                // The original buffer position is stored after DoWork, so it survives the sort.
                heater.GetSortHelper().Row = this._iRead;

                lst.Add(heater.GetSortHelper());
                this._iRead++;
            }
            // A full heater reset after the key pass leaves no sort state for the main row loop.
            this.ResetStep(true, false);
            lst.Sort();

            // Only the top-level read fields are reordered; sub fields keep their order. Example:
            // if the helpers sort into Row 1, 2, 0, the values c, a, b in rows 0 to 2 become a, b,
            // c.
            foreach (Field f in this.AdapterReadCurrentStep.Fields)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    // Key is free for reuse because the list is already sorted; it now holds the
                    // field's value at position i in the old order.
                    lst[i].Key = f.RowValues[i].Value;
                }
                for (int i = 0; i < lst.Count; i++)
                {
                    int iSortRow = lst[i].Row;
                    // Each sorted slot i takes the value buffered for the row stored at
                    // lst[i].Row, so after this pass the row values of every read field appear in
                    // sort order. The values are first collected in their original order
                    // (Key), which keeps them readable while RowValues is being overwritten.
                    f.RowValues[i].Value = lst[iSortRow].Key;
                }
            }
            // The helper list is dropped and memory collected after the reorder.
            lst.Clear(); lst = null;
            System.GC.Collect();
        }

        /// <summary>
        /// Massdata sends DoWork down the record-by-record path; any other value uses the buffered
        /// path.
        /// </summary>
        public TelveRio.Core.Adapter.AdapterWork AdapterWork { get; set; }
        /// <summary>
        /// Rows run through the heaters, ignored ones included; InitDefinition resets it, and
        /// mass-data mode resets it for each active step.
        /// </summary>
        public int Rows { get; set; }

        /// <summary>
        /// Set from the row event args after each AfterRowProceeded call; true ends the current row
        /// loop.
        /// </summary>
        private bool Cancel { get; set; }
        /// <summary>
        /// Debug messages are passed on only when this is true.
        /// </summary>
        public bool Debug { get; set; }
        public int Warnings { get { return this._intDesignerWarnings; } }
        public int Errors { get { return this._intDesignerErrors; } }

        /// <summary>
        /// One args object is reused for every row event; only the step name and index are
        /// refreshed here, so Cancel keeps whatever a listener last set on it.
        /// </summary>
        private AfterRowProceededEventArgs _eventArgs;
        private AfterRowProceededEventArgs HandleRowCounters()
        {
            if (this._eventArgs == null) this._eventArgs = new AfterRowProceededEventArgs();

            this._eventArgs.CurrentStepName = this.CurrentStepName;
            this._eventArgs.CurrentStepIndex = this.CurrentStepIndex;
            return this._eventArgs;
        }

        /// <summary>
        /// Adapter messages are forwarded without touching the designer counters; adapter errors
        /// and warnings come from the adapters' own Errors and Warnings instead.
        /// </summary>
        private void baseAdapter_Message(object sender, FHMessageEventArgs e)
        {
            OnMessage(e);
        }

        /// <summary>
        /// Raise Start.
        /// </summary>
        private void FireOnStart()
        {
            // Start is raised with empty EventArgs.
            if (this.Start == null) return;
            System.EventArgs eventArgs = new EventArgs();
            this.Start(this, eventArgs);
        }

        /// <summary>
        /// Raise OnFinish.
        /// </summary>
        private void FireOnFinish()
        {
            // Errors and warnings are summed over the read and write adapters of every step, with
            // each step made current in turn and then restored. Row counts come from the adapters
            // of the step current at the call, and the fitter counts from Rows, Warnings and
            // Errors. Mass-data mode resets those per active step, so there they describe the last
            // step that ran.
            if (this.Finish == null) return;
            int intErrorOut = 0, intErrorIn = 0;
            int intWarningOut = 0, intWarningIn = 0;

            // MultiStep
            Step s = Flow.CurrentStep;
            foreach (Step step in Flow.Steps)
            {
                Flow.CurrentStep = step;
                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    intErrorIn += baseAdapter.Errors;
                    intWarningIn += baseAdapter.Warnings;
                }
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    intErrorOut += baseAdapter.Errors;
                    intWarningOut += baseAdapter.Warnings;
                }
            }
            Flow.CurrentStep = s;

            FHFitterFinishEventArgs eventArgs = new FHFitterFinishEventArgs();
            eventArgs.ChangeExitCode = _exitCode;
            eventArgs.RowsIN = this.AdapterReadCurrentStep.Rows;
            eventArgs.AggregateRowsIN = this.AdapterReadCurrentStep.AggregateRows;
            eventArgs.WarningsIN = intWarningIn;
            eventArgs.ErrorsIN = intErrorIn;

            eventArgs.RowsOUT = this.AdapterWriteCurrentStep.Rows;
            eventArgs.AggregateRowsOUT = this.AdapterWriteCurrentStep.AggregateRows;
            eventArgs.WarningsOUT = intWarningOut;
            eventArgs.ErrorsOUT = intErrorOut;

            eventArgs.RowsFitter = this.Rows;
            eventArgs.WarningsFitter = this.Warnings;
            eventArgs.ErrorsFitter = this.Errors;
            this.Finish(this, eventArgs);
        }

        private void FireOnBeforeExecutingStep()
        {
            // Raised once per active step in mass-data mode, after the inactive check and before
            // the step's log-start message.
            if (this.BeforeExecutingStep == null) return;
            FHBeforeExecutingEventArgs eventArgs = new FHBeforeExecutingEventArgs();

            eventArgs.StepCount = this.Flow.Steps.Count;
            eventArgs.CurrentStepName = this.CurrentStepName;
            eventArgs.CurrentStepIndex = this.CurrentStepIndex;
            eventArgs.IgnoreWarnings = this.Flow.CurrentStep.IgnoreWarnings;
            this.BeforeExecutingStep(this, eventArgs);
        }

        private void FireOnStop()
        {
            // Raises AfterExecutingStep at the end of each active step in mass-data mode. The
            // error and warning sums cover the adapters of all steps, while row counts, fitter
            // counts, step name and index refer to the current step.
            if (this.AfterExecutingStep == null) return;

            int intErrorIn = 0, intErrorOut = 0, intWarningIn = 0, intWarningOut = 0;

            // MultiStep
            Step s = Flow.CurrentStep;
            foreach (Step step in Flow.Steps)
            {
                Flow.CurrentStep = step;
                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    intErrorIn += baseAdapter.Errors;
                    intWarningIn += baseAdapter.Warnings;
                }
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    intErrorOut += baseAdapter.Errors;
                    intWarningOut += baseAdapter.Warnings;
                }
            }
            Flow.CurrentStep = s;

            FHAfterExecutingEventArgs eventArgs = new FHAfterExecutingEventArgs();

            eventArgs.RowsIN = this.AdapterReadCurrentStep.Rows;
            eventArgs.AggregateRowsIN = this.AdapterReadCurrentStep.AggregateRows;
            eventArgs.WarningsIN = intWarningIn;
            eventArgs.ErrorsIN = intErrorIn;

            eventArgs.RowsOUT = this.AdapterWriteCurrentStep.Rows;
            eventArgs.AggregateRowsOUT = this.AdapterWriteCurrentStep.AggregateRows;
            eventArgs.WarningsOUT = intWarningOut;
            eventArgs.ErrorsOUT = intErrorOut;

            eventArgs.RowsFitter = this.Rows;
            eventArgs.WarningsFitter = this.Warnings;
            eventArgs.ErrorsFitter = this.Errors;
            eventArgs.CurrentStepName = this.CurrentStepName;
            eventArgs.CurrentStepIndex = this.CurrentStepIndex;
            eventArgs.StepCount = this.Flow.Steps.Count;

            this.AfterExecutingStep(this, eventArgs);
        }

        private void FireAfterRowProceeded()
        {
            // Without a listener Cancel is not updated. HandleRowCounters returns the same object
            // both times, so the value read is the one the listener left on it.
            if (this.AfterRowProceeded == null) return;
            this.AfterRowProceeded(this, this.HandleRowCounters());
            this.Cancel = this.HandleRowCounters().Cancel;
        }

        private void baseAdapter_AfterRowProcceeded(object sender, AfterRowProceededEventArgs e)
        {
            // Adapter progress is forwarded with the fitter's read, write and fitter counters
            // filled in; a Cancel set on these args is not read back.
            if (this.AfterRowProceeded == null) return;
            e.CurrentReadRows = this._iRead;
            e.CurrentWriteRows = this._iWrite;
            e.CurrentFitterRows = this._iFitter;
            this.AfterRowProceeded(this, e);
        }

        private void heater_Message(object sender, FHMessageEventArgs e)
        {
            // Warnings and errors are counted before OnMessage filters, so they count even with no
            // listener or when the step ignores warnings.
            if (e.MessageType == FHMessageType.Warning) this._intDesignerWarnings++;
            if (e.MessageType == FHMessageType.Error) this._intDesignerErrors++;
            OnMessage(e);
        }

        /// <summary>
        /// Count flow warnings and errors.
        /// </summary>
        private void Flow_Message(object sender, FHMessageEventArgs e)
        {
            // As in heater_Message, counting comes before the filters in OnMessage.
            if (e.MessageType == FHMessageType.Warning) this._intDesignerWarnings++;
            if (e.MessageType == FHMessageType.Error) this._intDesignerErrors++;
            OnMessage(e);
        }

        /// <summary>
        /// Provide messages to client.
        /// </summary>
        private void OnMessage(FHMessageEventArgs e)
        {
            // Messages are dropped when nobody listens, when they are Debug and Debug is off, or
            // when they are warnings and the current step ignores warnings.
            if (this.Message == null) return;
            if (!this.Debug && e.MessageType == FHMessageType.Debug) return;

            if (this.Flow.Steps[this.CurrentStepIndex - 1].IgnoreWarnings && e.MessageType == FHMessageType.Warning)
                return;

            // The row number is set from the current phase's counter, one-based, when the message
            // has none; during the fitter phase it is always replaced. Example: a read-phase
            // message with no row while _iRead is 4 gets Row 5.
            if (e.Row <= 0 || GetFitterStatus() == FitterStatus.FitterRow)
                switch (GetFitterStatus())
                {
                    case FitterStatus.ReadRow: e.Row = this._iRead + 1; break;
                    case FitterStatus.FitterRow: e.Row = this._iFitter + 1; break;
                    case FitterStatus.WriteRow: e.Row = this._iWrite + 1; break;
                }

            // Messages without a source are marked as coming from the fitter, and every message
            // gets the one-based step index.
            if (e.Source == null) e.Source = "Fitter";

            e.Step = this.CurrentStepIndex;

            this.Message(this, e);
        }

        /// <summary>
        /// Notify all adapters of all steps that the work has ended.
        /// </summary>
        private void NotifyEndWork()
        {
            // Each step is made current while its adapters are notified, and the previous step is
            // restored afterwards.
            Step s = Flow.CurrentStep;
            foreach (Step step in Flow.Steps)
            {
                Flow.CurrentStep = step;
                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    baseAdapter.FitterNotifyEndWork();
                }
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    baseAdapter.FitterNotifyEndWork();
                }
            }
            Flow.CurrentStep = s;
        }

        /// <summary>
        /// Set by InitDefinition and by the mass-data step loop; the setter is private.
        /// </summary>
        public string CurrentStepName
        {
            get { return _currentStepname; }
            private set { _currentStepname = value; }
        }

        /// <summary>
        /// One-based and publicly settable; DoWorkMassdata overwrites it for each step.
        /// </summary>
        public int CurrentStepIndex
        {
            get { return _currentStepIndex; }
            set { _currentStepIndex = value; }
        }

        /// <summary>
        /// Mass-data path: steps run in Flow.Steps order, one record at a time. For each step the
        /// adapters are checked and hooked up and start heaters run; then each record is read,
        /// optionally duplicated by group-out and run through the heaters. It is written at once
        /// or, once grouping is in play, held until the next group starts. The step ends with a
        /// flush of any waiting record, end heaters, adapter cleanup and AfterExecutingStep; a Stop
        /// heater not limited to its step ends the flow.
        /// </summary>
        private void DoWorkMassdata(int maxRows)
        {
            // Start is raised once for the whole run, before the first step.
            this.FireOnStart();

            TelveRio.Core.License.FHLicense4 txtLicense4 = new TelveRio.Core.License.FHLicense4();
            int iRowLimit = txtLicense4.LimitRowsTo(this._flow);

            // MultiStep
            Step sold = Flow.CurrentStep;
            // Starting at 0 and adding one per step, inactive ones included, keeps
            // CurrentStepIndex equal to the step's position plus one.
            this.CurrentStepIndex = 0;

            foreach (Step step in Flow.Steps)
            {
                Flow.CurrentStep = step;
                this.CurrentStepIndex++;
                this.CurrentStepName = step.Name;

                // InitStep also runs for inactive steps, before the active check.
                this.InitStep();

                if (!step.Active)
                {
                    // An inactive step is skipped, with a warning naming its one-based number and
                    // its name when RaiseWarningIfInactive is set.
                    if (step.RaiseWarningIfInactive)
                    {
                        FHMessageEventArgs e = new FHMessageEventArgs();
                        e.MessageType = FHMessageType.Warning;
                        e.Message = string.Format(RM.GetString("Fitter_1009"), step.Index + 1, step.Name);
                        OnMessage(e);
                    }
                    continue; // IMPORTANT: move to next step
                }

                this.FireOnBeforeExecutingStep();

                if (step.LogStart)
                {
                    FHMessageEventArgs e = new FHMessageEventArgs();
                    e.MessageType = FHMessageType.Info;
                    e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                    OnMessage(e);
                }

                // If Steps are connect and AdapterWork=Massdata we have a problem
                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    // In mass-data mode an adapter that does not handle its own work
                    // (HandleWork None) cannot be run; this happens when steps are chained.
                    if (baseAdapter.HandleWork == AdapterWork.None && this.AdapterWork == Adapter.AdapterWork.Massdata)
                        throw new Exception(RM.GetString("Fitter_1001"));
                }
                // The same rule applies to write adapters, with its own message.
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    if (baseAdapter.HandleWork == AdapterWork.None && this.AdapterWork == Adapter.AdapterWork.Massdata)
                        throw new Exception(RM.GetString("Fitter_1002"));
                }

                // Connect all heaters to events
                this.Rows = 0; this._intDesignerErrors = 0; this._intDesignerWarnings = 0;
                // The counters just reset make Rows, Warnings and Errors describe the step running
                // now. Write-direction HFile heaters are counted as in DoWork.
                int intDebugFile = 0;
                foreach (BaseHeater baseHeater in Flow.Heaters)
                {
                    baseHeater.FHMessage += new FHMessageEvent(heater_Message);
                    if (baseHeater is HFile && ((HFile)baseHeater).Direction == "Write") intDebugFile++;
                }
                // Flow and heater handlers are added anew for each step and removed at its end, so
                // each stays subscribed only once.
                this.Flow.FHMessage += new FHMessageEvent(Flow_Message);

                // A full heater reset and cleared fields give the start heaters a fresh state.
                this.ResetStep(true, false);
                this.ResetAllFields();

                this.WorkStartHeaters();

                // Adapter
                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    // Every adapter of the step reports progress and messages through the fitter
                    // while the step runs.
                    baseAdapter.AfterRowProcceeded += new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
                    baseAdapter.FHMessage += new FHMessageEvent(baseAdapter_Message);
                }
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    baseAdapter.AfterRowProcceeded += new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
                    baseAdapter.FHMessage += new FHMessageEvent(baseAdapter_Message);
                }

                // The licence cap is applied per step, and a lowered maxRows carries over to the
                // following steps; it is compared with _iRead, which InitStep resets for every
                // step.
                if (iRowLimit > 0)
                    if (maxRows == -1 || maxRows > iRowLimit)
                        maxRows = iRowLimit;

                // Essential for Read
                bool bReadNew = true;
                // True until the first record of the step is written; passed to WriteRecord.
                bool bFirstWrite = true;

                bool bIgnoreRow = false;
                bool bGroupByRow = false;
                bool bGroupOutRow = false;
                bool bStopStep = false;
                bool bStopFlow = false;
                // Index into the read fields' buffered values: 0 for a freshly read record, then
                // 1, 2 and so on while group-out copies are processed.
                int iFitterRow = 0;
                // Copies still to process before the next read. Example: GroupOutCount 2 inserts
                // two copies at index 0, so the current pass uses index 0, the next two passes
                // read nothing and use 1 and 2, and the fourth pass reads a new record.
                int iOutRows = 0;
                // Becomes true for the rest of the step once a GroupBy or GroupOut heater has run;
                // from then on records are held and written when the next group starts.
                bool bGrouping = false;

                while (true)
                {
                    this.SetFitterStatus(FitterStatus.FitterRow);
                    // The status is FitterRow while maxRows is checked and ReadRow during the
                    // read, so messages raised by ReadRecord carry _iRead plus one.
                    if (maxRows > 0 && this._iRead >= maxRows) break;

                    this.SetFitterStatus(FitterStatus.ReadRow);
                    if (iOutRows <= 0)
                    {
                        // A false from ReadRecord ends the step's row loop; bReadNew is true only
                        // for the first read of the step.
                        if (!this.AdapterReadCurrentStep.ReadRecord(bReadNew)) break;
                    }
                    else
                        iOutRows--;

                    this.SetParameters(iFitterRow);

                    // Set Heater / Parameters
                    if (this.SetHeaters != null)
                    {
                        // While a held record is in the write fields, each write adapter gets
                        // ReplaceParameterNextRow before the Set heaters change parameters for the
                        // new row.
                        if (this.GetCountAllWriteFields() != 0)
                            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                                baseAdapter.ReplaceParameterNextRow();

                        foreach (HParameter hpar in this.SetHeaters)
                        {
                            // Mass-data mode keeps a single write row, so write row 0 is always
                            // used.
                            this.ResolveFields(hpar.ID, iFitterRow, 0);
                            hpar.DoWork(null);
                        }
                    }

                    this.SetFitterStatus(FitterStatus.FitterRow);
                    if (this.FlowControlHeaters != null)
                    {
                        bIgnoreRow = false; bGroupByRow = false; bGroupOutRow = false;

                        foreach (HFlowCtrl hff in this.FlowControlHeaters)
                        {
                            this.ResolveFields(hff.ID, iFitterRow, 0);
                            hff.DoWork(null);

                            // The check comes before HandleAction, so grouping is known even on
                            // rows where the heater takes no action.
                            if (!bGrouping)
                            {
                                if (hff is HGroupBy || hff is HGroupOut) bGrouping = true;
                            }

                            if (hff.HandleAction)
                            {
                                switch (hff.Action)
                                {
                                    case HFlowCtrl.FlowCtrlAction.IgnoreRow:
                                        bIgnoreRow = true;
                                        break;

                                    case HFlowCtrl.FlowCtrlAction.GroupByRow:
                                        bGroupByRow = true;
                                        this.ResetGroupByHeater(true);
                                        break;

                                    case HFlowCtrl.FlowCtrlAction.GroupOutRow:
                                        HGroupOut heater = (HGroupOut)hff;

                                        if (heater.GroupOutCount > 0)
                                        {
                                            // Copies go in at index 0 in front of the current
                                            // record; iFitterRow restarts at 0 and iOutRows holds
                                            // the copies left to process.
                                            this.InsertOutRows(heater.GroupOutCount, 0);

                                            iFitterRow = 0; iOutRows = heater.GroupOutCount;
                                            bGroupOutRow = true;
                                        }

                                        this.ResetGroupOutHeater(true);
                                        break;

                                    case HFlowCtrl.FlowCtrlAction.Stop:
                                        bStopStep = true;
                                        HStop stp = (HStop)hff;
                                        // With StopCurrentStepOnly the following steps still run;
                                        // otherwise the flow ends after this step's cleanup.
                                        bStopFlow = !stp.StopCurrentStepOnly;
                                        this._exitCode = stp.ChangeExitCode;
                                        break;
                                } // switch

                                if (bStopStep | bIgnoreRow) break;
                            }
                        }
                        // Breaking here skips the current row but still flushes any held record
                        // and cleans up the step.
                        if (bStopStep) break;
                    }

                    if (!bIgnoreRow)
                    {
                        // With grouping the pending record is written before the current row is processed
                        if (bGrouping && !bGroupByRow && this.GetCountAllWriteFields() > 0)
                        {
                            // The held record is written before the current row is shared out, so
                            // it belongs to the previous group. Example with keys A, A, B: the
                            // first A fills the write fields, the second A comes back as
                            // GroupByRow and is merged, B flushes the A record and fills the
                            // fields with B, and the end-of-step flush writes B.
                            this.SetFitterStatus(FitterStatus.WriteRow);
                            bool bWriteFailed = false;
                            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                            {
                                if (!baseAdapter.WriteRecord(bFirstWrite)) { bWriteFailed = true; break; }
                            }
                            // A failed write ends the row loop; on this path the write fields are
                            // not cleared.
                            if (bWriteFailed) break;

                            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                                baseAdapter.Fields.ResetRowValues();
                            // Fields are cleared only after every write adapter accepted the
                            // record.
                            bFirstWrite = false;
                            this._iWrite++;
                        }

                        this.SetFitterStatus(FitterStatus.FitterRow);
                        // Rows that do not join a group reset the group heaters with false, as in
                        // the buffered loop.
                        if (!bGroupByRow)
                        {
                            this.ResetGroupByHeater(bGroupByRow);
                        }
                        if (!bGroupOutRow) this.ResetGroupOutHeater(bGroupOutRow);

                        if (this.EachRowHeaters != null)
                            foreach (BaseHeater baseHeater in this.EachRowHeaters)
                            {
                                // EachRow heaters resolve from copy index iFitterRow into write
                                // row 0.
                                this.ResolveFields(baseHeater.ID, iFitterRow, 0);
                                baseHeater.DoWork(null);
                            }

                        // Move/Copy field values to the DefinitionWrite Fields
                        foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                        {
                            // Share-out fills write row 0 from read index iFitterRow.
                            this.ShareOutWithFields(baseAdapter.Fields, iFitterRow, 0);
                        }

                        // Without grouping each row is written immediately
                        if (!bGrouping && this.GetCountAllWriteFields() > 0)
                        {
                            // Without grouping each kept row is written right after share-out;
                            // here the write fields are cleared even after a failed write, before
                            // the loop is left.
                            this.SetFitterStatus(FitterStatus.WriteRow);
                            bool bWriteFailed = false;
                            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                            {
                                if (!baseAdapter.WriteRecord(bFirstWrite)) { bWriteFailed = true; break; }
                            }
                            foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                            {
                                baseAdapter.Fields.ResetRowValues();
                            }
                            if (bWriteFailed) break;

                            bFirstWrite = false;
                            this._iWrite++;
                        }

                        if (intDebugFile != 0)
                            this.WorkDebugFilesAfterProcess(iFitterRow, 0);
                    }

                    // All counters move even for ignored rows, so _iRead and maxRows count every
                    // pass, group-out copies included.
                    this.ResetStep(false, bIgnoreRow);
                    this.Rows++;
                    this._iFitter++;
                    this._iRead++;

                    this.FireAfterRowProceeded();
                    if (this.Cancel) break;

                    // Read fields are cleared after a row unless copies are still waiting, since
                    // the copies live in the same buffered values.
                    if (iOutRows <= 0) this.AdapterReadCurrentStep.Fields.ResetRowValues();

                    // Collects garbage every 20000 passes.
                    if (this._iRead >= 20000 && this._iRead % 20000 == 0)
                        System.GC.Collect();

                    // Every later read in this step passes false.
                    bReadNew = false;
                    if (iOutRows <= 0)
                        iFitterRow = 0;
                    else
                        iFitterRow++;

                    // Same per-row logging as in DoWork.
                    if (this.Flow.Steps[this.CurrentStepIndex - 1].LogText.Length > 0)
                    {
                        if (this.Flow.Steps[this.CurrentStepIndex - 1].LogErrors && _lastErrors != this.Errors)
                        {
                            FHMessageEventArgs e = new FHMessageEventArgs();
                            e.MessageType = FHMessageType.Error;
                            e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                            OnMessage(e);
                        }
                        else
                        {
                            if (this.Flow.Steps[this.CurrentStepIndex - 1].LogWarnings && _lastWarnings != this.Warnings)
                            {
                                FHMessageEventArgs e = new FHMessageEventArgs();
                                e.MessageType = FHMessageType.Warning;
                                e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                                OnMessage(e);
                            }
                            else
                            {
                                if (this.Flow.Steps[this.CurrentStepIndex - 1].LogEachRow)
                                {
                                    FHMessageEventArgs e = new FHMessageEventArgs();
                                    e.MessageType = FHMessageType.Info;
                                    e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                                    OnMessage(e);
                                }
                            }
                        }
                        _lastErrors = this.Errors;
                        _lastWarnings = this.Warnings;
                    }
                }

                // Write remaining row values
                if (this.GetCountAllWriteFields() != 0)
                {
                    // End-of-step flush: what is still in the write fields, usually the last held
                    // group, is written; WriteRecord's result is not used, and one progress event
                    // follows.
                    this.SetFitterStatus(FitterStatus.WriteRow);
                    foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                    {
                        baseAdapter.WriteRecord(bFirstWrite);
                    }
                    this._iWrite++;
                    this.FireAfterRowProceeded();
                }

                // End heaters run before the adapters are cleaned up, as in the buffered path.
                this.WorkEndHeaters();

                foreach (BaseAdapter baseAdapter in Flow.DefinitionRead.Adapters)
                {
                    // Adapters are told whether the run was cancelled, then unhooked, so the next
                    // step starts with no handlers from this one.
                    baseAdapter.CleanUp(false, this.Cancel);

                    // Disconnect Adapters from events
                    baseAdapter.AfterRowProcceeded -= new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
                    baseAdapter.FHMessage -= new FHMessageEvent(baseAdapter_Message);
                }
                foreach (BaseAdapter baseAdapter in Flow.DefinitionWrite.Adapters)
                {
                    baseAdapter.CleanUp(false, this.Cancel);
                    // Disconnect Adapters from events
                    baseAdapter.AfterRowProcceeded -= new AfterRowProceededEvent(baseAdapter_AfterRowProcceeded);
                    baseAdapter.FHMessage -= new FHMessageEvent(baseAdapter_Message);
                }

                this.Flow.FHMessage -= new FHMessageEvent(Flow_Message);

                // Disconnect Heaters from events
                foreach (BaseHeater baseHeater in Flow.Heaters)
                {
                    baseHeater.FHMessage -= new FHMessageEvent(heater_Message);
                }

                // AfterExecutingStep reports this step before its log-end message.
                this.FireOnStop();

                if (step.LogEnd)
                {
                    FHMessageEventArgs e = new FHMessageEventArgs();
                    e.MessageType = FHMessageType.Info;
                    e.Message = this.Flow.Parameters.Replace(this.Flow.Steps[this.CurrentStepIndex - 1].LogText);
                    OnMessage(e);
                }

                if (bStopFlow) break;
            }

            // The licence check uses Rows, which after the step loop holds the count of the last
            // active step only.
            if (iRowLimit > 0)
                if (this.Rows >= iRowLimit)
                    FHMessageBox(txtLicense4.LimitDescription);

            // Cleanup
            this.CleanUp(false);

            // Notify 
            this.NotifyEndWork();

            this.FireOnFinish();

            // The step that was current before the run is made current again.
            this.Flow.CurrentStep = sold; // MultiStep
        }

        /// <summary>
        /// Shows a message: framed by marker lines on the console for batch calls, otherwise in a
        /// modal stop dialog that blocks until closed. In the dialog case an activation form
        /// follows when the user value ShowTestActivation reads as true.
        /// </summary>
        private void FHMessageBox(string strMsg)
        {
            if (Config.BatchCall)
            {
                Console.WriteLine();
                Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Console.WriteLine(strMsg);
                Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
            else
            {
                MessageBox.Show(strMsg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Stop);

                FHRegistry re = new FHRegistry("Designer");
                if (re.GetUserValueBoolean("ShowTestActivation", true))
                {
                    frmActivateTestVersion frm = new frmActivateTestVersion();
                    frm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Copies the row values at the given row position iCount times (recursive for sub fields).
        /// </summary>
        private void InsertOutRows(int iCount, int iRow, Fields fields = null)
        {
            // Without a fields list the read adapter's top-level fields are used; the recursion
            // passes each field's sub fields.
            if (fields == null)
                fields = this.AdapterReadCurrentStep.Fields;

            for (int i = 0; i < iCount; i++)
            {
                foreach (Field f in fields)
                {
                    // Each copy is built from GetValue of the value at iRow and inserted at iRow,
                    // so the original moves down each time. Example: values r0, r1, r2 with iCount
                    // 2 and iRow 1 become r0, r1, r1, r1, r2. Sub fields get one copy per outer
                    // pass, iCount in total.
                    RowValue rowValue = new RowValue(f.RowValues[iRow].GetValue(), f);
                    f.RowValues.Insert(iRow, rowValue);
                    if (f.Fields.Count != 0)
                        this.InsertOutRows(1, iRow, f.Fields);
                }
            }
        }

        private void ResolveFieldToField(Pipe pipe, int readRow, int writeRow)
        {
            // Copies a read field's value into a write field for one pipe: GuidIn names the target
            // in the write definition, GuidOut the source in the read definition. A missing field
            // on either side does nothing, and an empty source leaves the target's current value
            // in place.
            Field target = this.Flow.DefinitionWrite.GetField(pipe.GuidIn);
            if (target == null) return;

            Field source = this.Flow.DefinitionRead.GetField(pipe.GuidOut);
            if (source == null) return;

            RowValue targetValue = target.RowValues[writeRow];
            RowValue sourceValue = source.RowValues[readRow];
            if (!sourceValue.IsEmpty)
                targetValue.Value = sourceValue;
        }

        private void ResolveFieldToHeater(Pipe pipe, int readRow, int writeRow)
        {
            // Same for a pipe from a read field into a heater input, which InValues looks up by
            // the pipe itself.
            BaseHeater target = this.Flow.Heaters[pipe.GuidIn];
            if (target == null) return;

            Field source = this.Flow.DefinitionRead.GetField(pipe.GuidOut);
            if (source == null) return;

            HeaterValue targetValue = target.InValues[pipe];
            RowValue sourceValue = source.RowValues[readRow];
            if (!sourceValue.IsEmpty)
                targetValue.Value = sourceValue;
        }

        private void ResolveHeaterToField(Pipe pipe, int readRow, int writeRow)
        {
            Field target = this.Flow.DefinitionWrite.GetField(pipe.GuidIn);
            if (target == null) return;

            BaseHeater source = this.Flow.Heaters[pipe.GuidOut];
            if (source == null) return;

            // A source heater with no output values yet is run with the pipe to produce them; only
            // its first output value is used, and an empty one leaves the write field unchanged.
            if (source.OutValues.Count <= 0)
                source.DoWork(pipe);

            RowValue targetValue = target.RowValues[writeRow];
            HeaterValue sourceValue = source.OutValues[0];
            if (!sourceValue.IsEmpty)
                targetValue.Value = sourceValue;
        }

        private void ResolveHeaterToHeater(Pipe pipe, int readRow, int writeRow)
        {
            BaseHeater target = this.Flow.Heaters[pipe.GuidIn];
            if (target == null) return;

            BaseHeater source = this.Flow.Heaters[pipe.GuidOut];
            if (source == null) return;

            // Heater-to-heater pipes use the same on-demand run and first output value, feeding
            // the target's input for this pipe.
            if (source.OutValues.Count <= 0)
                source.DoWork(pipe);

            HeaterValue targetValue = target.InValues[pipe];
            HeaterValue sourceValue = source.OutValues[0];
            if (!sourceValue.IsEmpty)
                targetValue.Value = sourceValue;
        }

        /// <summary>
        /// Resolves recursively all pipes leading into the given element.
        /// </summary>
        private void ResolveFields(Guid id, int readRow, int writeRow)
        {
            // Each incoming pipe's source is resolved first, depth first, so its own inputs are
            // filled before its value is taken. The pipes must not form a cycle, since nothing
            // here stops the recursion from revisiting an element, and a source shared by several
            // pipes is resolved once per pipe. Pipe types other than the four below are passed
            // over.
            Pipe[] pipes = this.Pipes.GetNearINPipes(id);
            if (pipes == null) return;

            foreach (Pipe pipe in pipes)
            {
                this.ResolveFields(pipe.GuidOut, readRow, writeRow);
                switch (pipe.PipeType)
                {
                    case PipeType.OutFieldInField:
                        this.ResolveFieldToField(pipe, readRow, writeRow);
                        break;
                    case PipeType.OutFieldInHeater:
                        this.ResolveFieldToHeater(pipe, readRow, writeRow);
                        break;
                    case PipeType.OutHeaterInField:
                        this.ResolveHeaterToField(pipe, readRow, writeRow);
                        break;
                    case PipeType.OutHeaterInHeater:
                        this.ResolveHeaterToHeater(pipe, readRow, writeRow);
                        break;
                }
            }
        }

        private HFlowCtrl[] getFlowCtrlHeater()
        {
            // Builds the flow-control list in a fixed order, one pass per type: Stop, Sort,
            // Filter, GroupOut, GroupBy, Message. The row loops honour the first Stop or IgnoreRow
            // they meet, so this order decides which heaters still run on a row. The array is
            // sized by the count of all HFlowCtrl heaters and filled with these six types only; it
            // is null when there are none.
            int i = 0;
            foreach (BaseHeater heater in Flow.Heaters)
            {
                if (heater is HFlowCtrl) i++;
            }

            if (i != 0)
            {
                HFlowCtrl[] heaters = new HFlowCtrl[i];

                i = 0;
                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HStop) heaters[i++] = (HFlowCtrl)heater;
                }

                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HSort) heaters[i++] = (HFlowCtrl)heater;
                }

                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HFilter) heaters[i++] = (HFlowCtrl)heater;
                }

                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HGroupOut) heaters[i++] = (HFlowCtrl)heater;
                }

                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HGroupBy) heaters[i++] = (HFlowCtrl)heater;
                }
                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HMessage) heaters[i++] = (HFlowCtrl)heater;
                }
                return heaters;
            }
            else
                return null;
        }

        /// <summary>
        /// Return Heater of type HeaterSet.
        /// </summary>
        private HParameter[] getHeaterSetHeater()
        {
            // Count
            int i = 0;
            // Collects HParameter heaters whose Action is Set, in Flow.Heaters order, counting
            // first to size the array; null when there are none.
            foreach (BaseHeater heater in Flow.Heaters)
            {
                if (heater is HParameter && ((HParameter)heater).Action == HParameter.ParameterAction.Set) i++;
            }

            if (i != 0)
            {
                HParameter[] heaters = new HParameter[i];

                i = 0;
                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater is HParameter && ((HParameter)heater).Action == HParameter.ParameterAction.Set) heaters[i++] = (HParameter)heater;
                }

                return heaters;
            }
            else
                return null;
        }

        private BaseHeater[] getStartHeaters()
        {
            return this.getHeaterByRunAt(HeaterRunAt.Start);
        }

        private BaseHeater[] getEachRowHeaters()
        {
            return this.getHeaterByRunAt(HeaterRunAt.EachRow);
        }

        private BaseHeater[] getEndHeaters()
        {
            return this.getHeaterByRunAt(HeaterRunAt.End);
        }

        private BaseHeater[] getHeaterByRunAt(HeaterRunAt runat)
        {
            // Counts the heaters with the given RunAt, then copies them in Flow.Heaters order into
            // an array of that size; null instead of an empty array.
            int i = 0;

            foreach (BaseHeater heater in Flow.Heaters)
            {
                if (heater.RunAt == runat) i++;
            }

            if (i != 0)
            {
                BaseHeater[] heaters = new BaseHeater[i];

                i = 0;

                foreach (BaseHeater heater in Flow.Heaters)
                {
                    if (heater.RunAt == runat) heaters[i++] = heater;
                }

                return heaters;
            }

            return null;
        }

        /// <summary>
        /// Filled by InitStep from getFlowCtrlHeater and read by both row loops and the sort pass.
        /// </summary>
        private HFlowCtrl[] FlowControlHeaters { get; set; }

        public HParameter[] SetHeaters { get; set; }

        /// <summary>
        /// Heaters that are executed not within flow, but once at start.
        /// </summary>
        public BaseHeater[] StartHeaters { get; set; }

        public BaseHeater[] EndHeaters { get; set; }

        public BaseHeater[] EachRowHeaters { get; set; }

        public Flow Flow { get { return _flow; } }

        /// <summary>
        /// These follow Flow.CurrentStep, so switching the current step changes which adapters the
        /// fitter reads and writes through.
        /// </summary>
        private Definition DefinitionWrite { get { return this.Flow.CurrentStep.DefinitionWrite; } }
        private Definition DefinitionRead { get { return this.Flow.CurrentStep.DefinitionRead; } }
        private BaseAdapter AdapterWriteCurrentStep { get { return this.Flow.CurrentStep.DefinitionWrite.Adapter; } }
        private BaseAdapter AdapterReadCurrentStep { get { return this.Flow.CurrentStep.DefinitionRead.Adapter; } }

        /// <summary>
        /// Pipes belong to the flow as a whole, not to a step.
        /// </summary>
        private Pipes Pipes { get { return _flow.Pipes; } }

        /// <summary>
        /// Get the current execution status used for the row number of messages.
        /// </summary>
        private FitterStatus GetFitterStatus()
        {
            return _fitterStatus;
        }

        /// <summary>
        /// Set the current execution status used for the row number of messages.
        /// </summary>
        private void SetFitterStatus(FitterStatus value)
        {
            _fitterStatus = value;
        }
    }
}
