/*
 * Runs a single-instance named-pipe server that turns comma-separated text from a client into
 * installer commands. Init starts a thread in Run, which serves one client at a time, answers
 * "Status" from ExecutedCommand and hands any other text to ExecuteCommand. ExecuteCommand parses
 * the name on its own thread, stores it in ExecutedCommand and raises the static OnCommand event.
 * Close only sets a flag that Run checks between connections.
 */
namespace SupportLib.Services;

using System;
using System.Runtime.InteropServices;

using System.Text;
using System.Threading;
using InstInterface;

   public class InstallerService
   {
      /// <summary>
      /// Shared by Close and the pipe thread; Run resets it to false after creating the pipe, so a
      /// Close made before that is lost.
      /// </summary>
      private static bool isThreadClosed;

      private static InstallerService instance;

      private static event EventHandler<ServiceCommandArgs> onCommand;

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern IntPtr CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, IntPtr securityAttributes);

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern bool ConnectNamedPipe(IntPtr pipe, IntPtr overlapped);

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern bool ReadFile(IntPtr file, byte[] buffer, uint numberOfBytesToRead, ref uint numberOfBytesRead, IntPtr overlapped);

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern bool WriteFile(IntPtr file, byte[] buffer, uint numberOfBytesToWrite, ref uint numberOfBytesWritten, IntPtr overlapped);

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern bool FlushFileBuffers(IntPtr file);

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern bool DisconnectNamedPipe(IntPtr pipe);

      [DllImport("kernel32.dll", SetLastError = true)]
      private static extern uint GetLastError();

      /// <summary>
      /// Run replies "Busy" to "Status" while this holds anything other than None.
      /// </summary>
      public InstallerServiceCommand ExecutedCommand { get; set; }

      public bool LicenseReceived { get; set; }

      public static event EventHandler<ServiceCommandArgs> OnCommand
      {
         add { onCommand += value; }
         remove { onCommand -= value; }
      }

      private void RaiseOnCommand(ServiceCommandArgs commandArgs)
      {
         // Copying the delegate first keeps a concurrent unsubscribe from emptying it between
         // check and call; handlers run on the worker thread started by ExecuteCommand.
         EventHandler<ServiceCommandArgs> handler = onCommand;
         if (handler != null)
         {
            handler(this, commandArgs);
         }
      }

      private InstallerService()
      {
         ExecutedCommand = InstallerServiceCommand.None;
         LicenseReceived = false;
      }

      /// <summary>
      /// Instance.
      /// </summary>
      public static InstallerService Instance
      {
         get
         {
            return instance ?? (instance = new InstallerService());
         }
      }

      /// <summary>
      /// Initialize service for listening commands.
      /// </summary>
      public void Init()
      {
         // The thread is not marked as background, so it keeps the process alive until Run
         // returns.
         new Thread(new ThreadStart(Run)).Start();
      }

      /// <summary>
      /// Close service.
      /// </summary>
      public void Close()
      {
         isThreadClosed = true;
      }

      /// <summary>
      /// Execute installer command.
      /// </summary>
      public void ExecuteCommand(string command, string argument = null)
      {
         try
         {
            // Parsing and the event run on a separate thread so the pipe loop can reply without
            // waiting for handlers.
            new Thread(() =>
            {
               InstallerServiceCommand value;
               if (!TryParseCommand(command, true, out value))
               {
                  Logger.WriteE(string.Format("InstallerService.UnknownCommand - {0}", command));
                  return;
               }
               ExecutedCommand = value;
               RaiseOnCommand(new ServiceCommandArgs(value, argument));
            }).Start();
         }
         catch (Exception ex)
         {
            Logger.WriteE(string.Format("InstallerService.ExecuteCommand({0}) - {1}", command, ex));
         }
      }

      private bool TryParseCommand(string str, bool ignoreCase, out InstallerServiceCommand value)
      {
         // Enum.Parse also accepts numeric strings; any failure, including a null str, returns
         // false with value left at Next.
         value = InstallerServiceCommand.Next;
         bool result;
         try
         {
            value = (InstallerServiceCommand)Enum.Parse(typeof(InstallerServiceCommand), str, ignoreCase);
            result = true;
         }
         catch (Exception)
         {
            result = false;
         }
         return result;
      }

      private static void Run()
      {
         try
         {
            byte[] buffer = new byte[1024];
            // One instance (maxInstances 1) in blocking byte mode, so only one client is served at
            // a time.
            IntPtr pipe = CreateNamedPipe("\\\\.\\pipe\\360529F6-98BD-473D-86E9-573FAAD95AAC", 3u, 0u, 1u, 16384u, 16384u, 0u, IntPtr.Zero);
            isThreadClosed = false;
            // A failed CreateNamedPipe skips the loop; the flag is checked only before each
            // connection, so Close takes effect after the current client leaves.
            while (pipe != IntPtr.Zero && pipe != new IntPtr(-1) && !isThreadClosed)
            {
               // Error 535 means the client connected before this call and counts as success; any
               // other failure, such as a pipe still held by a departed client, disconnects it and
               // waits again.
               if (!ConnectNamedPipe(pipe, IntPtr.Zero) && GetLastError() != 535u)
               {
                  DisconnectNamedPipe(pipe);
                  continue;
               }

               uint bytesRead = 0u;
               // ReadFile returns false once the client closes, which ends this loop; each
               // successful read is parsed as one message, so text over 1024 bytes arrives in
               // pieces.
               while (ReadFile(pipe, buffer, (uint)buffer.Length, ref bytesRead, IntPtr.Zero))
               {
                  string text = Encoding.Default.GetString(buffer, 0, (int)bytesRead);
                  // "Cmd,abc" gives command "Cmd" and argument "abc"; "A,b,c" has three parts, so
                  // argument stays null.
                  string[] array = text.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                  if (array.Length == 0)
                  {
                     Logger.WriteW(string.Format("InstallerService.CommandText - {0}", text));
                     continue;
                  }

                  string command = array[0];
                  string argument = null;
                  if (array.Length == 2)
                  {
                     argument = array[1];
                  }
                  Logger.Write(string.Format("InstallerService.Command - {0}", command), Logger.MessageStatus.Debug);

                  // Matched case-sensitively and answered directly, so it never reaches
                  // ExecuteCommand.
                  if (command == "Status")
                  {
                     string response = "Ready";
                     if (Instance.ExecutedCommand != InstallerServiceCommand.None)
                     {
                        response = "Busy";
                        Logger.Write(string.Format("InstallerService.Instance.ExecutedCommand - {0}", Instance.ExecutedCommand), Logger.MessageStatus.Debug);
                     }
                     SendMessage(pipe, response);
                  }
                  else
                  {
                     Instance.ExecuteCommand(command, argument);
                     Logger.Write(string.Format("InstallerService.ExecuteCommand - {0}", command), Logger.MessageStatus.Debug);
                     // Sent before the command is parsed, so an unknown command gets this reply
                     // too.
                     SendMessage(pipe, "Ready");
                  }
               }
            }
            if (pipe != IntPtr.Zero)
            {
               DisconnectNamedPipe(pipe);
            }
         }
         catch (Exception ex)
         {
            Logger.WriteE(string.Format("ERROR - {0}", ex));
         }
      }

      private static void SendMessage(IntPtr pHandle, string message)
      {
         uint bytesWritten = 0u;
         // Same Encoding.Default that Run decodes with, and no terminator is added.
         byte[] value = Encoding.Default.GetBytes(string.Format("{0}", message).ToCharArray());
         if (!WriteFile(pHandle, value, (uint)value.Length, ref bytesWritten, IntPtr.Zero))
         {
            uint writeError = GetLastError();
            // Error 997 is skipped; other write and flush errors are only logged as warnings,
            // never thrown.
            if (writeError != 997u)
            {
               Logger.WriteW(string.Format("InstallerService.WriteFile - Error {0}", writeError));
            }
         }
         if (!FlushFileBuffers(pHandle))
         {
            uint lastError = GetLastError();
            if (lastError != 997u)
            {
               Logger.WriteW(string.Format("InstallerService.FlushFileBuffers - Error {0}", lastError));
            }
         }
      }
   }
