/*
 * The progress record of an asynchronous request.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// Progress record of an asynchronous request.
    /// </summary>
    public interface ITracking
    {
        string Phase { get; set; }

        string PhaseDetail { get; set; }

        decimal Progress { get; set; }

        decimal ElapsedSeconds { get; set; }

        decimal RemainingSeconds { get; set; }

        int PollingMillis { get; set; }
    }
}
