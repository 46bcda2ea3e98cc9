// Stand-in for the maker's identity helpers: this machine's address, MD5 hashes and name-derived Guids.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition
{
    public static class SystemIdentityUtility
    {
        public static string IpAddressOnThisMachine
        {
            get
            {
                IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return (address ?? IPAddress.Loopback).ToString();
            }
        }

        public static string GetMd5Hash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        public static Guid ToDeterministicGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
