using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Removes selected offline sessions source (i.e. SAZ, HAR) from the state (after it was imported (loaded) into Fiddler and user decided to remove it)
	/// </summary>
	public class DeleteSessionsSourceAction : IFiddlerAction
	{
		/// <summary>
		/// Id of the session source to remove
		/// </summary>
		public Guid SessionSourceId { get; set; }

		public DeleteSessionsSourceAction(Guid sessionSourceId)
		{
			SessionSourceId = sessionSourceId;
		}

		/// <summary>
		/// Removing an id that is not present is a no-op. The live source is not guarded here and
		/// would be removed if its id were passed.
		/// </summary>
		public void UpdateState(FiddlerState state)
		{
			var sessionSource = state.SessionSources.GetValueOrDefault(SessionSourceId);
			// Only reassigns the dictionary when the id exists, so an unknown id leaves the same
			// instance in place.
			if (sessionSource != null)
			{
				state.SessionSources = state.SessionSources.Remove(SessionSourceId);
			}
		}
	}
}
