/*
 * Runs caller-supplied delegates as an installer action, so inline code can take part in a
 * sequence with its own name, Do and Undo.
 */
namespace InstInterface.InstallerActions
{
    public class CustomAction : InstallerAction
    {
        public override string Name { get { return this.CustomName ?? "CustomAction Name = null"; } }

        string customName;
        public string CustomName
        {
            get { return customName; }
            set { customName = value; }
        }

        DotNet4Replacement.Func<bool> doFunc;
        public DotNet4Replacement.Func<bool> DoFunc
        {
            get { return doFunc; }
            set { doFunc = value; }
        }

        DotNet4Replacement.Action undoFunc;
        public DotNet4Replacement.Action UndoFunc
        {
            get { return undoFunc; }
            set { undoFunc = value; }
        }

        /// <summary>
        /// With no DoFunc set, Do reports failure, while Undo with no UndoFunc does nothing.
        /// </summary>
        public override bool Do() { return doFunc != null && doFunc(); }

        public override void Undo() { if (undoFunc != null) undoFunc(); }
    }
}
