/*
 * Carries a parsed installer command and its optional argument from
 * InstallerService.ExecuteCommand to OnCommand handlers; both values are fixed at construction
 * because the setters are private.
 */
using System;


namespace SupportLib.Services
{
    public class ServiceCommandArgs: EventArgs
    {
        private InstallerServiceCommand _command;
        private string _argument;
        /// <summary>
        /// The argument is null when the pipe message did not carry exactly two tokens.
        /// </summary>
        public ServiceCommandArgs(InstallerServiceCommand command, string argument)
        {
            this.Command = command;
            this.Argument = argument;
        }

        /// <summary>
        /// Команда для выполнения.
        /// </summary>
        public InstallerServiceCommand Command
        {
            get { return _command; }
            private set { _command = value; }
        }

        /// <summary>
        /// Свойство для передачи дополнительных аргументов.
        /// </summary>
        public string Argument
        {
            get { return _argument; }
            private set { _argument = value; }
        }
    }
}
