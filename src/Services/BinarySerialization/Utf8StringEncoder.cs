/*
 * Converts strings to and from bytes for IStringEncoder, with both directions using Encoding.UTF8
 * so they round-trip.
 */
using System.Text;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.BinarySerialization {
  internal class Utf8StringEncoder : IStringEncoder {

    public byte[] Encode(string data) {
      return System.Text.Encoding.UTF8.GetBytes(data);
    }

    public string Decode(byte[] data) {
      return System.Text.Encoding.UTF8.GetString(data);
    }
  }
}
