namespace ProxyChecker2.Managers {
    /// <summary>
    /// Сервич отвечающий за поток загрузки прокси
    /// </summary>
    public class ResourceThreadManager : CyneRex.StreamManager.StreamManager {
        /// <summary>
        /// Adds nothing to the base stream manager; the class exists so the rest of the program can
        /// name this type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ResourceThreadManager() {
        }
    }
}
