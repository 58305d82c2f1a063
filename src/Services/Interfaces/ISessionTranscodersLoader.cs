/*
 * Loads session transcoders from the given assembly.
 */
using System.Reflection;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISessionTranscodersLoader
    {
        void LoadSessionTranscoders(Assembly transcodersAssembly);
    }
}
