using System;

namespace Veldevik.Common.License
{
    /// <summary>
    /// Contains all the information about a license at run time, such as license type and validity.
    /// </summary>
    public class RuntimeLicense : ComponentLicense
    {
        /// <summary>
        /// Constructs a new license.
        /// </summary>
        public RuntimeLicense(Type type, string product, bool isTrial, bool isValid, string invalidReason)
            : base(type)
        {
            // The type GUID is the first field of the license key, and it ties the key to this
            // type.
            typeGUID = type.GUID.ToString();
            this.product = product;
            this.isValid = isValid;
            this.isTrial = isTrial;
            this.invalidReason = invalidReason;
        }

        /// <summary>
        /// Gets the license key.
        /// </summary>
        public override string LicenseKey
        {
            get
            {
                // The key holds five fields joined by '|', with isTrial and isValid as "1" or "0".
                // The product and reason strings must not contain '|', or the key will not split
                // back into five fields.
                return LicenseEncoder.Encrypt(string.Format("{0}|{1}|{2}|{3}|{4}",
                    typeGUID, product, (isTrial) ? "1" : "0", (isValid) ? "1" : "0", invalidReason));
            }
        }

        bool isTrial;
        bool isValid;
        string typeGUID;
        string product;
        string invalidReason;
    }
}
