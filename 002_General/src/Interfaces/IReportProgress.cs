/*
 * Lets code post a status message with progress out of max, then remove it.
 */
namespace General.Interfaces
{
    public interface IReportProgress
    {
        void ReportStatus(string message, int progress, int max);
        void RemoveStatusReport();
    }
}
