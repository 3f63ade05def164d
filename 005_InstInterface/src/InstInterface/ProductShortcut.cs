using System.Collections.Generic;
using InstInterface.InstallerActions;

namespace InstInterface
{
    /// <summary>
    /// Ярлык продукта
    /// </summary>
    public class ProductShortcut
    {
        /// <summary>
        /// Имя ярлыка без расширения
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Путь к файлу на который ссылается ярлык
        /// </summary>
        public string TargetPath { get; set; }
        /// <summary>
        /// Путь к иконке в формате ...\file.ico, C:\file.ico,0 и т.д
        /// </summary>
        public string IconLocation { get; set; }
        /// <summary>
        /// Расположение ярлыка
        /// </summary>
        public ShortcutDestinationEnum Destination { get; set; }

        /// <summary>
        /// Создает ярлыки для продукта
        /// </summary>
        /// <param name="instruction">Инструкция по установке</param>
        /// <param name="processor">Обработчик инструкции</param>
        /// <param name="shortcuts">Список ярлыков для создания</param>
        public static void CreateShortcuts(IProductInstallInstruction instruction, IProductInstallInstructionProcessor processor, List<ProductShortcut> shortcuts)
        {
            // The registration step receives the same FileList object that the creation step
            // fills, so it must run after creation succeeds.
            CreateShortcutsAction createShortcut = new CreateShortcutsAction { Product = instruction, Processor = processor, ShortcutsForCreate = shortcuts };
            RegisterFilesAction registerShortcut = new RegisterFilesAction { Product = instruction, Processor = processor, FileList = createShortcut.FileList };

            // On a creation failure only the creation step is undone; registration has not been
            // attempted.
            if (!createShortcut.Do())
            {
                createShortcut.Undo();
                return;
            }

            // When registration fails, both steps are rolled back in reverse order: registration
            // first, then the created shortcuts.
            if (!registerShortcut.Do())
            {
                registerShortcut.Undo();
                createShortcut.Undo();
            }
        }
    }
}
