/*
 * Chooses all, selected or unselected sessions, numbered 10, 20 and 30.
 */
namespace Fiddler.WebUi.Models
{
    public enum SessionsSelectionType
    {
        All = 10,

        Selected = 20,

        Unselected = 30,
    }
}
