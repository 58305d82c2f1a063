namespace Fiddler.WebUi.Models.Autoresponder
{
    /// <summary>
    /// Where an auto-responder response comes from: written inline or read from a file.
    /// </summary>
    public enum ResponseType
    {
        Inline = 1,

        File = 2,
    }
}
