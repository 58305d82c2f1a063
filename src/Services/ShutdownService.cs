/*
 * Holds one process-wide cancellation source: callers take Token, and RequestShutdown cancels it,
 * which signals every token handed out at once.
 */
namespace Fiddler.WebUi.Services
{
	using System.Threading;

	public class ShutdownService
	{
		public static ShutdownService Instance { get; } = new ShutdownService();
		
		private CancellationTokenSource tokenSource;
		
		private ShutdownService()
		{
			this.tokenSource = new CancellationTokenSource();
		}
		
		public CancellationToken Token => this.tokenSource.Token;
		
		public void RequestShutdown() => this.tokenSource.Cancel();
	}
}
