/*
 * Declares the native entry point that receives a host string's encoded bytes and their length.
 */
using System.Runtime.InteropServices;
using System;

namespace NetUtil
{
    class DllWrapper
    {
        public class CallDll
        {
            [DllImport("ServerCheck.dll", EntryPoint = "SendMail")]
            public extern static int SendMail(Byte[] url, int len);
        }
    }
}
