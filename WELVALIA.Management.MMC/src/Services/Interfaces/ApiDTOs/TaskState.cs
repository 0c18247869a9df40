/*
 * Reports progress of a background task: start time, whether it finished, whether it succeeded and
 * a status message.
 */
using System;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class TaskState
    {
        [DataMember]
        [Description("Time when the task was started.")]
        public DateTime WhenStarted { get; set; }

        [DataMember]
        [Description("Whether the export has completed running.")]
        public bool Completed { get; set; }

        /// <summary>
        /// Success is only meaningful once Completed is true; until set, both read false.
        /// </summary>
        [DataMember]
        [Description("Whether the export was successful.")]
        public bool Success { get; set; }

        [DataMember]
        [Description("Status message.")]
        public string Message { get; set; }
    }
}
