/*
 * Unit tests that drive a FiddlerStore by dispatching actions and reading GetState, and a round
 * trip of a session archive through a file. The store tests cover display ids, which come from a
 * per-source counter unless a session already carries a "ui-shared-id" flag, and selection by
 * toggle, range and select-all. The archive test writes one session with
 * Utilities.WriteSessionArchive and reads it back through SessionsImporter built from the app's
 * own format services.
 */
using System;
using System.IO;
using System.Linq;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Sessions.SessionArchiving;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Fiddler.WebUi.Services.Sessions.SessionUtilities;
using Fiddler.WebUi.Store;
using Fiddler.WebUi.Store.Actions;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    public class StoreAndArchiveTests
    {
        private static readonly Guid Live = SessionDataService.LiveSessionsSourceId;

        [Fact]
        public void AddedSessionsGetDisplayIdsAndKeepASharedId()
        {
            var store = new FiddlerStore();
            var first = NewItem("http://a.test/1");
            var shared = NewItem("http://a.test/2");
            // A preset shared id is kept as the display id and does not use the counter. So first
            // gets 1, shared keeps 7, third gets 2, and NextDisplayId ends at 3.
            shared.CoreSession.oFlags["ui-shared-id"] = "7";
            var third = NewItem("http://a.test/3");
            var elsewhere = NewItem("http://a.test/4");

            store.Dispatch(new AddSessionAction(Live, first));
            store.Dispatch(new AddSessionAction(Live, shared));
            store.Dispatch(new AddSessionAction(Live, third));
            // A session dispatched to a different source id keeps Id 0.
            store.Dispatch(new AddSessionAction(Guid.NewGuid(), elsewhere));

            Assert.Equal(new[] { 1, 7, 2 }, new[] { first.Id, shared.Id, third.Id });
            // An assigned display id is written back into the session's flag.
            Assert.Equal("1", first.CoreSession.oFlags["ui-shared-id"]);
            Assert.Equal(0, elsewhere.Id);
            var state = store.GetState().SessionSources[Live];
            Assert.Equal(new[] { 1, 2, 7 }, state.RawSessions.Keys.OrderBy(id => id));
            Assert.Equal(3, state.NextDisplayId);

            store.Dispatch(new ClearAllSessionsAction(Live));
            Assert.Empty(store.GetState().SessionSources[Live].RawSessions);
        }

        [Fact]
        public void SelectionActionsToggleSelectRangesAndSelectAll()
        {
            var store = new FiddlerStore();
            var items = Enumerable.Range(1, 5).Select(i => NewItem($"http://a.test/{i}")).ToArray();
            foreach (var item in items)
            {
                store.Dispatch(new AddSessionAction(Live, item));
            }
            store.Dispatch(new SetProcessedSessionsAction(Live, items));

            // Toggling 4 sets the range anchor, and the range to 2 then selects 2, 3 and 4
            // inclusive, counting downward from the anchor.
            store.Dispatch(new ToggleSessionSelectionAction(Live, 4));
            store.Dispatch(new SetSessionsRangeSelectionAction(Live, 2));
            Assert.Equal(new[] { 2, 3, 4 }, Selected(store));

            // Toggling 3 deselects it and moves the anchor to 3.
            store.Dispatch(new ToggleSessionSelectionAction(Live, 3));
            Assert.Equal(new[] { 2, 4 }, Selected(store));
            Assert.Equal(3, store.GetState().SessionSources[Live].SessionsRangeSelectionFromId);

            store.Dispatch(new SelectAllSessionsAction(Live));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Selected(store));
            // Select-all resets the anchor to -1.
            Assert.Equal(-1, store.GetState().SessionSources[Live].SessionsRangeSelectionFromId);
        }

        [Fact]
        public void WrittenArchiveReadsBackToTheSameSessionsAndFlags()
        {
            // The provider is assigned to a static field, so it stays set for any later code in
            // the same process.
            FiddlerApplication.oSAZProvider = new DefaultSAZProvider();
            var session = new Session(Parser.ParseRequest("POST http://a.test/form HTTP/1.1\r\nHost: a.test\r\nContent-Type: text/plain\r\n\r\nname=value"), null);
            session.oFlags["ui-shared-id"] = "12";
            // A fresh temporary subdirectory keeps repeated runs from clashing over the archive
            // path.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "round.saz");

            Utilities.WriteSessionArchive(path, new[] { session }, null, true);
            var generalInformation = new GeneralInformationService();
            var importer = new SessionsImporter(generalInformation, new SessionTransportOptionsComposer(new SessionStorageFormatsProvider(generalInformation)));
            // The archive is read with the default storage format, and Assert.Single requires
            // exactly one session back.
            var read = Assert.Single(importer.ReadSessions(generalInformation[GeneralInformationEntry.DefaultSessionsStorageFormat], path));

            Assert.Equal("http://a.test/form", read.fullUrl);
            Assert.Equal("POST", read.RequestMethod);
            Assert.Equal("name=value", System.Text.Encoding.UTF8.GetString(read.RequestBody));
            // The custom flag must survive the write and read, as well as the URL, method and
            // body.
            Assert.Equal("12", read.oFlags["ui-shared-id"]);
        }

        /// <summary>
        /// The ids are sorted so that the comparison does not depend on how the store orders its
        /// selected set.
        /// </summary>
        private static int[] Selected(FiddlerStore store) =>
            store.GetState().SessionSources[Live].SelectedSessionIds.OrderBy(id => id).ToArray();

        /// <summary>
        /// Each item wraps a bare GET request with only a Host header and no response.
        /// </summary>
        private static SessionListItem NewItem(string url) =>
            new SessionListItem { CoreSession = new Session(Parser.ParseRequest($"GET {url} HTTP/1.1\r\nHost: a.test"), null) };
    }
}
