/*
 * Prerequisite that blocks the calling thread for a fixed delay, 500 ms by default, and then
 * reports success.
 */
using System.Threading;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites.Stub
{
	public class SleepPrerequisite : PrerequisiteBase
	{
		private readonly int _ms;

		public SleepPrerequisite(int milliseconds = 500)
		{
			_ms = milliseconds;
		}

		public override string Title
		{
			get { return "Dummy sleep prerequisite"; }
		}

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			// Thread.Sleep throws for negative values other than -1, and -1 blocks indefinitely.
			Thread.Sleep(_ms);

			return Success;
		}
	}
}
