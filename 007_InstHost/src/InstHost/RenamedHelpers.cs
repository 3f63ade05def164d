// The installer program's own helpers that Program.cs calls by their obfuscated names, joined to the
// readable classes that hold them (survey-inst §5): InstHost.Utils, the getter of the program's
// embedded resources and LzmaUtilities' decompressor.
using System.IO;
using System.Reflection;

namespace BDAF3ik6nmMsbZbens
{
    internal static class anR20mam2gqudeSkpi
    {
        internal static void ODaWPFu3f(string message)
        {
            InstHost.Utils.ShowError(message);
        }

        internal static void TelDvwyQs()
        {
            InstHost.Utils.CheckRequirements();
        }

        internal static System.Windows.Forms.Form Q82hxTAfH()
        {
            return InstHost.Utils.GetInstallerWizardForm();
        }
    }
}

namespace zD0pIOHT4iJMLX1DfU
{
    internal static class dQ1qspERsEmRhqpJr7
    {
        /// <summary>
        /// The bytes of the program's embedded resource of that name, or null when it has none.
        /// </summary>
        internal static object V2qdZN8Bd(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                if (stream == null)
                    return null;
                var data = new MemoryStream();
                stream.CopyTo(data);
                return data.ToArray();
            }
        }
    }
}

namespace TOI00bgbUAYwuMxnn3
{
    internal static class D7L2Ld3OTDKSYLlAaT
    {
        internal static object gbhEMBHQRm(byte[] data)
        {
            return LzmaUtilities.LzmaDecoderHelper.Decompress(data);
        }
    }
}
