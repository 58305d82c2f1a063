using MessagePack;

namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// Sent over MessagePack with string keys; each key must match the name the receiving side
    /// reads.
    /// </summary>
    [MessagePackObject]
    public class ProcessMetric
    {
        /// <summary>
        /// Represents the CPU usage of a system process.
        /// </summary>
        [Key("cpuUsage")]
        public float CpuUsage { get; set; }

        /// <summary>
        /// Represents the memory usage of a system process.
        /// </summary>
        [Key("memoryUsage")]
        public float MemoryUsage { get; set; }

        /// <summary>
        /// Represents the process id of a system process.
        /// </summary>
        [Key("pid")]
        public int Pid { get; set; }

        /// <summary>
        /// Represents the process name of a system process.
        /// </summary>
        [Key("processName")]
        public string ProcessName { get; set; }
    }
}
