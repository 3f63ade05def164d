/*
 * Unlocks the Chilkat bundle once per process through a single lazily created instance; once
 * unlocked, later Unlock calls return early because the volatile flag is already set.
 */
namespace ChilkatUtils {
    using System;
    using System.Runtime.CompilerServices;

    public class ChilkatAuth
    {
        private const string UnlockCode = "CHILKAT_UNLOCK_CODE";

        private volatile bool unlocked;
        private static readonly Lazy<ChilkatAuth> instance = new Lazy<ChilkatAuth>(() => new ChilkatAuth());

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ChilkatAuth()
        {
        }

        public static ChilkatAuth Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return instance.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unlock()
        {
            if (this.unlocked)
            {
                return;
            }
            new Chilkat.Global().UnlockBundle(UnlockCode);
            // The flag is set only after UnlockBundle returns, so if that call throws, the next
            // Unlock call tries again.
            this.unlocked = true;
        }
    }
}
