// Stand-ins for the pieces the obfuscator put into the installer program, which can't be had: the
// runtime start-up call, and the decryptor of the program's hidden strings, which reads them from
// an encrypted table in the original image. The decryptor gives the id itself ("#6216"), no text
// (the strings are not decoded).
namespace GR50EODVpTkJtmc5mc
{
    internal static class QrerKrWjYQIwlBCSRJ
    {
        /// <summary>The obfuscator's runtime set-up; nothing is protected here, so nothing to set up.</summary>
        internal static void FwtDF6qzE5bBW()
        {
        }
    }
}

namespace xnpcBAZIEhNgwn85qU
{
    internal static class cwTEJL43sJZhfKxbu8
    {
        internal static string HoEO8fFZwp(int id)
        {
            return "#" + id;
        }
    }
}

// The same decryptor in the build that 005's LzmaUtilities comes from.
namespace jM37hCqOX9m8Nh9Qnf
{
    internal static class Yudhw4biXbegjf7rTW
    {
        internal static string ITA6ZVEH4W(int id)
        {
            return "#" + id;
        }
    }
}
