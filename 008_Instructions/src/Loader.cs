namespace Instructions
{
    // Класс (обертка) необходимо для исправления проблемы с кэшированием Instructions.dll студией
    public class Loader
    {
        /// <summary>
        /// Returns the type of this assembly's own class, so a caller can reach the assembly
        /// through it.
        /// </summary>
        public static System.Type Init()
        {
            return new Loader().GetType();
        }
    }
}
