using Fiddler.WebUi.Store.States;
using System;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Triggers the sessions loading (after local snapshot is loaded and predefined free text search and advanced filters are applied)
	/// </summary>
	public class TriggerSessionsLoadingAction : SessionsSourceActionBase
	{
		public TriggerSessionsLoadingAction(Guid sessionSourceId) : base(sessionSourceId)
		{
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			// A fresh Guid always differs from the previous one, so listeners reload even when
			// nothing else changed.
			state.SessionsGridLoaderTrigger = Guid.NewGuid();
		}
	}
}
