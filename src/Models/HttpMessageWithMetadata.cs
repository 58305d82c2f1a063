namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// Text of a request or response part, as the inspectors return it.
    /// </summary>
    public class HttpMessageWithMetadata
    {
        public string data;

        /// <summary>
        /// True when data was cut at the inspectors' truncation length.
        /// </summary>
        public bool isTruncated;

        public HttpMessageWithMetadata(string data, bool isTruncated = false)
        {
            this.data = data;
            this.isTruncated = isTruncated;
        }
    }
}
