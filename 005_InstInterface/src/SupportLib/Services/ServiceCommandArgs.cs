/*
 * Carries the parsed command and its optional raw argument, both fixed at construction, to
 * OnCommand subscribers.
 */
namespace SupportLib.Services;

using System;

   public class ServiceCommandArgs : EventArgs
   {
      public ServiceCommandArgs(InstallerServiceCommand command, string argument)
      {
         Command = command;
         Argument = argument;
      }

      public InstallerServiceCommand Command { get; private set; }

      public string Argument { get; private set; }
   }
