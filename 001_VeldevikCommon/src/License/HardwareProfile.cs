/*
 * Builds a machine identifier from the system volume's serial number and the first baseboard
 * serial number, both read through WMI, and returns a Base64 hash of their joined UTF-8 bytes. The
 * volume lookup is unguarded, so its failures reach callers of GetHardwareId, while baseboard
 * failures fall back to an empty string.
 */
using System;
using System.Management;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Veldevik.Common.License
{
	/// <summary>
	/// This class generates ID of the computer hardware.
	/// </summary>
    internal static class HardwareProfile
    {
	    /// <summary>
	    /// Gets the serial number of the hard drive where Windows is installed.
	    /// </summary>
        private static string HardDriveSerialNumber
        {
            get
            {
                // Takes the drive letter and colon, e.g. "C:\Windows\system32" gives "C:", to
                // match the DeviceID key of Win32_LogicalDisk.
                string windowsRoot = Environment.SystemDirectory.Substring(0, 2);

                using (ManagementObject disk = new ManagementObject("Win32_LogicalDisk.DeviceID=\"" + windowsRoot + "\""))
                    return disk.GetPropertyValue("VolumeSerialNumber").ToString();
            }
        }
        
        private static string ProcessorSerialNumber
        {
            get
            {
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_baseboard"))
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        foreach (ManagementObject wmi in collection)
                        {
                            // Only the first board returned is used; a missing property makes
                            // ToString throw, which the catch below turns into an empty string.
                            string serialNum = wmi.GetPropertyValue("SerialNumber").ToString();
                            return serialNum;
                        }

                        return string.Empty;
                    }
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
        
		/// <summary>
		/// Returns hash of the computer hardware.
		/// </summary>
		public static string GetHardwareId()
		{
		    // An empty baseboard value still yields an id, derived from the volume serial alone.
		    string initStr = HardDriveSerialNumber + ProcessorSerialNumber;
		    
            var md5 = HashAlgorithm.Create("System.Security.Cryptography.HashAlgorithm");
            byte[] str = Encoding.UTF8.GetBytes(initStr);
            byte[] hash = md5.ComputeHash(str);

            return Convert.ToBase64String(hash);
		}
	}
}
