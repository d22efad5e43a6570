namespace Garrovel.Xmltv.KissCon.Code
{
    using System;

    /// <summary>
    /// Plain mutable holder with no validation, so Progress may hold values outside 0-100 and -1,
    /// and Text may be null; Message then formats null as empty.
    /// </summary>
    public class ProgressMessage
    {
        /// <summary>
        /// Main text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Message renders this with a fixed day-first pattern, so a kind mismatch or local time is
        /// printed as stored without conversion.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Progress info - 0-100 maps to %, -1 is Error
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Error if progress is -1
        /// </summary>
        public bool IsError { get { return Progress == -1; } }

        /// <summary>
        /// Full chat string for logging
        /// </summary>
        public string Message { get { return string.Format("{0} | {1} | {2}", Timestamp.ToString("dd.MM.yyyy HH:mm:ss.fff"), (Progress == -1 ? "E" : " "), Text); } }
    }
}
