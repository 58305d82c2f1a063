/*
 * Converts strings to byte arrays and back again.
 */
namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IStringEncoder
    {
        byte[] Encode(string data);
        string Decode(byte[] data);
    }
}
