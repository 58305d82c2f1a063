/*
 * Declares one method returning a ProcessMetric snapshot of a process.
 */
using Fiddler.WebUi.Models;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IPerformanceTrackerService
    {
        ProcessMetric GetProcessMetric();
    }
}
