/*
 * Declares a callback that receives a progress message with its current position and maximum.
 */
namespace General
{
    public interface IStatusReporter
    {
        void ReportStatus(string message, int progress, int max);
    }
}
