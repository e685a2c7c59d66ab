namespace PrideVex
{
    /// <summary>
    /// Report description sent by ReportSender as JSON in the "Properties" form field; property
    /// names are the field names the report service reads.
    /// </summary>
    public class LogProperties
    {
        public string User { get; set; }
        public string AppName { get; set; }
        public string EmailTo { get; set; }
        public string EmailFrom { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Lower-case hex MD5 of the attached file, set by ReportSender.
        /// </summary>
        public string MD5 { get; set; }
        public FreshdeskTicketInfo FreshdekTicketInfo { get; set; }
    }

    /// <summary>
    /// Ticket fields for the support desk that receives the report.
    /// </summary>
    public class FreshdeskTicketInfo
    {
        public string Product { get; set; }
        public string Type { get; set; }
        public FreshdeskTicketStatus Status { get; set; }
        public FreshdeskTicketPriority Priority { get; set; }
        public string Group { get; set; }
        public string Agent { get; set; }
    }
}
