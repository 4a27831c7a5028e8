using System.Collections.Generic;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// One record of a preflight report, with the records under it: what was found and its status. The public
    /// view of the report tree the preflight builds (Core.PreflightReport).
    /// </summary>
    public sealed class ImGearPDFPreflightReport
    {
        private readonly List<ImGearPDFPreflightReport> records = new List<ImGearPDFPreflightReport>();

        internal ImGearPDFPreflightReport(global::Core.PreflightReport report)
        {
            Status = (ImGearPDFPreflightStatusCode)(int)report.Status;
            Description = report.Description;
            foreach (global::Core.PreflightReport child in report.ReadOnlyChildren)
                records.Add(new ImGearPDFPreflightReport(child));
        }

        public ImGearPDFPreflightStatusCode Status { get; private set; }

        public string Description { get; private set; }

        public IList<ImGearPDFPreflightReport> Records
        {
            get { return records.AsReadOnly(); }
        }
    }
}
