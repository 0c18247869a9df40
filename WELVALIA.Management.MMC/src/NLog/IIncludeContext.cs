namespace NLog {
    using System;

    /// <summary>
    /// Supports IncludeContext Properties
    /// </summary>
    interface IIncludeContext
    {
        /// <summary>
        /// Gets or sets a value indicating whether to include dictionary collection.
        /// </summary>
        /// <value><c>true</c> if dictionary should be included; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// The dictionary will output all KeyValue pair instances
        /// Use <see cref="IncludeNdc"/> to output Single-Value storage
        /// </remarks>
        bool IncludeMdc { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include nested stack trace.
        /// </summary>
        /// <value><c>true</c> if stack trace should be included; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// Use <see cref="IncludeNdlc"/> to output nested Stack Info
        /// </remarks>
        bool IncludeNdc { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include all properties
        /// </summary>
        /// <value><c>true</c> if all properties should be included; otherwise, <c>false</c>.</value>
        bool IncludeAllProperties { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include call-site MappedDiagnosticsLogicalContext properties
        /// </summary>
        /// <value><c>true</c> if call-site MappedDiagnosticsLogicalContext collection should be included; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// The dictionary logical context will output Key-Value pair instances as Json object.
        /// Use <see cref="IncludeNdlc"/> to output Single-Value storage
        /// </remarks>
        bool IncludeMdlc { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include call-site NestedDiagnosticsLogicalContext properties
        /// </summary>
        /// <value><c>true</c> if call-site NestedDiagnosticsLogicalContext stack trace should be included; otherwise, <c>false</c>.</value>
        bool IncludeNdlc { get; set; }
    }
}
