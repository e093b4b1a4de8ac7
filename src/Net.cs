using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CommonUtil
{
    public static class Net
    {
        /// <summary>
        /// Pingを1回送信し、応答があればtrueを返す。
        /// 応答がない・到達できない・名前が解決できない場合はfalseを返す。
        /// </summary>
        public static Boolean DoPing(String HostAdr)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // Each try waits at most 200 ms, so the five tries cost little beside Main's sleeps.
                    return ping.Send(HostAdr, 200).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
