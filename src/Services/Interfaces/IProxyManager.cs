/*
 * Controls the proxy: initialize, start, stop, restart and toggle capturing. It also reports
 * whether the proxy is listening and whether it is attached.
 */
using Fiddler;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IProxyManager
    {
        bool IsProxyListening { get; }
        bool IsProxyAttached { get; }
        void Initialize();
        bool TryStart();
        void Stop();
        void Restart();
        bool ToggleCapturing();
    }
}
