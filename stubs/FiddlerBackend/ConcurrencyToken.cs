// Stand-in for the outside cloud client: the token that marks the version of a stored item.
// Nothing in this program reads into it; it is only carried along.

namespace FiddlerBackendSDK.ConcurrencyHandling
{
    public class ConcurrencyToken
    {
    }
}
