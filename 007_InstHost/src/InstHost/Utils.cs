using System;
using System.Windows.Forms;

namespace InstHost
{
    /// <summary>
    /// Класс обертка для некоторых функций.
    /// </summary>
    static class Utils
    {
        /// <summary>
        /// Создание формы мастера установки.
        /// </summary>
        /// <returns>Новый экземпляр формы мастера установки.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Windows.Forms.Form GetInstallerWizardForm()
        {
            // Every call builds a new wizard form; the caller owns it and is responsible for
            // showing and disposing it.
            return new InstHost.InstallerWizardForm();
        }

        /// <summary>
        /// Показать сообщение об ошибке.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ShowError(string message)
        {
            // The caption is always "Ошибка" with the Hand icon and a single OK button.
            DevExpress.XtraEditors.XtraMessageBox.Show(message, "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Проверка ОС на соответствие минимальным требованиям; если требование не выполнено, включаются скины оформления.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CheckRequirements()
        {
            // The minimum is Windows Vista; Define() must run before IsAvailable is read, as it is
            // what sets the result.
            var minOSVersionRequirement = new InstInterface.Requirements.MinOSVersionRequirement { Version = InstInterface.Requirements.MinOSVersionRequirement.OSNamesEnum.WindowsVista };
            minOSVersionRequirement.Define();
            if (!minOSVersionRequirement.IsAvailable)
            {
                // Skins are switched on only when the requirement is not met; on Vista or later
                // the forms keep their default look. Form skins are enabled before the Office
                // skins are registered.
                DevExpress.Skins.SkinManager.EnableFormSkins();
                DevExpress.UserSkins.OfficeSkins.Register();
            }

            return;
        }

        /// <summary>
        /// <see cref="DevExpress.XtraEditors.XtraMessageBox.Show(string, string)" />
        /// </summary>
        /// <param name="msg">Сообщение для показа.</param>
        /// <param name="caption">Заголовок окна.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ShowMessage(string msg, string caption = null)
        {
            // A null caption falls back to "Ошибка", so a plain message without a caption is
            // titled as an error. An empty string is passed through unchanged.
            DevExpress.XtraEditors.XtraMessageBox.Show(msg, caption ?? "Ошибка");
            return;
        }

        /// <summary>
        /// <see cref="DevExpress.XtraEditors.XtraMessageBox.Show(string, string, MessageBoxButtons, MessageBoxIcon)" />
        /// </summary>
        /// <param name="msg">Сообщение для показа.</param>
        /// <param name="caption">Заголовок окна.</param>
        /// <param name="buttons">Набор кнопок.</param>
        /// <param name="icons">Иконки.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ShowMessage(string msg, string caption, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icons)
        {
            // Same null fallback for the caption; buttons and icon are passed through as given.
            DevExpress.XtraEditors.XtraMessageBox.Show(msg, caption ?? "Ошибка", buttons, icons);
            return;
        }
    }
}
