/*
 * Tests four UI helpers. ReportProgressHelper filters a sequence of ProgressArgs before passing
 * them to an IProgress, and its state is static, so it is reset before each run. The other tests
 * cover the filter grid's commands, how a tick on a restore folder spreads to its descendants, and
 * how CalculateSizeHelper formats byte counts as text. Progress reports are flattened into "State
 * Progress Warning" strings so that whole sequences can be compared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using BLL.Common.Events;
using IxvaNex.UI.Helpers;
using IxvaNex.UI.ViewModels.Controls;
using IxvaNex.UI.ViewModels.Controls.Restore;
using Xunit;

namespace ALREVIO.Tests
{
	public class UiHelpersTests
	{
		class Recorder : IProgress<ProgressArgs>
		{
			public readonly List<string> Reports = new List<string> ();

			public void Report (ProgressArgs value)
			{
				// Trim removes the trailing space left when the warning is null, so "Starting 0 "
				// becomes "Starting 0".
				Reports.Add ((value.State + " " + value.Progress + " " + value.WarningMessage).Trim ());
			}
		}

		static List<string> Run (params ProgressArgs [] updates)
		{
			var recorder = new Recorder ();
			// Without the reset, state from an earlier run would filter this run's first updates.
			ReportProgressHelper.Reset ();
			foreach (var update in updates)
				ReportProgressHelper.ReportProgress (update, recorder);
			return recorder.Reports;
		}

		static ProgressArgs Args (e_ProgressStates state, double? progress, long? dataLength = null, long? processedLength = null, string warning = null)
		{
			return new ProgressArgs { State = state, Progress = progress, DataLength = dataLength, ProcessedLength = processedLength, WarningMessage = warning };
		}

		[Fact]
		public void SmallStepsOfOneStateAreDroppedAndAStateChangeGetsThrough ()
		{
			// The 0.7 step from 0.5 to 1.2 is dropped; the 1.0 step to 1.5 gets through.
			Assert.Equal (new [] { "Starting 0", "Erasing 0.5", "Erasing 1.5" }, Run (
				Args (e_ProgressStates.Starting, 0),
				Args (e_ProgressStates.Erasing, 0.5),
				Args (e_ProgressStates.Erasing, 1.2),
				Args (e_ProgressStates.Erasing, 1.5)));
		}

		[Fact]
		public void ByteCountsOverrideThePercentage ()
		{
			// The data length of 200 set at Starting is kept, so 50 processed bytes report 25
			// instead of 90, and 100 bytes report 50 even though no percentage is given.
			Assert.Equal (new [] { "Starting 0", "Erasing 25", "Erasing 50" }, Run (
				Args (e_ProgressStates.Starting, 0, dataLength: 200),
				Args (e_ProgressStates.Erasing, 90, processedLength: 50),
				Args (e_ProgressStates.Erasing, null, processedLength: 100)));
		}

		[Fact]
		public void WhileCancelingOnlyCompletedGetsThroughWithTheWarningAndAfterCompletedNothing ()
		{
			// After Canceling, the Erasing 50 update is dropped, Completed still passes and
			// carries the earlier warning, and the Starting that follows Completed is dropped.
			Assert.Equal (new [] { "Erasing 10", "Canceling 100 canceled", "Completed 100 canceled" }, Run (
				Args (e_ProgressStates.Erasing, 10),
				Args (e_ProgressStates.Canceling, 100, warning: "canceled"),
				Args (e_ProgressStates.Erasing, 50),
				Args (e_ProgressStates.Completed, 100),
				Args (e_ProgressStates.Starting, 0)));
		}

		[Fact]
		public void ChoosingTheAllFilterKeepsItInUse ()
		{
			var grid = new FiltersGridViewModel (null);
			var all = new FiltersGridViewModel.SelectedFilterModel { IsUsing = true, IsIgnored = true };
			grid.Sources.Add (all);

			// Using the model that is both used and ignored keeps it used and clears the ignored
			// flag.
			grid.UsingCommand.Execute (all);
			Assert.True (all.IsUsing);
			Assert.False (all.IsIgnored);

			grid.SelectionChangedCommand.Execute (all);
			Assert.True (all.IsUsing);
		}

		[Fact]
		public void TickingARestoreFolderAnnouncesItAndItsDescendants ()
		{
			var file = new RestoreFileViewModel ();
			var inner = new RestoreFolderViewModel ();
			inner.Children.Add (file);
			var folder = new RestoreFolderViewModel ();
			folder.Children.Add (inner);
			var items = new RestoreItemViewModel [] { folder, inner, file };
			var changed = new HashSet<object> ();
			foreach (var item in items)
				item.PropertyChanged += (sender, e) => changed.Add (e.PropertyName == "IsChecked" ? sender : null);

			folder.IsChecked = true;

			// Checking the outer folder raises IsChecked on itself, on the inner folder and on the
			// file.
			Assert.True (changed.SetEquals (items));
			Assert.True (file.IsChecked);
		}

		[Fact]
		public void SizesTakeTheLargestUnitTheyReach ()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// The invariant culture makes the decimal separator a point, as in "1.5 KB"; the
			// finally block restores the thread's culture.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try {
				var helper = new CalculateSizeHelper ();
				// A negative size shows as "0 Bytes", and 1048575 shows as "1024 KB" because it
				// falls one byte short of 1 MB; 1073741823 likewise stays at "1024 MB".
				Assert.Equal (new [] { "0 Bytes", "0 Bytes", "1 Bytes", "1023 Bytes", "1 KB", "1.5 KB", "1024 KB", "1 MB", "1024 MB", "1 GB" },
					new long [] { -1, 0, 1, 1023, 1024, 1536, 1048575, 1048576, 1073741823, 1073741824 }.Select (helper.GetOutputObjectSize));
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
