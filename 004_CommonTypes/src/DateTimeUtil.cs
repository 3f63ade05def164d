using System;

namespace CommonTypes
{
    /// <summary>
    /// Times kept as whole seconds since 1970-01-01 (local time), so that a timeout in seconds can
    /// be added to them; 0 means "never".
    /// </summary>
    public static class DateTimeUtil
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public static ulong ConvertToUint64(DateTime dateTime)
        {
            return (ulong) (dateTime - Epoch).TotalSeconds;
        }

        public static DateTime ConvertToDateTime(ulong seconds)
        {
            return Epoch.AddSeconds(seconds);
        }
    }
}
