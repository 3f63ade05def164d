/*
 * Measures how the machine's external TCP connections are shared among processes and how many
 * channels stay free for proxy checking. The counters read the system TCP table through
 * IpHelperWrapper, and Update groups the filtered rows into State.Values. StartCheckChannel runs
 * ChannelTest on a worker thread, which shows a progress dialog and launches ChannelTester.exe
 * over a WCF named pipe. The test stores the measured capacity in MaxProxyCheckValue and signals
 * completion through WorkingState and _isChannelTestFinish. Save and Load keep State in a text
 * file with one value per line.
 */
namespace ProxyChecker2.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows.Forms;
	using CommonTypes;
	using Design.Diagram;
	using Design.Dialogs;
	using Global.TcpHelper;
	using Global.WcfHelpers;
	using Global.ZenvalorExtensions;
	using Managers;
	using NLog;

	public class ConnectionChecker
	{
		public ChannelState State => _channelState;

		/// <summary>
		/// True while a channel test runs, and also whenever IncludeSettings(true) has set the
		/// emulation flag.
		/// </summary>
		public bool IsWorking => _emulateTest || State.WorkingState == ChannelWorkingState.Work;

		public bool IsFinished => State.WorkingState == ChannelWorkingState.Finish;

		private readonly ChannelState _channelState = new ChannelState();

		private bool _emulateTest;
		/// <summary>
		/// Set in ChannelTest's finally block and cleared by JoinCheckChannel, so each finished
		/// test is reported once.
		/// </summary>
		private bool _isChannelTestFinish;
		private ProgressDialog _progressDialog; 
		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		public ConnectionChecker()
		{
			Default();
		}

		public void IncludeSettings(bool item)
		{
			_emulateTest = item;
		}

		/// <summary>
		/// Entries are unique by Name: a duplicate returns false and leaves the list unchanged.
		/// </summary>
		public bool Add(ProcessConnections value)
		{
			lock (State)
			{
				if (State.Values.FindIndex(p => p.Name == value.Name) >= 0)
					return false;
				State.Values.Add(value);
				return true;
			}
		}

		public bool Remove(ProcessConnections value)
		{
			lock (State)
			{
				var index = State.Values.FindIndex(p => p.Name == value.Name);
				if (index >= 0)
				{
					State.Values.RemoveAt(index);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Rows are not filtered by IsCorrectTcpConn here, so local and closing connections count
		/// too. Errors are logged, and the count reached so far is returned.
		/// </summary>
		public int GetCountByProcName(string procName)
		{
			var resultCount = 0;
			try
			{
				var procs = Process.GetProcessesByName(procName);
				var tcp = IpHelperWrapper.GetExtendedTcpTable(true);
				var enumerator1 = tcp.Rows.GetEnumerator();
				while (enumerator1.MoveNext())
				{
					var row = enumerator1.Current;
					if (row != null)
						resultCount += procs.Count(process => enumerator1.Current.ProcessId == process.Id);
				}
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_connectioncheckergetcoun, ex.Message, ex.StackTrace);
			}
			return resultCount;
		}

		/// <summary>
		/// Unlike the other counters this method has no catch, so failures reach the caller;
		/// ChannelTest calls it inside its try.
		/// </summary>
		public int GetCountAll()
		{
			var tcp = IpHelperWrapper.GetExtendedTcpTable(true);
			var enumerator1 = tcp.Rows.GetEnumerator();
			var resultCount = 0;
			while (enumerator1.MoveNext())
			{
				var row = enumerator1.Current;
				if (row != null && IsCorrectTcpConn(row))
					resultCount++;
			}
			return resultCount;
		}

		public int GetCountOther()
		{
			var resultCount = 0;
			try
			{
				var tcp = IpHelperWrapper.GetExtendedTcpTable(true);
				var enumerator1 = tcp.Rows.GetEnumerator();
				// Values is reset to the defaults first, so only the ProxyChecker family's process
				// names count as known.
				State.Values = DefaultList();
				while (enumerator1.MoveNext())
				{
					var row = enumerator1.Current;
					if (row == null)
						continue;
					if (!IsCorrectTcpConn(row))
						continue;
					// GetProcessById throws when the process has exited; any exception ends the
					// scan, and the count so far is returned.
					var procName = Process.GetProcessById(row.ProcessId).ProcessName;
					var knownProc = State.Values.Any(process => process.ProcessNames.Contains(procName));
					if (!knownProc)
						resultCount++;
				}
			}
			catch (Exception ex)
			{
				_log.Debug(ex, "Error in ConnectionChecker.GetCountOther");
			}
			return resultCount;
		}

		/// <summary>
		/// Returns the distinct owner names of all TCP rows in first-seen order, with no state or
		/// address filter.
		/// </summary>
		public static List<string> GetProcNamesAll()
		{
			var list = new List<string>();
			try
			{
				var tcp = IpHelperWrapper.GetExtendedTcpTable(true);
				var enumerator1 = tcp.Rows.GetEnumerator();
				while (enumerator1.MoveNext())
				{
					var row = enumerator1.Current;
					if (row == null)
						continue;
					var procName = Process.GetProcessById(row.ProcessId).ProcessName;
					if (!list.Contains(procName))
						list.Add(procName);
				}
			}
			catch (Exception ex)
			{
				_log.Debug(ex, "Error in ConnectionChecker.GetProcNamesAll");
			}
			return list;
		}

		/// <summary>
		/// Tallies external connections per process id, resets State to the defaults, then hands
		/// each process's count to a known entry, a new entry or Other, and sets Free.
		/// </summary>
		public void Update()
		{
			try
			{
				var numberOfKnownConnections = 0;
				var numberOfAllConnections = 0;;
				var tcp = IpHelperWrapper.GetExtendedTcpTable(true);
				var enumerator1 = tcp.Rows.GetEnumerator();
				var list = new List<SimpleProcessConnections>();
				while (enumerator1.MoveNext())
				{
					var row = enumerator1.Current;
					if (row == null || !IsCorrectTcpConn(row))
						continue;
					numberOfAllConnections++;
					// FindIndex returns -1 when the id is absent, and ~(-1) is 0, so each new
					// process is inserted at the front, where list[id] then finds it.
					var id = list.FindIndex(p => p.ProcessId == row.ProcessId);
					if (id < 0)
					{
						id = ~id;
						list.Insert(id, new SimpleProcessConnections
						{
							CountConnections = 0,
							ProcessId = row.ProcessId,
						});
					}
					list[id].CountConnections++;
				}
				Default();
				var hash = State.Hash;
				var offset = State.Offset;
				foreach (var proc in list)
				{
					// For a process listed in State.Hash, the first Offset value at or above its
					// position picks the Values entry at that index. For example, Offset [2, 5]
					// and position 3 select Values[1].
					var procIndex = hash.FindIndex(p => p == proc.ProcessId);
					if (procIndex >= 0)
					{
						var i = 0;
						for (; i < offset.Count; i++)
							if (offset[i] >= procIndex)
								break;
						if (offset[i] >= procIndex)
						{
							State.Values[i].CountConnections += proc.CountConnections;
							numberOfKnownConnections += proc.CountConnections;
						}
					}
					else
					{
						// Unlisted processes need more than a tenth of all counted connections:
						// with 50 in total, a process with 5 is skipped and one with 6 is kept.
						if (proc.CountConnections <= numberOfAllConnections / 10)
							continue;
						var procName = Process.GetProcessById(proc.ProcessId).ProcessName;
						// A process is skipped if any entry already lists its name; otherwise it
						// gets its own entry named after it.
						var ethDefined = State.Values.SelectMany(value => value.ProcessNames).Any(processName => processName == procName);
						if (ethDefined)
							continue;
						var newProc = new ProcessConnections
						{
							CountConnections = proc.CountConnections,
							Name = procName
						};
						newProc.ProcessNames.Add(newProc.Name);
						State.Values.Add(newProc);
						numberOfKnownConnections += proc.CountConnections;
					}
				}

				// Other takes every connection not assigned above, including skipped small
				// processes, and never goes below zero.
				var indexOther = State.Values.FindIndex(p => p.Name == "Other");
				if (indexOther >= 0)
				{
					if (numberOfAllConnections >= numberOfKnownConnections)
					{
						State.Values[indexOther].CountConnections = numberOfAllConnections - numberOfKnownConnections;
					}
					else
					{
						State.Values[indexOther].CountConnections = 0;
					}
				}
				var indexFree = State.Values.FindIndex(p => p.Name == "Free");
				if (indexFree >= 0)
				{
					// Free is the remaining capacity: with a limit of 200 and 150 connections it
					// is 50. Each update also logs a timestamp as normal or overflow.
					if (numberOfAllConnections <= GlobalManager.PCSettings.MaxProxyCheckValue)
					{
						State.Values[indexFree].CountConnections = GlobalManager.PCSettings.MaxProxyCheckValue - numberOfAllConnections;
						State.Overflow.NormalTime.Add(DateTime.Now);
					}
					else
					{
						State.Values[indexFree].CountConnections = 0;
						State.Overflow.OverflowTime.Add(DateTime.Now);
					}
				}
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_connectioncheckerupdate_, ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// WorkingState is set to Work before the thread starts, so IsWorking is already true when
		/// this method returns.
		/// </summary>
		public void StartCheckChannel(string address)
		{
			State.Address = address;
			State.WorkingState = ChannelWorkingState.Work;
			var thread = new System.Threading.Thread(ChannelTest);
			thread.Start(State);
		}

		/// <summary>
		/// Callers poll this method: it returns true once after a test finishes and clears the
		/// flag, and returns false otherwise.
		/// </summary>
		public bool JoinCheckChannel()
		{
			if (!_isChannelTestFinish)
				return false;
			_isChannelTestFinish = false;
			return true;
		}

		/// <summary>
		/// The file holds the address, all and free channels, the state number and the entry count,
		/// then each entry's name, count, name count and names. Load reads them back in the same
		/// order.
		/// </summary>
		public void Save(string path)
		{
			try
			{
				using (var writer = new System.IO.StreamWriter(path, false))
				{
					writer.WriteLine(State.Address);
					writer.WriteLine(State.AllChannels);
					writer.WriteLine(State.FreeChannels);
					writer.WriteLine((int)State.WorkingState);
					if (State.Values != null)
					{
						writer.WriteLine(State.Values.Count);
						foreach (var proc in State.Values)
						{
							writer.WriteLine(proc.Name);
							writer.WriteLine(proc.CountConnections);
							writer.WriteLine(proc.ProcessNames.Count);
							foreach (var procName in proc.ProcessNames)
								writer.WriteLine(procName);
						}
					}
				}
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_connectioncheckersave_со, ex.Message, ex.StackTrace);
			}
		}

		public void Load(string path)
		{
			if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
				return;
			 
			try
			{
				using (var reader = new System.IO.StreamReader(path))
				{					
					State.Address = reader.ReadLine();
					State.AllChannels = int.Parse(reader.ReadLine() ?? "0");
					State.FreeChannels = int.Parse(reader.ReadLine() ?? "0");
					State.WorkingState = (ChannelWorkingState)int.Parse(reader.ReadLine() ?? "0");
					// A saved running test is restored as NotWork, because no test thread exists
					// after loading.
					if (State.WorkingState == ChannelWorkingState.Work)
						State.WorkingState = ChannelWorkingState.NotWork;
					var countProc = int.Parse(reader.ReadLine() ?? "0");
					for (var i = 0; i < countProc; i++)
					{
						var procName = new ProcessConnections
						{
							Name = reader.ReadLine(),
							CountConnections = int.Parse(reader.ReadLine() ?? "0")
						};
						var countProcName = int.Parse(reader.ReadLine() ?? "0");
						for (var j = 0; j < countProcName; j++)
						{
							var name = reader.ReadLine();
							procName.ProcessNames.Add(name);
						}
						// Values is not cleared first, so a loaded name that already exists, such
						// as Other, keeps the current entry, and the saved one is dropped.
						Add(procName);
					}
				}				
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_connectioncheckerload_со, ex.Message, ex.StackTrace);
			}
		}

		private bool IsCorrectTcpConn(TcpRow row)
		{
			if (row.State == System.Net.NetworkInformation.TcpState.Closed ||
				row.State == System.Net.NetworkInformation.TcpState.Closing ||
				row.State == System.Net.NetworkInformation.TcpState.Unknown ||
				row.State == System.Net.NetworkInformation.TcpState.TimeWait ||
				row.State == System.Net.NetworkInformation.TcpState.LastAck ||
				row.State == System.Net.NetworkInformation.TcpState.FinWait2 ||
				row.State == System.Net.NetworkInformation.TcpState.FinWait1)
			{
				return false;
			}
			var addrBytes = row.RemoteEndPoint.Address.GetAddressBytes();
			if (addrBytes[0] == 127)
				return false;
			if (addrBytes[0] == 10)
				return false;
			if (addrBytes[0] == 172 && (addrBytes[1] >= 16 && addrBytes[1] <= 31))
				return false;
			if (addrBytes[0] == 192 && addrBytes[1] == 168)
				return false;
			return addrBytes[0] != 0;
		}

		private void Default()
		{
			State.Values = DefaultList();
			State.FreeChannels = 0;
			State.AllChannels = 200;
		}

		/// <summary>
		/// Runs on its own thread: it disposes any open diagram and centres the dialog in the
		/// primary screen's working area. It then shows the dialog modally on the main form, and
		/// the diagram afterwards.
		/// </summary>
		private void StartBar()
		{
			if (DiagramForm.Form != null)
				DiagramForm.Form.InvokeSelf(() => DiagramForm.Form.Dispose());
			_progressDialog = new ProgressDialog();
			var X = Screen.PrimaryScreen.WorkingArea.Location.X + (Screen.PrimaryScreen.WorkingArea.Size.Width - _progressDialog.Size.Width) / 2;
			var Y = Screen.PrimaryScreen.WorkingArea.Location.Y + (Screen.PrimaryScreen.WorkingArea.Size.Height - _progressDialog.Size.Height) / 2;
			_progressDialog.Location = new System.Drawing.Point(X, Y);
			_progressDialog.Percent = 0;
			// After a first 15 s wait, percent rises every 15 s, checking for Finish between 5 s
			// sleeps. Steps are 35, 15, then 7 three times, then 5, capped at 99: 35, 50, 57, 64,
			// 71, 76 and so on.
			var thread = new System.Threading.Thread(() =>
			{
				System.Threading.Thread.Sleep(15000);
				var percent = 0;
				var step = 35;
				var repeat = 0;
				while (State.WorkingState != ChannelWorkingState.Finish)
				{
					System.Threading.Thread.Sleep(5000);
					if (State.WorkingState == ChannelWorkingState.Finish)
						break;
					System.Threading.Thread.Sleep(5000);
					if (State.WorkingState == ChannelWorkingState.Finish)
						break;
					System.Threading.Thread.Sleep(5000);
					percent += Math.Min(step, 99 - percent);
					switch (step)
					{
						case 15: step = 7; break;
						case 7: repeat++; if (repeat == 3) { repeat = 0; step = 5; }; break;
						default: step = step == 35 ? 15 : 5; break;
					}
					ShowTestingProgress(percent);
				}
				ShowTestingProgress(100);
				System.Threading.Thread.Sleep(100);
				ShowTestingProgress(100, true);
			});
			thread.Start();
			ProxyChecker2Component.MainForm.InvokeSelf(() => _progressDialog.ShowDialog(ProxyChecker2Component.MainForm));
			ProxyChecker2Component.MainForm.InvokeSelf(() => DiagramForm.ShowForm());
		}

		private void ShowTestingProgress(int percent, bool isDone = false)
		{
			_progressDialog.InvokeSelf(() =>
			{
				if (!isDone)
				{
					_progressDialog.Percent = percent;
				}
				else
				{
					_progressDialog.Close();
				}
			});
		}

		private void ChannelTest(object state)
		{
			_isChannelTestFinish = false;
			var thread = new System.Threading.Thread(StartBar);
			thread.Start();
			System.Threading.Thread.Sleep(10000);
			try
			{
				State.AllChannels = GetCountAll();
				if (!(state is ChannelState channelState))
					return;
				// The same hash goes into the child's arguments and into the pipe address, so both
				// sides name the same endpoint.
				var hash = DateTime.Now.GetHashCode();
				const string programmType = "PC_";
				var file = $@"{Application.StartupPath}\ServiceProcesses\ChannelTester.exe";
				var processStartInfo = new ProcessStartInfo(file, $"{hash} {Process.GetCurrentProcess().Id} -sp \"" + Global.SettingsManager.SettingsLocationManager.Instance.BaseLocation + '\"');
				var channelInfo = new ChannelInfo
				{
					EndPointAdress = $"net.pipe://localhost/CT{hash}/{programmType}Worker{hash}",
					ConnectTriesCount = 3,
					CloseTimeout = new TimeSpan(0, 20, 0),
					ReceiveTimeout = new TimeSpan(0, 20, 0),
					SendTimeout = new TimeSpan(0, 20, 0)
				};
				var procInfo = new ProcessInfo
				{
					ProcessStartInfo = processStartInfo,
					StartProcessCount = 3,
					RestartProcessCount = 3,
					Priority = ProcessPriorityClass.BelowNormal,
					SearchByName = false
				};
				// Up to 3 start and connect tries are made, with 20-minute timeouts. Capacity
				// becomes the current external connections plus the reported free channels; for
				// example, 40 plus 160 gives 200.
				if (WcfHelper.RunAndConnectService<IChannelTester>(out var process, procInfo, out var service, channelInfo))
				{
					CommonTypes.JobObjects.ChildProcessJob.Instance.Assign(process);
					service.Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
					var returnedState = service.Service.GetChannelState(channelState.Address);
					State.FreeChannels = returnedState.FreeChannels;
					State.AllChannels += returnedState.FreeChannels;
					GlobalManager.PCSettings.MaxProxyCheckValue = State.AllChannels;
				}
				else
					throw new Exception($"Could not start process {file} and connect service.");
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_connectioncheckerchannel, ex.Message, ex.StackTrace);
			}
			finally
			{
				// This runs on every path, including the early return and failures, so the
				// progress thread and JoinCheckChannel always see the end.
				_isChannelTestFinish = true;
				State.WorkingState = ChannelWorkingState.Finish;
			}
		}

		/// <summary>
		/// Returns three entries: only ProxyChecker lists process names, while Other and Free match
		/// no process by name.
		/// </summary>
		public static List<ProcessConnections> DefaultList()
		{
			var nameLst = new List<string> { "ProxyChecker", "ZenviRex", "Other", "Free" };
			var returnList = new List<ProcessConnections>();
			var proc = new ProcessConnections { Name = nameLst[0], CountConnections = 0 };
			proc.ProcessNames.Add("ProxyChecker");
			proc.ProcessNames.Add("CheckingProcessor");
			proc.ProcessNames.Add("ChannelTester");
			proc.ProcessNames.Add("ResourceDownloaderPC");
			returnList.Add(proc);
			var proc1 = new ProcessConnections { Name = nameLst[2], CountConnections = 0 };
			returnList.Add(proc1);
			var proc2 = new ProcessConnections { Name = nameLst[3], CountConnections = 0 };
			returnList.Add(proc2);
			return returnList;
		}
	}
}
