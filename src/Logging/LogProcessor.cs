/*
 * EnqueueMessage puts items on a blocking queue, and a long-running task drains it, calling the
 * subclass's WriteMessage one item at a time. Once the queue stops accepting items, callers write
 * synchronously instead.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Fiddler.WebUi.Logging.Interfaces;

namespace Fiddler.WebUi.Logging;

internal abstract class LogProcessor<T> : ILogProcessor<T>, IDisposable
{
    private readonly BlockingCollection<T> messageQueue;
    private readonly Task outputTask;
    
    public LogProcessor()
    {
        this.messageQueue = new BlockingCollection<T>();
        this.outputTask = new Task(() => ProcessLogQueue(), TaskCreationOptions.LongRunning);
        this.outputTask.Start();
    }

    public abstract void WriteMessage(T message);

    public virtual void EnqueueMessage(T message)
    {
        // The check and the catch together cover the queue being completed by Dispose or by a
        // failed consumer, even between the check and Add.
        if (!this.messageQueue.IsAddingCompleted)
        {
            try
            {
                this.messageQueue.Add(message);
                return;
            }
            catch (InvalidOperationException)
            {
                // Adding is completed so just log the message
            }
        }

        WriteMessage(message);
    }
    
    public void Dispose()
    {
        this.messageQueue.CompleteAdding();

        try
        {
            // Gives the consumer up to 1.5 seconds to drain, and entries still queued afterwards
            // may not be written.
            this.outputTask.Wait(1500);
        }
        catch (ObjectDisposedException)
        {
        }
    }

    // for consuming the messages
    private void ProcessLogQueue()
    {
        try
        {
            foreach (var message in this.messageQueue.GetConsumingEnumerable())
            {
                WriteMessage(message);
            }
        }
        catch
        {
            try
            {
                // After a write throws, the loop has already ended. Completing adding sends later
                // entries down the synchronous path, while items left in the queue stay unwritten.
                this.messageQueue.CompleteAdding();
            }
            catch
            {
                // ignored
            }
        }
    }
}
