/*
 * Test action: Do blocks the calling thread for thirty seconds, and Undo does nothing.
 */
using System.Threading;

namespace InstInterface.InstallerActions
{
	public class DebugDelayAction : InstallerAction
	{
		public override string Name
		{
			get { return "DebugDelay"; }
		}

		public override bool Do()
		{
			Thread.Sleep(30000);
			return true;
		}

		public override void Undo()
		{
		}
	}
}
