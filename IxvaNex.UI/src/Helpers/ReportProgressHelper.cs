using BLL.Common.Events;
using System.Collections.Generic;

namespace IxvaNex.UI.Helpers
{
	/// <summary>
	/// Internals for progress reporters.
	/// </summary>
	public static class ReportProgressHelper
	{
		/// <summary>
		/// Received progress object.
		/// </summary>
		private static ProgressArgs state { get; set; } = new ProgressArgs();

		/// <summary>
		/// <see cref="System.IProgress"/> maitaing for transaction.
		/// </summary>
		public static System.IProgress<IEnumerable<int>> Progress { get; set; }

		/// <summary>
		/// Minimum bound where progress could be changing. For example - from 0.9% to 1.02%.
		/// </summary>
		private const double MinProgressValue = 1;

		/// <summary>
		/// Updates the merged state only; without a target progress nothing is reported.
		/// </summary>
		public static void ReportProgress(ProgressArgs args)
		{
			ReportProgress(args, null);
		}

		/// <summary>
		/// Reset current progress to default.
		/// </summary>
		public static void Reset()
		{
			state = new ProgressArgs();
		}

		/// <summary>
		/// Report progress with custom progress.
		/// </summary>
		/// <param name="args"></param>
		/// <param name="mainProgress"></param>
		public static void ReportProgress(ProgressArgs args, System.IProgress<ProgressArgs> mainProgress)
		{
			// While canceling, only a Completed update gets through.
			if (state.State == e_ProgressStates.Canceling && args.State != e_ProgressStates.Completed)
				return;

			// After Completed, every update is dropped until Reset.
			if (state.State == e_ProgressStates.Completed)
				return;	// discard values after complete(!)

			// An update with the same state is dropped unless progress rose by at least one point.
			// A change of state always gets through.
			if ((args.Progress - state.Progress < MinProgressValue) && args.State == state.State)
			{
				return;		// ignore 1/10 values of progress.
			}

			if (args.Progress != null) state.Progress = args.Progress;
			if (args.FilesCount != null) state.FilesCount = args.FilesCount;
			if (args.ProcessedLength != null)
			{
				state.ProcessedLength = args.ProcessedLength;

				// Byte counts override the given percentage. Example: 50 of 200 gives 25.
				// DataLength from this same update is stored only afterward, so the old total is
				// used.
				if (state.DataLength != null)
					state.Progress = state.ProcessedLength.Value * 100d / state.DataLength;
			}
			if (args.DataLength != null) state.DataLength = args.DataLength;
			if (args.FilesProcessed != null) state.FilesProcessed = args.FilesProcessed;
			// Blank names leave the last shown object name in place.
			if (!string.IsNullOrWhiteSpace(args.ProcessingObjectName)) state.ProcessingObjectName = args.ProcessingObjectName;
			if (args.WarningMessage != null) state.WarningMessage = args.WarningMessage;
			state.State = args.State;

			if (mainProgress != null)
				mainProgress.Report(state);
		}
	}
}
