// Stand-in for the commercial Chilkat .NET library: its Global class, whose unlock call the main
// program makes (Utils/ChilkatAuth.cs). It makes no key and unlocks nothing.
namespace Chilkat
{
    public class Global
    {
        public string LastErrorText { get; private set; } = string.Empty;

        /// <summary>
        /// Always fails: the stand-in has no licence to unlock. Http works without it.
        /// </summary>
        public bool UnlockBundle(string unlockCode)
        {
            LastErrorText = "UnlockBundle: this stand-in unlocks nothing.";
            return false;
        }
    }
}
