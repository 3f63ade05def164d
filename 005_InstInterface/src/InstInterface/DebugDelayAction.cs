/*
 * An installer step that only blocks the calling thread for 30 seconds (30000 ms), always reports
 * success and has nothing to undo.
 */
using System.Threading;

namespace InstInterface
{
    namespace InstallerActions
    {
        public class DebugDelayAction : InstallerAction
        {
            public override string Name
            {
                get
                {
                    return "Debug delay";
                }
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
}
