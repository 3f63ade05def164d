/*
 * Decodes text by swapping one string fetched by integer id for another and then undoing URI
 * percent-escapes; the static helpers wrap the lookup, replace and unescape steps that Decode
 * chains.
 */
using HPRdO3bgbb0UMPEGIM;
using static baYcK620lCOxo6StSj.GMVItqZes1ROVbAcrA;
using static SFA47n7mOHMttugQAl.fR4veBQFl18lEsP55N;
using System;

using System.Runtime.CompilerServices;

namespace HPRdO3bgbb0UMPEGIM
{
    class UriDecoder : Uri
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        { RkDf2lwzfIV0B(); }
        /// <summary>
        /// Returns object, so ReplaceText's string casts throw InvalidCastException if the lookup
        /// yields a non-string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(System.Int32 id)
        { return bZKuTlfiuj(id); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Boolean AlwaysTrue()
        { return true; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Boolean AlwaysFalse()
        { return false; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object ReplaceText(System.Object text, System.Object oldValue, System.Object newValue)
        { return ((System.String)text).Replace((System.String)oldValue, (System.String)newValue); }
        /// <summary>
        /// Turns percent-escapes back into characters, e.g. "a%20b" becomes "a b".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Object UnescapeText(System.Object text)
        { return Uri.UnescapeDataString((System.String)text); }
        public UriDecoder(System.String uriString) : base(uriString) { }
        /// <summary>
        /// Replacement runs before unescaping, so escapes the substitution introduces also get
        /// decoded; the base Uri value is unused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.String Decode(System.String text)
        { return (System.String)UnescapeText(ReplaceText(text, GetString(142910), GetString(15620))); }
    }
}
