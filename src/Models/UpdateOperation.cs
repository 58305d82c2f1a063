/*
 * Kinds of change to an item: created, updated, deleted or unshared.
 */
namespace Fiddler.WebUi.Models
{
    public enum UpdateOperation
    {
        Created = 1,

        Updated = 2,

        Deleted = 3,

        Unshared = 4,
    }
}
