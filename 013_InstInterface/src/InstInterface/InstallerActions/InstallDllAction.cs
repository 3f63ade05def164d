/*
 * Runs four steps in sequence by adding them to a composite action, then executing it with this
 * action's product, processor and percent range. The first step writes the ArchiveResourceNgen
 * resource into a temp directory. The second extracts ArchiveResourceDll into a subfolder, and the
 * third starts the written file once per extracted file. The last step removes the temp directory
 * on a background thread, while Undo removes the same directory synchronously.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using InstResources;
namespace InstInterface.InstallerActions
{
	public class InstallDllAction : InstallerAction
	{
		private readonly CompositeAction actions;

		public string ArchiveResourceNgen;

		public string ArchiveResourceDll;

		public string TempNgenDir;

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Strings.Get(9504);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Do()
		{
			// Defaults to a folder under the user's temp path; both Undo and DeleteTempDir later
			// remove whatever directory this holds, recursively.
			if (string.IsNullOrEmpty(TempNgenDir))
			{
				TempNgenDir = Path.Combine(Path.GetTempPath(), Strings.Get(9546));
			}
			actions.Actions.Add(new CustomAction
			{
				CustomName = Strings.Get(9558),
				DoFunc = () =>
				{
					// A failure here is only logged and the step still returns true, so the
					// sequence goes on; the third step then returns false if the written file is
					// absent.
					try
					{
						byte[] resource = ResourcesProvider.GetResource(ArchiveResourceNgen);
						string path = string.Format(Strings.Get(9364), TempNgenDir, Strings.Get(9714));
						if (!Directory.Exists(TempNgenDir))
						{
							Directory.CreateDirectory(TempNgenDir);
						}
						File.WriteAllBytes(path, resource);
					}
					catch (Exception e)
					{
						string message = string.Format(Strings.Get(9734), e);
						Logger.WriteE(message);
					}
					return true;
				}
			});
			// Extracts into TempNgenDir combined with the resource name, which is the same folder
			// the next step scans.
			actions.Actions.Add(new ExtractFilesAction
			{
				ArchiveResource = ArchiveResourceDll, 
				Overwrite = true, 
				TargetDir = Path.Combine(TempNgenDir, ArchiveResourceDll)
			});
			actions.Actions.Add(new CustomAction
			{
				CustomName = Strings.Get(9594),
				DoFunc = () =>
				{
					string text = Path.Combine(TempNgenDir, ArchiveResourceDll);
					// Returns false, failing the sequence, when either the extracted folder or the
					// written file is missing; a failure on one file is only logged and the loop
					// moves on.
					if (Directory.Exists(text))
					{
						string text2 = Path.Combine(TempNgenDir, Strings.Get(9714));
						if (File.Exists(text2))
						{
							string[] files = Directory.GetFiles(text);
							for (int i = 0; i < files.Length; i++)
							{
								string text3 = files[i];
								try
								{
									ProcessStartInfo startInfo = new ProcessStartInfo
									{
										FileName = text2, 
										Arguments = string.Format(Strings.Get(9788), text3), 
										CreateNoWindow = true, 
										UseShellExecute = false, 
										RedirectStandardOutput = true
									};
									Process process = new Process
									{
										StartInfo = startInfo
									};
									// Every file reports progress at StartPercent, so the reported
									// percentage does not advance across files.
									if (Processor != null)
									{
										Processor.ReportProgress(string.Format(Strings.Get(9818), Path.GetFileName(text3)), StartPercent, false);
									}
									process.Start();
									// Reading all output first keeps the child from blocking on a
									// full pipe while this thread waits for it to exit.
									string output = process.StandardOutput.ReadToEnd();
									process.WaitForExit();
									if (process.ExitCode != 0)
									{
										// Output is drained before waiting and used after a non-zero exit, for the log.
										string message = string.Format(Strings.Get(9858), text3, output);
										Logger.WriteE(message);
									}
								}
								catch (Exception ex)
								{
									Logger.WriteE(string.Format(Strings.Get(9858), text3, ex));
								}
							}
							return true;
						}
					}
					return false;
				}
			});
			actions.Actions.Add(new CustomAction
			{
				CustomName = Strings.Get(9624),
				DoFunc = () =>
				{
					// The step returns before deletion finishes, and any deletion error is
					// swallowed inside DeleteTempDir.
					new Thread(new ThreadStart(DeleteTempDir)).Start();
					return true;
				}
			});
			actions.Product = Product;
			actions.Processor = Processor;
			actions.StartPercent = StartPercent;
			actions.EndPercent = EndPercent;
			return actions.Do();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Undo()
		{
			try
			{
				if (Directory.Exists(TempNgenDir))
				{
					Directory.Delete(TempNgenDir, true);
				}
			}
			catch
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeleteTempDir()
		{
			try
			{
				if (Directory.Exists(TempNgenDir))
				{
					Directory.Delete(TempNgenDir, true);
				}
			}
			catch
			{
			}
		}
	}
}
