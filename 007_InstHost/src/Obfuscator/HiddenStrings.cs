// Stand-ins for the installer program's other tables of hidden strings: StringTable, read by id,
// gives "#<id>" as the decryptor does; LocalString, read by obfuscated names, gives the name. No
// text (the strings are not decoded).
namespace InstHost
{
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(id);
        }
    }

    internal static class LocalString
    {
        internal static string asdZx09QWEcxQ09587
        {
            get { return "asdZx09QWEcxQ09587"; }
        }

        internal static string asdZx01AQVCcxgAE74zZx1
        {
            get { return "asdZx01AQVCcxgAE74zZx1"; }
        }

        internal static string asdZx01AQVCcxgAE74zZx2
        {
            get { return "asdZx01AQVCcxgAE74zZx2"; }
        }

        internal static string asdzxPP098998anm
        {
            get { return "asdzxPP098998anm"; }
        }

        internal static string asdzxPP098990xcv
        {
            get { return "asdzxPP098990xcv"; }
        }
    }
}
