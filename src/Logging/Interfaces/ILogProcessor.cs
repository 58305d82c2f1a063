/*
 * Accepts log messages of type T through EnqueueMessage and is disposable.
 */
using System;

namespace Fiddler.WebUi.Logging.Interfaces
{
    internal interface ILogProcessor<T> : IDisposable
    {
        void EnqueueMessage(T message);
    }
}
