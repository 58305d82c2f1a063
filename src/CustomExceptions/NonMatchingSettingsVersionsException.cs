using System;

namespace Fiddler.WebUi.CustomExceptions
{
    /// <summary>
    /// Thrown when the last settings converter does not produce the current settings version.
    /// </summary>
    public class NonMatchingSettingsVersionsException : Exception
    {
        public NonMatchingSettingsVersionsException()
            : base("The last settings converter does not produce the current settings version.")
        {
        }
    }
}
