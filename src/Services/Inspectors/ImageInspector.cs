/*
 * Looks up a session through the session data service. If its response Content-Type passes the
 * image prefix check, it decodes the body and returns it with that type as an image message.
 * Otherwise it returns null.
 */
using System;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Services.Inspectors
{
    public class ImageInspector
    {
        private readonly SessionDataService sessions;

        public ImageInspector(SessionDataService sessions)
        {
            this.sessions = sessions;
        }

        public ImageMessage GetImageSessionResponse(Guid sessionsSourceId, int sessionId)
        {
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;

            if (session is null)
            {
                return null;
            }

            // A missing header collection or header yields null, which the check below treats as
            // not an image.
            var type = session.ResponseHeaders?["Content-Type"]?.TrimAfter(';').Trim();

            // Is this an image?
            if (type?.OICStartsWith("image") != true)
            {
                return null;
            }

            // Ensure body is decoded
            session.utilDecodeResponse(true);

            return new ImageMessage(type, session.ResponseBody);
        }
    }
}
