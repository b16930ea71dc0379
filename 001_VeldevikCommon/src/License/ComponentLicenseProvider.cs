/*
 * Issues component licenses in two ways. At design time, creation of the license is handed to
 * ComponentLicenseManager. At runtime, a saved encrypted key is looked up for the type, decrypted
 * by LicenseEncoder, and parsed by ValidateKey into a RuntimeLicense. Trial or invalid keys still
 * produce a license but show a dialog once per process, and never while a debugger is attached.
 * LicenseConsts supplies the error messages and a public key read from embedded resources.
 */
using System;
using System.Management;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Resources;

#pragma warning disable 1591

namespace Veldevik.Common.License
{
	internal static class LicenseConsts
	{
		public const string ErrLicenseTypeCannotbeNull = "The licensed type reference may not be null.";
		public const string ErrLicenceNotFound = "No License information found.";
		public const string ErrInvalidLicenseKey = "License Key is invalid.";
		public const string ErrLicenseNotActivated = "The license is not activated.";
		public const string ErrLicenseTrialExpired = "The evaluation period has expired.";

		public const string ErrNoLicenseFound = "No license was found.";
		public const string ErrLicenseInvalidHardwareId = "The license was not activated using this machine.";
		public const string ErrLicenseDateTimeTampered = "The PC local time has been adjusted.";

		public const string ErrInvalidVersion = "Newer version of VeldeVik Software component library can not be used with this license.";

        internal const string ProductStudio = "Extensibility Studio - Universal";
        internal const string ProductStudioWinForms = "Extensibility Studio - WinForms";
        internal const string ProductStudioWpf = "Extensibility Studio - WPF";
        internal const string ProductEditor = "Code Editor - Universal";
        internal const string ProductEditorWinForms = "Code Editor - WinForms";
        internal const string ProductEditorWpf = "Code Editor - WPF";
        internal const string ProductScripter = "Scripter - Universal";
        internal const string ProductScripterWinForms = "Scripter - WinForms";
        internal const string ProductScripterWpf = "Scripter - WPF";
        internal const string ProductDesigner = "Form Designer - Universal";
        internal const string ProductDesignerWinForms = "Form Designer - WinForms";
        internal const string ProductDesignerWpf = "Form Designer - WPF";

        public static string PublicKey { get; internal set; }

        /// <summary>
        /// Reads PublicKey from the resource set named after this class in the executing assembly.
        /// Any exception is swallowed, so PublicKey keeps its default of null when the resource
        /// cannot be read.
        /// </summary>
        static LicenseConsts()
		{
			ResourceManager mgr = new System.Resources.ResourceManager("Veldevik.Common.License.LicenseConsts", Assembly.GetExecutingAssembly());
			try
			{
				PublicKey = mgr.GetString("PublicKey");
			}
			catch {}
		}
	}

    /// <summary>
    /// Symmetric DES round trip in which the same bytes act as both key and IV, so Decrypt only
    /// reverses strings produced by Encrypt. Text passes through ASCII, so non-ASCII characters do
    /// not survive the round trip.
    /// </summary>
    internal class LicenseEncoder
    {
        /// <summary>
        /// DES needs exactly eight key bytes and an eight-byte IV, so this string must stay eight
        /// ASCII characters or CreateEncryptor and CreateDecryptor throw.
        /// </summary>
        private static readonly byte[] EncryptionKeyBytes = Encoding.ASCII.GetBytes("VeldeVik");

        public static string Encrypt(string text)
        {
            // Translate the string to encrypt into an array of bytes
            byte[] textBytes = Encoding.ASCII.GetBytes(text);

            // We'll use the Data Encryption Standard (DES) provided by the .NET Framework
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            // Get an encryptor
            ICryptoTransform ce = DES.CreateEncryptor(EncryptionKeyBytes, EncryptionKeyBytes);

            // Use our encryptor to transform the plain text into an array of bytes
            // We must use a crypto stream to do this.
            CryptoStreamMode csm = new CryptoStreamMode();
            csm = CryptoStreamMode.Write;
            MemoryStream encryptedMemory = new MemoryStream();
            CryptoStream encryptionStream = new CryptoStream(encryptedMemory, ce, csm);

            // Write all of the encrypted data to our memory stream
            encryptionStream.Write(textBytes, 0, textBytes.Length);
            // Writes the padded last block, which the write alone does not emit. With the default
            // PKCS7 padding, 10 bytes of text become 16 encrypted bytes and then 24 Base64
            // characters.
            encryptionStream.FlushFinalBlock();

            byte[] encryptedBytes = new byte[encryptedMemory.Length];
            // Writing left the stream positioned at its end, so it is rewound before the encrypted
            // bytes are copied out.
            encryptedMemory.Position = 0;
            encryptedMemory.Read(encryptedBytes, 0, encryptedBytes.Length);

            // Now we can transfrom these encrypted bytes into a string.
            string encryptedString = Convert.ToBase64String(encryptedBytes);

            // Here's the string!
            return encryptedString;
        }

        /// <summary>
        /// Input that is not valid Base64 throws FormatException. Input that was not encrypted with
        /// this key fails padding checks and usually throws CryptographicException, and neither
        /// exception is caught here.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {

            // Translate the Base64 string into an array of bytes
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);

            // Make sure that we use the same encryption protocol.
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            // Get a decryptor that uses the same key that we used to encrypt
            ICryptoTransform decryptor = DES.CreateDecryptor(EncryptionKeyBytes, EncryptionKeyBytes);

            // We can't go directly from our encrypted array of bytes into a string,
            // so we need to decrypt it into an intermediate array of bytes,
            // which then can be used to make the string
            CryptoStreamMode csm;
            csm = CryptoStreamMode.Write;
            MemoryStream decryptedMemory = new MemoryStream();
            CryptoStream decryptStream = new CryptoStream(decryptedMemory, decryptor, csm);
            decryptStream.Write(encryptedBytes, 0, encryptedBytes.Length);

            // Decryption is also driven through a write-mode stream; the final flush checks and
            // strips the padding before the plain bytes are read back.
            decryptStream.FlushFinalBlock();
            byte[] decryptedBytes = new byte[decryptedMemory.Length];
            decryptedMemory.Position = 0;
            decryptedMemory.Read(decryptedBytes, 0, decryptedBytes.Length);

            // Now we can make the string from the array of bytes
            string decryptedString = Encoding.ASCII.GetString(decryptedBytes);

            return decryptedString;
        }
    }

	public class ComponentLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Static, so it is shared by every instance and subclass in the process; once set, later
		/// trial or invalid keys return licenses without showing the dialog again.
		/// </summary>
		static bool licenseChecked;

		/// <summary>
		/// Passed to ComponentLicenseManager when a design-time license is created; derived
		/// providers override it to pick their kind.
		/// </summary>
		protected virtual LicenseKind LicenseKind { get { return LicenseKind.None; } }

        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            System.ComponentModel.License license = null;
            if (context != null)
            {
                if (context.UsageMode == LicenseUsageMode.Designtime)
                {
                    // The type is required here because GetDesignTimeLicense passes it on, and a
                    // null type is rejected before any license is created.
                    if (type == null)
                        throw new NullReferenceException(LicenseConsts.ErrLicenseTypeCannotbeNull);

                    DesignTimeLicense lic = GetDesignTimeLicense(type);

                    license = lic;
                }
                else
                {
                    // The first lookup passes no assembly; only when that yields nothing are the
                    // loaded assemblies searched.
                    string encryptedKey = context.GetSavedLicenseKey(type, null);
                    if (string.IsNullOrEmpty(encryptedKey))
                    {
                        // Dynamic assemblies are skipped, and the first non-empty key found in
                        // load order wins.
                        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            if (!assembly.IsDynamic)
                            {
                                encryptedKey = context.GetSavedLicenseKey(type, assembly);
                                if (!string.IsNullOrEmpty(encryptedKey))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    bool isTrial, isValid;
                    string product, invalidReason;
                    // ValidateKey runs only when a key exists. A decryption exception escapes
                    // regardless of allowExceptions.
                    if (!string.IsNullOrEmpty(encryptedKey) && ValidateKey(type, LicenseEncoder.Decrypt(encryptedKey), out product, out isTrial, out isValid, out invalidReason))
                    {
                        // A trial or invalid key still yields a license; it only triggers the
                        // one-time dialog.
                        if (isTrial || !isValid)
                        {
                            // product evaluation version attempting to run or invalid license, show evaluation dialog
                            if (!licenseChecked)
                            {
                                if (!Debugger.IsAttached)
                                    DisplayRuntimeTrialDialog(product, isTrial, isValid, invalidReason);
                                licenseChecked = true;
                            }
                        }
                        // Returning here means a runtime license never reaches SetSavedLicenseKey
                        // below.
                        return new RuntimeLicense(type, product, isTrial, isValid, invalidReason);
                    }

                    // A missing key and a key whose GUID does not match give different messages.
                    // Without allowExceptions both cases fall through and return null.
                    if (allowExceptions)
                    {
                        if (string.IsNullOrEmpty(encryptedKey))
                            throw new LicenseException(type, instance, LicenseConsts.ErrLicenceNotFound);
                        throw new LicenseException(type, instance, LicenseConsts.ErrInvalidLicenseKey);
                    }
                }

                // Only the design-time path can reach here with a license, and its key is then
                // stored in the context.
                if (license != null)
                    context.SetSavedLicenseKey(type, license.LicenseKey);
            }

            return license;
        }

        /// <summary>
        /// Expects "guid|product|trial|valid|reason". For example, "&lt;type
        /// guid&gt;|Editor|1|0|expired" gives product Editor, isTrial true, isValid false and
        /// reason expired. The GUID is compared case-insensitively with the type's GUID string. A
        /// key holding only the GUID gives isTrial false and isValid false, so those two defaults
        /// only survive a mismatch, where GetLicense ignores them. Split always returns at least
        /// one element; fields beyond the fifth are ignored, and a '|' inside the reason cuts it
        /// short.
        /// </summary>
        protected virtual bool ValidateKey(Type type, string key, out string product, out bool isTrial, out bool isValid, out string invalidReason)
        {
            product = string.Empty;
            isTrial = true;
            isValid = false;
            invalidReason = string.Empty;
            string[] parts = key.Split(new char[] { '|' });
            string guid = type.GUID.ToString();
            if (parts.Length > 0 && string.Compare(parts[0], guid, true) == 0)
            {

                product = parts.Length > 1 ? parts[1] : string.Empty;
                isTrial = parts.Length > 2 && parts[2] == "1";
                isValid = parts.Length > 3 && parts[3] == "1";
                invalidReason = parts.Length > 4 ? parts[4] : string.Empty;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overridable so derived providers can change or suppress the runtime notice; GetLicense
        /// only calls it on the first trial or invalid key with no debugger attached.
        /// </summary>
        protected virtual void DisplayRuntimeTrialDialog(string product, bool isTrial, bool isValid, string invalidReason)
        {
            LicenseDialog.DisplayRuntimeTrial(product, isTrial, isValid, invalidReason);
        }

        protected virtual DesignTimeLicense GetDesignTimeLicense(Type type)
        {
            return ComponentLicenseManager.CreateLicense(type, LicenseKind);
        }
    }

}
