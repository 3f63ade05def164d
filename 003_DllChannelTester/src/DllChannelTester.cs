/*
 * Hosts a single-instance WCF service on a named pipe and links its calls to a checker that polls
 * for work. Init builds the host, wraps the hosted service object in a static CheckingInstance,
 * and returns that object as ICheckingInteraction. A caller of GetChannelState stores an address
 * and blocks. The checker picks the address up once through GetChannel, then calls
 * UpdateResults(false) to release the waiting call. IsReady stays false until SetInitInfo supplies
 * a non-empty parent path.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using CommonTypes;
using Global.WcfHelpers;
using NLog;
using CyneRex.InterfacesLibrary;

namespace DllChannelTester
{
    /// <summary>
    ///     Обертка для класса Proxy (реализует IWcfService для работы с ним).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ChannelTester : IChannelTester, IWcfService
    {
        /// <summary>
        /// Static because Init assigns it while the hosted service object reads it; GetChannelState
        /// relies on Init having succeeded first.
        /// </summary>
        private static CheckingInstance _checkingInstance;
        private string _parentExePath;
        private int _parentId;

        public ChannelState GetChannelState ( string address )
        {
            // Only this exact string is rewritten; every other address passes through unchanged.
            if ( address == "http://check.example/proxy.php" )
                address = "http://checkfast.example/proxy.php";
            // This call blocks until the checker reports the channel check finished.
            return _checkingInstance.GetChannelState (address);
        }

        public void SetInitInfo(int pid, string path)
        {
            _parentId = pid;
            _parentExePath = path;
        }

        public int GetParentId()
        {
            return _parentId;
        }

        public string GetParentPath()
        {
            return _parentExePath;
        }

        public bool Run()
        {
            //Проксификатор запускается из JS, и чекер не понимает когда.
            //Поэтому эта функция - костыль, чтобы вызывать её ДО запуска проксификатора.
            return true;
        }

        public bool Destroy()
        {
            //Этого ничего делать не нужно. Интерфейс ради соответствия.
            //Чекер прибивает сам себя иммено этой командой.
            Process.GetCurrentProcess().Kill();
            return true;
        }

        public static ICheckingInteraction Init(int id, int index)
        {
            var prefix = string.Empty;
            //Только для Q-сервера
            prefix = "PC_";

            var f = new HostInfo
            {
                HostAdresses = new[] {new Uri(@"net.pipe://localhost/CT" + index)},
                HostType = typeof (ChannelTester),
                HostObj = new ChannelTester(),

                EndPointAdresses = new[] {prefix + @"Worker" + index},
                EndPointType = typeof (IChannelTester),

                CloseTimeout = new TimeSpan(0, 20, 0),
                ReceiveTimeout = new TimeSpan(0, 20, 0),
                SendTimeout = new TimeSpan(0, 20, 0)
            };

            try
            {
                ServiceHost host;
                NetNamedPipeBinding oldBinding;

                // A false result becomes an exception, so it goes through the same logging and
                // shutdown as a thrown failure.
                if (WcfHelper.CreateHost(out host, out oldBinding, f))
                {
                    _checkingInstance = new CheckingInstance((ChannelTester) host.SingletonInstance);

                    return _checkingInstance;
                }

                throw new Exception("Could not initialize ChannelTester service.");
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Fatal(e, "Error initializing the ChannelTester.Init.");
                var inner = e.InnerException;
                // Each nested inner exception is logged separately, outermost first, down to the
                // innermost.
                while (inner != null)
                {
                    LogManager.GetCurrentClassLogger().Fatal(inner, "Error initializing the ChannelTester.Init.");
                    inner = inner.InnerException;
                }
                LogManager.GetCurrentClassLogger().Fatal("Failed to create a channel tester. Close process.");


                // Killing the process ends it at once, so the null return that follows is not
                // expected to reach the caller.
                Process.GetCurrentProcess().Kill();
                return null;
            }
        }

        public void IsAlive()
        {
        }
    }

    //Взаимодействие прокифнутого чекера с ChannelTester-ом
    public class CheckingInstance : ICheckingInteraction
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly ChannelState _channel = new ChannelState();
        private readonly IChannelTester _processor;
        private bool _canGetChannel;
        private string _channelAddress;
        private bool _finishCheck;
        private bool _finishCheckChannel;

        public CheckingInstance(IChannelTester processor)
        {
            _processor = processor;
            IsCanWork = true;
        }

        public bool IsCanWork { get; set; }

        /// <summary>
        /// This runs on the WCF call thread, and the checker's polling thread reads these fields.
        /// It polls once a second with no timeout and returns the shared _channel object, not a
        /// copy.
        /// </summary>
        public ChannelState GetChannelState(string address)
        {
            _channelAddress = address;
            _finishCheckChannel = false;
            _canGetChannel = true;

            while (!_finishCheckChannel)
                System.Threading.Thread.Sleep(1000);

            return _channel;
        }

        /// <summary>
        /// Only false releases a blocked GetChannelState; true sets a separate completion flag.
        /// </summary>
        public void UpdateResults(bool check)
        {
            if (check)
                _finishCheck= true;
            else
                _finishCheckChannel = true;
        }

        /// <summary>
        /// Each request's address is handed out at most once. The first poll after GetChannelState
        /// receives it, and later polls get an empty Address on the same shared object.
        /// </summary>
        public ChannelState GetChannel()
        {
            _channel.Address = string.Empty;
            if (_canGetChannel)
            {
                _canGetChannel = false;
                _channel.Address = _channelAddress;
            }
            return _channel;
        }

        public string GetParentPath()
        {
            return _processor.GetParentPath();
        }

        public int GetParentId()
        {
            return _processor.GetParentId();
        }

        public bool IsReady()
        {
            return !string.IsNullOrEmpty(_processor.GetParentPath());
        }
    }

    public interface ICheckingInteraction
    {
        void UpdateResults(bool check);
        ChannelState GetChannel();
        string GetParentPath();
        int GetParentId();
        bool IsReady();
    }
}
