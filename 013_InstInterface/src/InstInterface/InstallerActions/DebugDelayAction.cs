/*
 * Blocks the calling thread for 30000 ms (30 seconds) and then reports success; Undo has nothing
 * to reverse.
 */
namespace InstInterface.InstallerActions
{
    public class DebugDelayAction : InstallerAction
    {
        public override string Name { get { return "DebugDelayAction"; } }

        public override bool Do()
        {
            System.Threading.Thread.Sleep(30000);
            return true;
        }
        public override void Undo() { }
    }
}
