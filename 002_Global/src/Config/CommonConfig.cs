/*
 * Holds product and build metadata in one shared, mutable instance seeded with built-in defaults.
 * CommonConfigHelper can replace the whole instance from an environment variable, so a reference
 * taken earlier keeps the old values.
 */
using System;
using System.Globalization;

namespace Global.Config
{
    public class CommonConfig
    {
        public string ProductVersion { get; set; }
        public string ProductLocale { get; set; }
        public string ProductCulture { get; set; }
        public string ProductUICulture { get; set; }
        public string ProductName { get; set; }
        public string ProductVariant { get; set; }
        public string ProductSuffix { get; set; }
        public string Manufacturer { get; set; }
        public DateTime BuildDate { get; set; }
        public string BuildId { get; set; }

        /// <summary>
        /// ProductName is not set here, so it stays null until Instance is replaced. BuildDate is
        /// parsed with a fixed day-month-year format and the invariant culture, so it does not
        /// depend on the machine's culture.
        /// </summary>
        public static CommonConfig Instance = new CommonConfig
        {
            ProductCulture = "ru-RU",
            ProductUICulture = "ru",
            ProductLocale = "ru-RU",
            ProductVersion = "12.13.0",
            ProductVariant = "ZenvalorProxyChecker Demo",
            ProductSuffix = "",
            Manufacturer = "CyneRex",
            BuildId = "|15-07-2026 01-28",
            BuildDate = DateTime.ParseExact("15-07-2026", "dd-MM-yyyy", CultureInfo.InvariantCulture)
        };
    }
}
