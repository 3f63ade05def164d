namespace InstInterface
{
    /// <summary>
    /// Describes a program offered to run after setup; Checked decides whether it is started.
    /// </summary>
    public class RunAfterProcessDesc
    {
        public string Name { get; set; }
        /// <summary>
        /// путь к выполняемому файлу 
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// флаг, указывающий, нужно ли выполнять процесс
        /// </summary>

        public bool Checked { get; set; }
    }
}
