/*
 * Proxy record that packs a 32-bit address and a port into the inherited 64-bit IpPort key, or
 * swaps that key for a URL's hash when a URL is set. Clone and Update copy state between records.
 */
namespace ProxyChecker2.Proxies
{
    public class NewProxyDataIpv6 : NewProxyData
    {
        private string url;

        public override ushort Port
        {
            get
            {
                // Port lives in bits 32–47 of IpPort. For example, IpPort = (8080 << 32) + 1 gives
                // Port 8080 and Ip 1.
                return (ushort)(IpPort >> 32);
            }
            set
            {
                // An explicit port drops any URL identity. The upper half is rebuilt from the
                // port, and the current Ip stays in the low 32 bits.
                url = "";
                IpPort = ((long)value << 32) + Ip;
            }
        }

        public override uint Ip
        {
            get
            {
                return (uint)(this.IpPort & uint.MaxValue);
            }
            set
            {
                url = "";
                // The mask keeps only the upper 32 bits, so adding value fills the cleared low
                // half.
                IpPort = (this.IpPort & -4294967296L) + value;
            }
        }

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                if (!string.IsNullOrEmpty(value))
                {
                    // A non-empty URL replaces IpPort with its string hash, so Ip and Port then
                    // read bits of that hash. A null or empty URL leaves IpPort unchanged.
                    base.IpPort = value.GetHashCode();
                }
            }
        }

        public override object Clone()
        {
            NewProxyDataIpv6 newProxyDataIpv = new NewProxyDataIpv6();
            newProxyDataIpv.Rid = Rid;
            // Ip and Port come before Url because their setters clear url, so setting Url last
            // restores it and its hash key.
            newProxyDataIpv.Ip = Ip;
            newProxyDataIpv.Port = Port;
            newProxyDataIpv.Url = Url;
            newProxyDataIpv.RealIp = RealIp;
            newProxyDataIpv.Login = Login;
            newProxyDataIpv.Password = Password;
            newProxyDataIpv.IsProcessing = IsProcessing;
            newProxyDataIpv.NextCheckTime = NextCheckTime;
            newProxyDataIpv.LastCheckTime = LastCheckTime;
            newProxyDataIpv.LastUsingTime = LastUsingTime;
            newProxyDataIpv.LastUsingTimeUsed = LastUsingTimeUsed;
            newProxyDataIpv.Rating = Rating;
            return newProxyDataIpv;
        }

        public void Update(NewProxyDataIpv6 proxyData)
        {
            // Uses the same order as Clone but leaves Login, Password and Rating untouched.
            Rid = proxyData.Rid;
            Ip = proxyData.Ip;
            Port = proxyData.Port;
            Url = proxyData.Url;
            RealIp = proxyData.RealIp;
            IsProcessing = proxyData.IsProcessing;
            LastCheckTime = proxyData.LastCheckTime;
            NextCheckTime = proxyData.NextCheckTime;
            LastUsingTime = proxyData.LastUsingTime;
            LastUsingTimeUsed = proxyData.LastUsingTimeUsed;
        }

        public NewProxyDataIpv6()
        {
        }
    }
}
