namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// An image response body with its content type; JSON writes the bytes as base64.
    /// </summary>
    public class ImageMessage
    {
        public string type;
        public byte[] data;

        public ImageMessage(string type, byte[] data)
        {
            this.type = type;
            this.data = data;
        }
    }
}
