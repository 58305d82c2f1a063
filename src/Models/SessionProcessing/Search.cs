using MessagePack;

namespace Fiddler.WebUi.Models.SessionProcessing
{
    /// <summary>
    /// Free text search state of a sessions source; an empty text means no search.
    /// </summary>
    [MessagePackObject()]
    public class Search
    {
        [Key("text")]
        public string Text { get; set; } = string.Empty;
    }
}
