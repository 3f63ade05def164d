/*
 * Wraps caller-supplied delegates as an installer action, so a step can be defined inline instead
 * of as its own subclass. Do runs DoFunc and reports its result, Undo runs UndoFunc, and either
 * delegate may be left unset.
 */
using System;
using DotNet4Replacement;

namespace InstInterface
{
    namespace InstallerActions
    {
        public class CustomAction : InstallerAction
        {
            public override string Name
            {
                get
                {
                    // Falls back to a generic label when no CustomName has been set.
                    return (CustomName ?? "custom action");
                }
            }

            public string CustomName
            {
                get
                {
                    return this._customName;
                }
                set
                {
                    this._customName = value;
                }
            }
            private string _customName;

            public DotNet4Replacement.Func<bool> DoFunc
            {
                get
                {
                    return this._doFunc;
                }
                set
                {
                    this._doFunc = value;
                }
            }
            DotNet4Replacement.Func<bool> _doFunc;

            public DotNet4Replacement.Action UndoFunc
            {
                get
                {
                    return this._undoFunc;
                }
                set
                {
                    this._undoFunc = value;
                }
            }
            DotNet4Replacement.Action _undoFunc;

            public override bool Do()
            {
                // With no DoFunc the action reports failure (false) instead of throwing; otherwise
                // the delegate's own result is returned.
                return this.DoFunc != null && this.DoFunc();
            }

            public override void Undo()
            {
                // An unset UndoFunc makes undo a no-op.
                if (this.UndoFunc != null)
                    this.UndoFunc();
            }
        }
    }
}
