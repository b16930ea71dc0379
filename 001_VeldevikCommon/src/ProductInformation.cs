/*
 * Reads the version of the assembly containing this class once and caches it; that is this
 * library's version, not necessarily the host application's.
 */
using System;
using System.Reflection;

namespace Veldevik.Common
{
    public static class ProductInformation
    {
        static Version productVersion;

        public static Version ProductVersion
        {
            get
            {
                if (productVersion == null)
                    productVersion = Assembly.GetExecutingAssembly().GetName().Version;
                return productVersion;
            }
        }
    }
}
