/*
 * Converts objects to and from strings, either by generic type or by runtime Type.
 */
using System;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISerializer
    {
        string Serialize<T>(T data);
        string Serialize(object data, Type type);
        T Deserialize<T>(string data);
        object Deserialize(string data, Type type);
    }
}
