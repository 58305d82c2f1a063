/*
 * Defines one shared constant, 1024 * 1024 = 1,048,576, for inspector code.
 */
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Inspectors
{
    public class Configuration
    {
        public const int TruncatedHttpMessageLength = 1024 * 1024;   //1 MB
    }
}
