using MessagePack;

namespace Fiddler.WebUi.Models.Composer
{
    /// <summary>
    /// A composer collection without its contents.
    /// </summary>
    [MessagePackObject]
    public class ComposerCollectionMetadata : SharableItemBase
    {
    }
}
