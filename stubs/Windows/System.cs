// Stand-in for the Windows Runtime: the launcher, which prints what it would open, and the
// device's information.
using System;
using System.Security.Cryptography;
using System.Text;
using Windows.Foundation;

namespace Windows.System
{
    public static class Launcher
    {
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            Console.WriteLine("[launch] " + uri.OriginalString);
            return AsyncOperation<bool>.Run(() => true);
        }
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    /// <summary>
    /// A desktop Windows device; its id is derived from this machine's name, so it stays the same.
    /// </summary>
    public sealed class EasClientDeviceInformation
    {
        public Guid Id
        {
            get { return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))); }
        }

        public string OperatingSystem { get { return "WINDOWS"; } }
    }
}
