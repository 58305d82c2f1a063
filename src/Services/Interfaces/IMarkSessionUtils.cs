/*
 * Converts between session mark types and their hex color strings, in both directions.
 */
using Fiddler.WebUi.Models.Sessions;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IMarkSessionUtils
    {
        SessionMarkType GetMarkType(string hexColor);
        string GetHexColor(SessionMarkType markType);
    }
}
