/*
 * Tracks erase progress across several files: running totals live in the instance, and each report
 * goes through this instance's Progress object to one static ProgressViewModel shared by all
 * subclasses. Call ResetProgress first, then OnFileChanged, UpdateProgress and OnFileComplete for
 * each file.
 */
using BLL.Common.Events;
using System;
using IxvaNex.UI.Helpers;
using IxvaNex.UI.ViewModels.ContentWindow;

namespace IxvaNex.UI.Models
{
    public class BaseViewWIthProgressModel:BaseViewModel
    {
        #region Protected members
        protected long ProcceedSize;
        protected int ProceedFiles;

        /// <summary>
        /// Progress&lt;T&gt; captures the synchronization context current at construction, so the
        /// callback runs on the thread that created this view model.
        /// </summary>
        protected Progress<ProgressArgs> progress = new Progress<ProgressArgs>(a =>
        {
            progressViewModel.UpdateProgress(a);
        });
        protected static ProgressViewModel progressViewModel = new ProgressViewModel{State = "starting"};
        #endregion

        #region Protected support methods
        protected void UpdateProgress(int percentage, long size)
        {
            // ProcessedLength is the completed bytes plus the current file's bytes: with 100 and
            // 50 done and 20 of the next written, it reports 170.
            ReportProgressHelper.ReportProgress(new ProgressArgs
            {
                State = e_ProgressStates.Erasing,
                ProcessedLength = ProcceedSize + size,
                FilesProcessed = ProceedFiles
            }, this.progress);
        }
        protected void OnFileComplete(long size)
        {
            ProcceedSize += size;
            ProceedFiles++;
        }
        protected void OnFileChanged(string name)
        {
            ReportProgressHelper.ReportProgress(new ProgressArgs
            {
               ProcessingObjectName = name,
               State = e_ProgressStates.Erasing,
            }, this.progress);
        }

        protected void ResetProgress()
        {
            ReportProgressHelper.Reset();
            this.ProcceedSize = 0;
            this.ProceedFiles = 0;
        }
        #endregion
    }
}
