/*
 * Samples the current process on each GetProcessMetric call, returning CPU percentage, working set
 * in megabytes, id and name. CPU usage comes from the change in total processor time since the
 * previous call, so the last sample's wall time and processor time persist between calls; the
 * first call measures from process start.
 */
using System;
using System.Diagnostics;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.PerformanceTracker
{
    public sealed class PerformanceTracker : IPerformanceTrackerService, IDisposable
    {
        private const int KB = 1024;
        private const int MB = KB * KB;
        private readonly Process process;

        private DateTime lastTime;
        private DateTime currentTime;
        private TimeSpan currentTotalProcessorTime;
        private TimeSpan lastTotalProcessorTime = TimeSpan.Zero;

        public PerformanceTracker()
        {
            process = Process.GetCurrentProcess();
        }

        public void Dispose()
        {
            process?.Dispose();
        }

        public ProcessMetric GetProcessMetric()
        {
            // Refresh drops cached values so the working set and processor time read below are
            // current.
            process.Refresh();
            return new ProcessMetric
            {
                CpuUsage = CalculateCpuUsage(),
                MemoryUsage = (process.WorkingSet64 / (float)MB),
                Pid = process.Id,
                ProcessName = process.ProcessName
            };
        }

        // CPU Usage seen on Task Manager is 100% in windows
        private float CalculateCpuUsage()
        {
            if(this.lastTime == default)
                this.lastTime = process.StartTime;

            this.currentTime = DateTime.Now;
            this.currentTotalProcessorTime = process.TotalProcessorTime;

            // Example: 200 ms of processor time over 1000 ms on 4 cores gives 100 * 200 / 1000 / 4
            // = 5 percent.
            var cpuUsage = 100 * (this.currentTotalProcessorTime.TotalMilliseconds - this.lastTotalProcessorTime.TotalMilliseconds) /
                           currentTime.Subtract(this.lastTime).TotalMilliseconds /
                           Environment.ProcessorCount;

            this.lastTime = this.currentTime;
            this.lastTotalProcessorTime = this.currentTotalProcessorTime;
            return (float)cpuUsage;
        }
    }
}
