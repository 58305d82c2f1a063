/*
 * Hands the given assembly to Fiddler's application-wide transcoder collection, which imports the
 * session transcoders found in it.
 */
using System.Reflection;

using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Sessions.SessionTranscoding
{
    internal class SessionTranscodersLoader : ISessionTranscodersLoader
    {
        public void LoadSessionTranscoders(Assembly transcodersAssembly)
        {
            FiddlerApplication.oTranscoders.ImportTranscoders(transcodersAssembly);
        }
    }
}
