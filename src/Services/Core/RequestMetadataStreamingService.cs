using System.Threading.Channels;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Composer;

namespace Fiddler.WebUi.Services.Core
{
    /// <summary>
    /// Carries request-metadata updates to the hub. The channel is unbounded and never completed;
    /// each update is read once, by whichever reader takes it first.
    /// </summary>
    public class RequestMetadataStreamingService
    {
        private readonly Channel<DataUpdate<RequestMetadata?>> channel = Channel.CreateUnbounded<DataUpdate<RequestMetadata?>>();

        public ChannelReader<DataUpdate<RequestMetadata?>> RequestMetadataDataStream => channel.Reader;

        public void Publish(DataUpdate<RequestMetadata?> update)
        {
            channel.Writer.TryWrite(update);
        }
    }
}
