/*
 * Gives each notification a fresh random GUID string as its ID.
 */
using System;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Notifications
{
    internal class GuidGenerator : INotificationIdGenerator
    {
        public string Generate() => Guid.NewGuid().ToString();
    }
}
