using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Threading;
using CyneRex.InterfacesLibrary;
using NLog;

namespace Global.WcfHelpers
{
    /// <summary>
    /// Holds the channel to a worker's service and the process behind it. A channel that has
    /// failed is replaced on the next use of Service: Restart kills the process, starts it again
    /// and reconnects, calling BeforeConnect before and AfterConnect after. Clones share the
    /// channel. Mono's channels stay open after a failed call, so Service hands out the channel
    /// through a watch that closes it when a call fails on the connection.
    /// </summary>
    public class WcfKeeper<T> : ICloneable where T : class
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly object _sync = new object();
        private ChannelFactory<T> _factory;
        private ICommunicationObject _channel;
        private T _service;

        public WcfKeeper(ProcessInfo startInfo, ChannelInfo info)
        {
            StartInfo = startInfo;
            Info = info;
        }

        public ProcessInfo StartInfo { get; set; }

        public ChannelInfo Info { get; set; }

        public Action<WcfKeeper<T>> BeforeConnect { get; set; }

        public Action<WcfKeeper<T>> AfterConnect { get; set; }

        public T Service
        {
            get
            {
                if (_channel != null && (_channel.State == CommunicationState.Faulted ||
                                         _channel.State == CommunicationState.Closed))
                    Restart();
                return _service;
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Tries RestartProcessCount starts. A keeper made by CreateChannel has no process and only
        /// reconnects.
        /// </summary>
        public bool Restart()
        {
            lock (_sync)
            {
                BeforeConnect?.Invoke(this);
                Close();
                var hasProcess = StartInfo?.ProcessStartInfo != null;
                for (var i = 0; i < (hasProcess ? Math.Max(1, StartInfo.RestartProcessCount) : 1); i++)
                {
                    if (hasProcess)
                    {
                        KillProcess();
                        if (StartProcess() == null)
                            continue;
                    }

                    if (!Connect(null))
                        continue;
                    AfterConnect?.Invoke(this);
                    return true;
                }

                Log.Debug("Could not restart the service at {0}", Info.EndPointAdress);
                return false;
            }
        }

        internal Process StartProcess()
        {
            try
            {
                var startInfo = StartInfo.ProcessStartInfo;
                Process process = null;
                if (StartInfo.SearchByName)
                    process = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(startInfo.FileName))
                        .FirstOrDefault();
                if (process == null)
                    process = Process.Start(startInfo);
                if (StartInfo.Priority.HasValue)
                {
                    try
                    {
                        process.PriorityClass = StartInfo.Priority.Value;
                    }
                    catch (Exception e)
                    {
                        Log.Trace(e, "Could not set the priority of {0}", startInfo.FileName);
                    }
                }

                StartInfo.Pid = process.Id;
                StartInfo.Name = Path.GetFileNameWithoutExtension(startInfo.FileName);
                return process;
            }
            catch (Exception e)
            {
                Log.Debug(e, "Could not start {0}", StartInfo.ProcessStartInfo.FileName);
                return null;
            }
        }

        internal void KillProcess()
        {
            if (StartInfo == null || StartInfo.Pid <= 0)
                return;
            try
            {
                var process = Process.GetProcessById(StartInfo.Pid);
                if (!process.HasExited)
                    process.Kill();
            }
            catch (Exception)
            {
                // Already gone.
            }
        }

        /// <summary>
        /// Tries ConnectTriesCount times (or <paramref name="triesCount"/>), waiting
        /// TimeoutProcessStart between tries. The connection counts once the channel is open and,
        /// for an IWcfService, answers IsAlive.
        /// </summary>
        internal bool Connect(int? triesCount)
        {
            var address = new EndpointAddress(WcfHelper.ToTcpAddress(new Uri(Info.EndPointAdress)));
            var wait = Info.TimeoutProcessStart > TimeSpan.Zero ? Info.TimeoutProcessStart : TimeSpan.FromSeconds(1);
            for (var i = 0; i < Math.Max(1, triesCount ?? Info.ConnectTriesCount); i++)
            {
                if (i > 0)
                    Thread.Sleep(wait);
                ChannelFactory<T> factory = null;
                try
                {
                    factory = new ChannelFactory<T>(WcfHelper.CreateBinding(Info.CloseTimeout, Info.ReceiveTimeout,
                        Info.SendTimeout, Info.MaxConnections), address);
                    var service = factory.CreateChannel();
                    ((IClientChannel) service).Open();
                    (service as IWcfService)?.IsAlive();
                    _factory = factory;
                    _channel = (ICommunicationObject) service;
                    _service = (T) new FailureWatch(service).GetTransparentProxy();
                    return true;
                }
                catch (Exception e)
                {
                    Log.Trace(e, "Connection to {0} failed", address);
                    factory?.Abort();
                }
            }

            return false;
        }

        private void Close()
        {
            _channel?.Abort();
            _factory?.Abort();
        }

        private class FailureWatch : RealProxy
        {
            private readonly T _channel;

            public FailureWatch(T channel) : base(typeof(T))
            {
                _channel = channel;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage) message;
                try
                {
                    // The arguments go back too, so that ref and out parameters reach the caller.
                    var args = call.Args;
                    return new ReturnMessage(call.MethodBase.Invoke(_channel, args), args, args.Length,
                        call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    var error = e.InnerException;
                    if (error is CommunicationException || error is TimeoutException || error is IOException)
                        ((ICommunicationObject) _channel).Abort();
                    return new ReturnMessage(error, call);
                }
            }
        }
    }
}
