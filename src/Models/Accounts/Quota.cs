using MessagePack;

namespace Fiddler.WebUi.Models.Accounts
{
    /// <summary>
    /// One limit of a license plan.
    /// </summary>
    [MessagePackObject()]
    public class Quota
    {
        [Key("name")]
        public string Name { get; set; }

        [Key("allowed")]
        public int Allowed { get; set; }
    }
}
