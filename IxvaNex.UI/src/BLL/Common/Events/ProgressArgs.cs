using System;

namespace BLL.Common.Events
{
    /// <summary>
    /// Carries one progress snapshot during erasing. Every numeric field is nullable, so a report
    /// can fill only what it knows and leave the rest null. Nothing here ties ProcessedLength to
    /// DataLength or FilesProcessed to FilesCount, so readers should not assume either stays within
    /// the other.
    /// </summary>
    public class ProgressArgs
    {
        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public e_ProgressStates State { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public double? Progress { get; set; }
        /// <summary>
        /// Gets or sets the files count.
        /// </summary>
        /// <value>
        /// The files count.
        /// </value>
        public int? FilesCount { get; set; }
        /// <summary>
        /// Gets or sets the length of the data.
        /// </summary>
        /// <value>
        /// The length of the data.
        /// </value>
        public long? DataLength { get; set; }
        /// <summary>
        /// Gets or sets the files processed.
        /// </summary>
        /// <value>
        /// The files processed.
        /// </value>
        public int? FilesProcessed { get; set; }
        /// <summary>
        /// Gets or sets the name of the processing object.
        /// </summary>
        /// <value>
        /// The name of the processing object.
        /// </value>
        public string ProcessingObjectName { get; set; }
        /// <summary>
        /// Gets or sets the length of the processed.
        /// </summary>
        /// <value>
        /// The length of the processed.
        /// </value>
        public long? ProcessedLength { get; set; }

        /// <summary>
        /// Gets or sets the warning message.
        /// </summary>
        /// <value>
        /// The warning message.
        /// </value>
        public string WarningMessage { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }
    }
}
