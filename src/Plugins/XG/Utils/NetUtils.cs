/*
 * Resolves a URL, host name or literal IP string to an IPAddress and logs the outcome.
 * GetIPAddrStr wraps this and turns failure into an empty string.
 */
using System;
using System.Net;
using Plugins.Utils;
using UnityEngine.UI;

namespace Plugins.XG.Utils
{
    public class NetUtils
    {
        public NetUtils()
        {

        }

        //获取ip  
        public static IPAddress GetIPAddr(string url)
        {
            IPAddress ip = null;
            if (!IPAddress.TryParse(url, out ip))
            {
                try
                {
                    string host = string.Empty;

                    if (url.Contains("://"))
                    {
                        Uri uri = new Uri(url);
                        host = uri.Host;
                    }
                    else
                    {
                        host = url;
                    }

                    // Takes the first address in the resolver's order, which may be IPv4 or IPv6.
                    ip = Dns.GetHostEntry(host).AddressList[0];

                }
                catch (Exception e)
                {
                    // A bad URI, a DNS failure or an empty address list ends up here, and ip stays
                    // null.
                    SimpleLogger.instance.Error(e.ToString());
                }
            }
            SimpleLogger.instance.Info("url: {0}, addr: {1}", url, ip);
            return ip;
        }

        public static string GetIPAddrStr(string url)
        {
            IPAddress addr = GetIPAddr(url);
            // The null from a failed lookup becomes an empty string.
            if (addr == null) return string.Empty;
            else return addr.ToString();
        }
    }
}
