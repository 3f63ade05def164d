using System;
using System.Drawing;
using System.Management;

namespace InstInterface
{
    /// <summary>
    /// Описание продукта
    /// </summary>
    [Serializable]
    public class ProductDescription
    {
        /// <summary>
        /// Имя производителя
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// Имя продукта
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ID типа продукта
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// Иконка продукта
        /// </summary>
        public Image Icon { get; set; }
        /// <summary>
        /// Имя иконки для деинсталляции
        /// </summary>
        public string UninstallIconName { get; set; }
        /// <summary>
        /// Версия
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Дата создания продукта
        /// </summary>
        public DateTime BuildDate { get; set; }
        /// <summary>
        /// Номер сборки
        /// </summary>
        public string BuildId { get; set; }
        /// <summary>
        /// Тип продукта
        /// </summary>
        public ProductTypeEnum ProductType { get; set; }
        /// <summary>
        /// Асинхронный продукт
        /// </summary>
        public bool IsOnline { get; set; }
        /// <summary>
        /// Локаль
        /// </summary>
        public string Locale { get; set; }
        /// <summary>
        /// Ссылка для получения помощи
        /// </summary>
        public string HelpLink { get; set; }
        /// <summary>
        /// Информация о продукте
        /// </summary>
        public string URLInfoAbout { get; set; }
        /// <summary>
        /// Информация о поступлении обновлений для этого продукта
        /// </summary>
        public string URLUpdateInfo { get; set; }
        /// <summary>
        /// Папка установки
        /// </summary>
        public string InstallDir { get; set; }
        /// <summary>
        /// Путь в реестре
        /// </summary>
        public string RegistryPath { get; set; }
        /// <summary>
        /// Старый стиль установки продукта
        /// </summary>
        public bool OldInstallStyle { get; set; }
        /// <summary>
        /// Полный размер установленного продукта в байтах
        /// </summary>
        public long ProductSize { get; set; }

        /// <summary>
        /// Вывод приветственной строки
        /// </summary>
        public override string ToString()
        {
            // Example: Name "X", Locale null, Version "1.2" gives "Product: X(--) v.1.2"; a null
            // Name or Version prints as empty text.
            return String.Format("Product: {0}({1}) v.{2}", Name, Locale ?? "--", Version);
        }
    }
}
