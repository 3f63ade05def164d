using System;

namespace InstInterface.InstallerActions
{
    using DotNet4Replacement;

    public class CustomAction : InstallerAction
    {
        private string _customName;
        private Func<bool> _doFunc;
        private Action _undoFunc;

        public override string Name
        {
            get
            {
                // Falls back to a fixed name when CustomName is not set.
                return _customName ?? "CustomAction";
            }
        }

        /// <summary>
        /// Имя действия - просто выводим в лог. Ни на что не влияет
        /// </summary>
        public string CustomName
        {
            get { return _customName; }
            set { _customName = value; }
        }

        /// <summary>
        /// Сам обработчик на совершение действия.
        /// </summary>
        public Func<bool> DoFunc
        {
            get { return _doFunc; }
            set { _doFunc = value; }
        }

        /// <summary>
        /// обработчик отмены действия
        /// </summary>
        public Action UndoFunc
        {
            get { return _undoFunc; }
            set { _undoFunc = value; }
        }

        /// <summary>
        /// With no handler set, the step reports failure instead of succeeding silently.
        /// </summary>
        public override bool Do()
        {
            return DoFunc != null && DoFunc();
        }

        /// <summary>
        /// Undo with no handler does nothing, so a step that has no cleanup can leave UndoFunc
        /// unset.
        /// </summary>
        public override void Undo()
        {
            if (UndoFunc != null)
                UndoFunc();
        }
    }
}
