using System;
using System.Runtime.CompilerServices;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// An action that always fails, used to exercise the processor's error path.
    /// </summary>
    public class DebugErrorAction : InstallerAction
    {
        /// <summary>
        /// Определяет поведение действия при вызове метода Do(). Если равно TRUE, происходит установка. Если 
        /// FALSE, происходит уведомление процессора установки об ошибке.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Do()
        {
            // Processor must be set, or this throws instead of reporting the error. The return
            // value is always false.
            Processor.InstallProcessError("Ошибка действия");
            return false;
        }

        /// <summary>
        /// Nothing needs to be undone here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
        }

        /// <summary>
        /// Название действия.
        /// </summary>
        public override String Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Ошибка действия"; }
        }
    }
}
