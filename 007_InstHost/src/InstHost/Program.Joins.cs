namespace InstHost
{
    public static partial class Program
    {
        /// <summary>
        /// The wizard's call that closes the start-up splash once the product is loaded (.7's
        /// InvokeProgramHandler), joined to CloseSplash.
        /// </summary>
        internal static void CtfwHGFLcL()
        {
            CloseSplash();
        }
    }
}
