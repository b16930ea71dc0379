/*
 * Loads a signed XML license file and decides whether it is valid for this machine and product
 * version. The constructor reads the header fields, free-form properties and a list of limit
 * objects. Validate then rejects empty licenses, verifies the XML signature against
 * LicenseConsts.PublicKey, checks the major version for non-trial licenses, and asks each limit in
 * turn. Trial and time-limited licenses also keep a LicenseState, an encrypted per-user file next
 * to the license that records first use. InitializeLicenseState must create that state before
 * limits read it, and SaveLicenseState writes it while it is not yet persistent. Limits report
 * failure by setting the owning license's InvalidReason.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Text;
using System.Management;

namespace Veldevik.Common.License {
    public class DesignTimeLicense : ComponentLicense {
        /// <summary>
        /// Usage data for trial licenses, kept per Windows user in an encrypted file named after
        /// the license file. The file helpers do nothing unless the owning license has a serial
        /// number.
        /// </summary>
        public class LicenseState {
            private DesignTimeLicense license = null;
            private static readonly Encoding Utf8Encoder = Encoding.GetEncoding("UTF-8", new EncoderReplacementFallback(string.Empty), new DecoderExceptionFallback());

            public LicenseState(DesignTimeLicense license) {
                this.license = license;
            }

            public DateTime FirstUse { get; set; }
            public DateTime LastValidation { get; set; }
            public bool IsDaylightSavingsTime { get; set; }
            public int Uses { get; set; }
            public DateTime LastIsGenuine { get; set; }
            public bool Persistent { get; set; }

            /// <summary>
            /// Returns true only when the state file exists, decrypts and parses completely. A
            /// missing or empty file, a file protected under another user account, or any malformed
            /// element all return false and clear Persistent, so InitializeLicenseState starts
            /// fresh state.
            /// </summary>
            internal bool Load() {
                try {
                    byte[] fileContent = LoadFile();
                    if (fileContent.Length > 0) {

                        // The file holds the DPAPI-protected UTF-16 bytes written by Save, so
                        // decryption must come before GetString.
                        byte[] UnProtected = ProtectedData.Unprotect(fileContent, null, DataProtectionScope.CurrentUser);
                        string xmlContent = GetString(UnProtected);

                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading the state XML does not fetch external DTDs or
                        // entities.
                        doc.XmlResolver = null;
                        doc.LoadXml(xmlContent);
                        FirstUse = DateTime.Parse(doc.DocumentElement.SelectSingleNode("FirstUse").InnerText);
                        LastValidation = DateTime.Parse(doc.DocumentElement.SelectSingleNode("LastValidation").InnerText);
                        LastIsGenuine = DateTime.Parse(doc.DocumentElement.SelectSingleNode("LastIsGenuine").InnerText);
                        IsDaylightSavingsTime = bool.Parse(doc.DocumentElement.SelectSingleNode("IsDaylightSavingsTime").InnerText);
                        Uses = int.Parse(doc.DocumentElement.SelectSingleNode("Uses").InnerText);
                        Persistent = true;
                        return true;
                    } else {
                        Persistent = false;
                        return false;
                    }

                } catch (Exception) {
                    Persistent = false;
                    return false;
                }
            }

            /// <summary>
            /// Serializes the state, encrypts it for the current Windows user and overwrites the
            /// file. Persistent becomes true only after the write succeeds; any failure returns
            /// false and leaves Persistent unchanged.
            /// </summary>
            internal bool Save() {
                try {
                    string content = GetLicenseStateXml();
                    byte[] c = GetBytes(content);
                    byte[] Protected = ProtectedData.Protect(c, null, DataProtectionScope.CurrentUser);
                    string xmlContent = GetString(Protected);
                    SaveFile(Protected);
                    Persistent = true;
                    return true;
                } catch (Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Builds the XML that Load reads back, using the same element names. FirstUse and
            /// LastValidation keep only the date, so after a reload their time of day is midnight,
            /// while LastIsGenuine keeps hours, minutes and seconds. Parts are not zero padded, so
            /// month 3 is written as 3.
            /// </summary>
            private string GetLicenseStateXml() {
                StringBuilder builder = new StringBuilder();
                builder.Append("<xml>");
                builder.Append("<FirstUse>");
                builder.Append(FirstUse.Year + "-" + FirstUse.Month + "-" + FirstUse.Day);
                builder.Append("</FirstUse>");
                builder.Append("<LastValidation>");
                builder.Append(LastValidation.Year + "-" + LastValidation.Month + "-" + LastValidation.Day);
                builder.Append("</LastValidation>");
                builder.Append("<IsDaylightSavingsTime>");
                builder.Append(IsDaylightSavingsTime.ToString());
                builder.Append("</IsDaylightSavingsTime>");
                builder.Append("<Uses>");
                builder.Append(Uses.ToString());
                builder.Append("</Uses>");
                builder.Append("<LastIsGenuine>");
                builder.Append(LastIsGenuine.Year + "-" + LastIsGenuine.Month + "-" + LastIsGenuine.Day + " " + LastIsGenuine.Hour + ":" + LastIsGenuine.Minute + ":" + LastIsGenuine.Second);
                builder.Append("</LastIsGenuine>");
                builder.Append("</xml>");
                return builder.ToString();
            }

            /// <summary>
            /// Reads the whole state file, which sits beside the license file with its extension
            /// changed to .config, so x.lic maps to x.config. It returns an empty array when the
            /// license has no serial number or the file is absent, and Load treats that as no saved
            /// state.
            /// </summary>
            private byte[] LoadFile() {
                byte[] buffer = new byte[0];
                string content = string.Empty;

                if (!license.IsEmpty) {
                    string filePath = Path.ChangeExtension(license.FileName, ".config");
                    if (File.Exists(filePath)) {
                        FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                        BinaryReader reader = new BinaryReader(file);
                        buffer = reader.ReadBytes((int)file.Length);
                        file.Close();
                        reader.Close();
                        content = Encoding.Default.GetString(buffer);
                    }
                }


                return buffer;
            }

            private void SaveFile(byte[] content) {
                // Locking on the owning license keeps concurrent saves for the same license from
                // interleaving their writes.
                lock (license) {
                    if (!license.IsEmpty) {
                        string filePath = Path.ChangeExtension(license.FileName, ".config");
                        // FileMode.Create truncates any existing file, so each save replaces the
                        // previous state completely.
                        FileStream fs = new FileStream(filePath, FileMode.Create);
                        BinaryWriter w = new BinaryWriter(fs);
                        // BinaryWriter writes a byte array raw, with no length prefix. This
                        // matches LoadFile, which reads the file's full length as the payload.
                        w.Write(content);
                        fs.Close();
                        w.Close();
                    }
                }
            }


            /// <summary>
            /// Copies the string's UTF-16 code units directly, two bytes per char in platform byte
            /// order, so "ab" becomes four bytes; GetString reverses this exactly.
            /// </summary>
            private byte[] GetBytes(string str) {
                byte[] bytes = new byte[str.Length * 2];
                System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
                return bytes;
            }

            /// <summary>
            /// Inverse of GetBytes: every two bytes become one char, so the input length must be
            /// even for the block copy to fit.
            /// </summary>
            private string GetString(byte[] bytes) {
                char[] chars = new char[bytes.Length / 2];
                System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
                return new string(chars);
            }
        }

        /// <summary>
        /// Base for a named restriction parsed from a child of the license's Limits element. The
        /// base Validate returns false, so a limit can only pass through an override.
        /// </summary>
        public class LicenseLimit {
            DesignTimeLicense license;
            string name;

            public LicenseLimit(DesignTimeLicense license, string name) {
                this.license = license;
                this.name = name;
            }

            public string Name {
                get { return name; }
            }

            public DesignTimeLicense License {
                get { return license; }
            }

            public virtual bool Validate(Type type) {
                return false;
            }

            public virtual void LoadFromXml(XmlNode node) {
            }
        }

        /// <summary>
        /// Fixed-window evaluation limit read from startDate and endDate attributes; only the end
        /// date is checked.
        /// </summary>
        public class LimitTrial : LicenseLimit {
            private System.DateTime startDate;
            private System.DateTime endDate;

            public LimitTrial(DesignTimeLicense license, string name)
                : base(license, name) {
            }

            /// <summary>
            /// If no endDate attribute was loaded, EndDate stays DateTime.MinValue, so the trial
            /// counts as expired.
            /// </summary>
            public bool IsExpired {
                get { return this.EndDate < DateTime.UtcNow; }
            }

            public System.DateTime EndDate {
                get { return this.endDate; }
            }

            public System.DateTime StartDate {
                get {
                    return this.startDate;
                }
            }

            /// <summary>
            /// A date that is present but unparsable makes DateTime.Parse throw. Neither this
            /// method nor LoadLimits catches it, so it reaches the DesignTimeLicense constructor.
            /// </summary>
            public override void LoadFromXml(XmlNode node) {
                if (node.Attributes["startDate"] != null)
                    this.startDate = DateTime.Parse(node.Attributes["startDate"].Value);

                if (node.Attributes["endDate"] != null)
                    this.endDate = DateTime.Parse(node.Attributes["endDate"].Value);

                base.LoadFromXml(node);
            }

            /// <summary>
            /// The end instant itself still validates; after it, the reason is recorded on the
            /// owning license for the caller to report.
            /// </summary>
            public override bool Validate(Type type) {
                bool result = false;
                if (this.EndDate >= System.DateTime.UtcNow) {
                    result = true;
                }
                else {
                    License.InvalidReason = "The evaluation period has expired.";
                }
                return result;
            }
        }

        /// <summary>
        /// A license younger than its grace period passes outright. Otherwise it needs a hardware
        /// id, which must match this machine when hardware locking is on.
        /// </summary>
        public class LimitActivation : LicenseLimit {
            private bool useHardwareLock;
            private int gracePeriod;
            private string harwareId;
            private System.DateTime activationDate;

            public LimitActivation(DesignTimeLicense license, string name)
                : base(license, name) {
            }

            public System.DateTime ActivationDate {
                get { return this.activationDate; }
            }

            /// <summary>
            /// A missing or unparsable activationDate is stored as DateTime.MinValue, which makes
            /// this false.
            /// </summary>
            public bool IsActivated {
                get { return this.ActivationDate > DateTime.MinValue; }
            }

            public string HardwareId {
                get { return this.harwareId; }
            }

            public int GracePeriod {
                get { return this.gracePeriod; }
            }

            public bool UseHardwareLock {
                get { return this.useHardwareLock; }
            }

            public override void LoadFromXml(XmlNode node) {
                if (node.Attributes["gracePeriod"] != null)
                    this.gracePeriod = int.Parse(node.Attributes["gracePeriod"].Value);

                if (node.Attributes["useHardwareLock"] != null)
                    this.useHardwareLock = bool.Parse(node.Attributes["useHardwareLock"].Value);

                if (node.Attributes["hardwareId"] != null)
                    this.harwareId = node.Attributes["hardwareId"].Value;

                if (node.Attributes["activationDate"] != null) {
                    DateTime tmp;
                    this.activationDate = DateTime.TryParse(node.Attributes["activationDate"].Value, out tmp) ? tmp : DateTime.MinValue;
                } else {
                    this.activationDate = DateTime.MinValue;
                }

                base.LoadFromXml(node);

            }

            /// <summary>
            /// Validation does not consult ActivationDate or IsActivated; only the grace period and
            /// the hardware id decide the result.
            /// </summary>
            public override bool Validate(Type type) {
                bool result = false;


                if (gracePeriod > 0) {

                    // Whole days since CreatedDate, truncated. With gracePeriod 30, an age of 29.9
                    // days gives 29 and passes, while 30.0 days gives 30 and falls through to the
                    // hardware check. A gracePeriod of zero or less skips this step.
                    TimeSpan span = System.DateTime.UtcNow.Subtract(License.CreatedDate);
                    int days = span.Days;

                    if (days < gracePeriod) {
                        result = true;
                    }
                }

                if (!result) {

                    // Without hardware locking, any non-empty hardware id counts as activated,
                    // whatever its value.
                    if (!UseHardwareLock) {

                        if (!string.IsNullOrEmpty(HardwareId)) {
                            result = true;
                        } else {
                            License.InvalidReason = "The license is not activated.";
                        }
                    } else {
                        // The stored id must equal this machine's id exactly, using ordinal,
                        // case-sensitive comparison.
                        string hardwareId = HardwareProfile.GetHardwareId();
                        if (HardwareId == hardwareId) {
                            result = true;
                        } else {
                            License.InvalidReason = "The license was not activated using this machine.";
                        }

                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Time-limited evaluation that ends either at a fixed endDate or a set number of minutes
        /// after the first use recorded in LicenseState. It fails validation if the stored state
        /// suggests the clock was turned back.
        /// </summary>
        public class LimitTime : LicenseLimit {
            private System.DateTime endDate;
            private string trackingType;
            private int duration;
            private string durationUnit;

            public LimitTime(DesignTimeLicense license, string name)
                : base(license, name) {

            }

            public System.DateTime EndDate {
                get { return this.endDate; }
            }

            /// <summary>
            /// For FromFirstUse tracking the end is FirstUse plus Duration minutes, so a duration
            /// of 43200 ends thirty days after first use. Until InitializeLicenseState has created
            /// LocalState, the fixed endDate is returned instead.
            /// </summary>
            public System.DateTime RealEndDate {
                get {
                    if (this.TrackingType == "FromFirstUse") {
                        LicenseState state = License.LocalState;
                        if (state != null)
                            return state.FirstUse.AddMinutes(Duration);
                    }
                    return this.endDate;
                }
            }

            public string TrackingType {
                get { return this.trackingType; }
            }

            public int Duration {
                get { return this.duration; }
            }

            public string DurationUnit {
                get { return this.durationUnit; }
            }

            /// <summary>
            /// durationUnit is stored but never applied; RealEndDate and Validate always add
            /// Duration as minutes.
            /// </summary>
            public override void LoadFromXml(XmlNode node) {
                if (node.Attributes["trackingType"] != null)
                    this.trackingType = node.Attributes["trackingType"].Value;

                if (node.Attributes["duration"] != null)
                    this.duration = int.Parse(node.Attributes["duration"].Value);

                if (node.Attributes["durationUnit"] != null)
                    this.durationUnit = node.Attributes["durationUnit"].Value;

                if (node.Attributes["endDate"] != null)
                    this.endDate = System.DateTime.Parse(node.Attributes["endDate"].Value);

                base.LoadFromXml(node);
            }

            /// <summary>
            /// Any trackingType other than SpecificDate or FromFirstUse, including a missing
            /// attribute, returns false without setting InvalidReason.
            /// </summary>
            public override bool Validate(Type type) {
                bool result = false;
                if (!HasLicenseStateBeingTampered()) {

                    if (TrackingType == "SpecificDate") {
                        if (EndDate >= System.DateTime.UtcNow) {
                            result = true;
                        } else {
                            License.InvalidReason = "The evaluation period has expired.";
                        }
                    } else if (TrackingType == "FromFirstUse") {
                        // LocalState is non-null here: a Time limit makes IsTrial true, and
                        // DesignTimeLicense.Validate initializes state for trials before running
                        // limits.
                        LicenseState state = License.LocalState;
                        System.DateTime dt = state.FirstUse.AddMinutes(Duration);
                        if (dt >= System.DateTime.UtcNow) {
                            result = true;
                        } else {
                            License.InvalidReason = "The evaluation period has expired.";
                        }
                    }

                } else {
                    License.InvalidReason = "The PC local time has been adjusted.";
                }

                return result;
            }

            /// <summary>
            /// Reports tampering when the last recorded validation is later than now and the
            /// daylight saving status matches the stored one. If the DST status has changed, a
            /// future LastValidation is tolerated. Like Validate, this needs LocalState to exist.
            /// </summary>
            private bool HasLicenseStateBeingTampered() {
                bool result = false;
                DateTime curDate = System.DateTime.UtcNow;
                LicenseState state = License.LocalState;
                bool isDLS = IsDaylightTimeSavings();

                if (state.LastValidation > curDate && isDLS == state.IsDaylightSavingsTime) {
                    result = true;
                }


                return result;
            }

        }

        /// <summary>
        /// Name and text of a license XML element outside the header and Limits set, read back
        /// through GetProperty.
        /// </summary>
        public class LicenseProperty {
            string name;
            string value;

            public LicenseProperty(string name, string value) {
                this.name = name;
                this.value = value;
            }

            public string Value {
                get { return value; }
            }

            public string Name {
                get { return name; }
            }
        }

        /// <summary>
        /// LoadProperties and LoadLimits rebuild both lists from the license XML. Limits keep
        /// document order, which is the order Validate runs them in.
        /// </summary>
        IList<LicenseProperty> properties = new List<LicenseProperty>();
        IList<LicenseLimit> limits = new List<LicenseLimit>();

        /// <summary>
        /// Parsed license XML, kept for signature verification; null when no file name was given.
        /// </summary>
        XmlDocument licenseContent;
        string serialNumber;
        string product = string.Empty;
        string version = string.Empty;
        string customer = string.Empty;
        DateTime createdDate;
        string invalidReason;
        /// <summary>
        /// Result of the last Validate call; false until Validate runs.
        /// </summary>
        bool isValid;
        string fileName;
        /// <summary>
        /// Created lazily by InitializeLicenseState, and only for trial licenses; stays null
        /// otherwise.
        /// </summary>
        LicenseState localState;

        /// <summary>
        /// A null or empty file name yields an empty license, which Validate rejects. Otherwise the
        /// file is loaded, so a missing or malformed file throws from XmlDocument.Load.
        /// </summary>
        public DesignTimeLicense(Type type, string fileName)
            : base(type) {
            this.fileName = fileName;

            if (!string.IsNullOrEmpty(fileName)) {
                licenseContent = new XmlDocument();
                licenseContent.XmlResolver = null;
                licenseContent.Load(fileName);
                LoadFromXml(licenseContent.DocumentElement);
            }
        }

        /// <summary>
        /// The serial number marks a loaded license: without a SerialNumber element the license is
        /// empty and its state file is neither read nor written.
        /// </summary>
        public bool IsEmpty {
            get { return string.IsNullOrEmpty(this.SerialNumber); }
        }

        public bool IsActivated {
            get {
                LimitActivation lim = (LimitActivation)GetLimit("Activation");
                if (lim == null) {
                    return false;
                }
                return lim.IsActivated;
            }
        }

        /// <summary>
        /// Either a Trial or a Time limit makes this a trial, which skips the version check and
        /// enables local state tracking.
        /// </summary>
        public bool IsTrial {
            get {
                return GetLimit("Trial") != null || GetLimit("Time") != null;
            }
        }

        /// <summary>
        /// Rounds remaining days up: an end 36 hours away gives 1.5, returned as 2; 12 hours past
        /// gives -0.5, returned as 0; 36 hours past gives -1. Without an end date it returns 0.
        /// </summary>
        public int DaysLeft {
            get {
                System.DateTime endDate = EndDate;
                return endDate != DateTime.MinValue ? (int)Math.Ceiling(endDate.Subtract(System.DateTime.UtcNow).TotalDays) : 0;
            }
        }

        /// <summary>
        /// A Time limit takes precedence over a Trial limit; MinValue means neither exists.
        /// </summary>
        public DateTime EndDate {
            get {
                LimitTime lt = this.GetLimit("Time") as LimitTime;
                if (lt != null)
                    return lt.RealEndDate;

                LimitTrial li = this.GetLimit("Trial") as LimitTrial;
                if (li != null)
                    return li.EndDate;

                return DateTime.MinValue;
            }
        }

        public bool IsExpired {
            get {
                DateTime endDate = EndDate;
                return endDate != DateTime.MinValue && endDate < System.DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Compares major versions only. License version 2.1 against product major 3 gives 2 &lt;
        /// 3, the wrong version, while a newer license major is accepted. An empty version counts
        /// as major 1.
        /// </summary>
        public bool IsWrongVersion {
            get {
                int major, minor;
                this.ParseVersion(this.Version, out major, out minor);

                return major < ProductInformation.ProductVersion.Major;
            }
        }

        public bool IsValid {
            get { return isValid; }
        }

        public string SerialNumber {
            get { return serialNumber; }
        }

        public string Customer {
            get { return customer; }
        }

        public string Product {
            get { return product; }
        }

        public string Version {
            get { return version; }
        }

        /// <summary>
        /// Maps the exact, case-sensitive product name to the editor, scripter, designer and studio
        /// flags it unlocks. Universal editions include both WinForms and WPF flags; any unknown
        /// name gives LicenseKind.None.
        /// </summary>
        public LicenseKind LicenseKind {
            get {
                switch(Product) {
                    case "Extensibility Studio - Universal":
                        return (LicenseKind.CodeEditor | LicenseKind.CodeEditor_WinForms |
                            LicenseKind.CodeEditor_Wpf | LicenseKind.Scripter | LicenseKind.Scripter_WinForms |
                            LicenseKind.Scripter_Wpf | LicenseKind.Designer | LicenseKind.Designer_WinForms |
                            LicenseKind.Designer_Wpf | LicenseKind.Studio | LicenseKind.Studio_WinForms | LicenseKind.Studio_Wpf);
                    case "Extensibility Studio - WinForms":
                        return (LicenseKind.CodeEditor_WinForms |
                            LicenseKind.Scripter_WinForms | LicenseKind.Designer_WinForms | LicenseKind.Studio_WinForms);
                    case "Extensibility Studio - WPF":
                        return (LicenseKind.CodeEditor_Wpf |
                            LicenseKind.Scripter_Wpf | LicenseKind.Designer_Wpf | LicenseKind.Studio_Wpf);
                    case "Code Editor - Universal":
                        return (LicenseKind.CodeEditor | LicenseKind.CodeEditor_WinForms | LicenseKind.CodeEditor_Wpf);
                    case "Code Editor - WinForms":
                        return (LicenseKind.CodeEditor_WinForms);
                    case "Code Editor - WPF":
                        return (LicenseKind.CodeEditor_Wpf);
                    case "Scripter - Universal":
                        return (LicenseKind.Scripter | LicenseKind.Scripter_WinForms | LicenseKind.Scripter_Wpf);
                    case "Scripter - WinForms":
                        return (LicenseKind.Scripter_WinForms);
                    case "Scripter - WPF":
                        return (LicenseKind.Scripter_Wpf);
                    case "Form Designer - Universal":
                        return (LicenseKind.Designer | LicenseKind.Designer_WinForms | LicenseKind.Designer_Wpf);
                    case "Form Designer - WinForms":
                        return (LicenseKind.Designer_WinForms);
                    case "Form Designer - WPF":
                        return (LicenseKind.Designer_Wpf);
                    default:
                        return LicenseKind.None;
                }                

            }
        }

        public DateTime CreatedDate {
            get { return createdDate; }
        }

        public string InvalidReason {
            get { return invalidReason; }
            set { invalidReason = value; }
        }

        /// <summary>
        /// Order matters here. Trial state must load before limits read LocalState, and the
        /// signature check runs before the version check through short-circuit &amp;&amp;, so a bad
        /// signature reports an invalid key. The first failing check leaves its message in
        /// InvalidReason.
        /// </summary>
        public bool Validate() {
            isValid = false;
            if (this.IsEmpty) {
                invalidReason = "No license was found.";
                return false;
            }

            if (this.IsTrial)
                this.InitializeLicenseState();

            isValid = this.VerifyXmlDocument(licenseContent) && this.VerifyProductVersion();
            if (isValid) {
                // Limits run in document order; the first one that fails ends the loop with
                // isValid false.
                foreach (LicenseLimit ll in limits) {
                    isValid = ll.Validate(this.Type);
                    if (!isValid) {
                        break;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Joins type GUID, product and version, trial flag, last validation result and reason with
        /// pipes. For example, product "Scripter - WPF" with version "2.1" gives "Scripter - WPF
        /// 2.1" as the second field. IsValid comes from the last Validate call, so the key reports
        /// false until Validate has succeeded.
        /// </summary>
        public override string LicenseKey {
            get {
                return LicenseEncoder.Encrypt(string.Format("{0}|{1}|{2}|{3}|{4}", Type.GUID, (Product + " " +
                    Version).Trim(), this.IsTrial ? "1" : "0", IsValid ? "1" : "0", InvalidReason));
            }
        }

        /// <summary>
        /// Case-insensitive lookup returning the first match; an absent property and an empty one
        /// both give an empty string.
        /// </summary>
        public string GetProperty(string name) {
            foreach (LicenseProperty lp in this.properties) {
                if (lp.Name.ToLower() == name.ToLower()) {
                    return lp.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Given a UTC time, TimeZoneInfo converts it to the local zone before deciding whether
        /// daylight saving applies.
        /// </summary>
        internal static bool IsDaylightTimeSavings() {
            bool isDaylightSavings = TimeZoneInfo.Local.IsDaylightSavingTime(System.DateTime.UtcNow);
            return isDaylightSavings;
        }

        /// <summary>
        /// Defaults to major 1, minor 0; any part that is missing or not an integer keeps its
        /// default, so "3.x" gives major 3 and minor 0.
        /// </summary>
        private void ParseVersion(string version, out int major, out int minor) {
            major = 1;
            minor = 0;

            if (version != string.Empty) {
                string[] digits = version.Split('.');

                if (digits.Length > 0) {
                    int num;
                    if (int.TryParse(digits[0], out num))
                        major = num;
                }

                if (digits.Length > 1) {
                    int num;
                    if (int.TryParse(digits[1], out num))
                        minor = num;
                }
            }
        }

        /// <summary>
        /// Trial licenses skip this check, so an evaluation license works with any product version.
        /// </summary>
        private bool VerifyProductVersion() {
            if (!this.IsTrial && this.IsWrongVersion) {
                invalidReason = "Newer version of VeldeVik Software component library can not be used with this license.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Verifies against the first element named Signature anywhere in the document. If none
        /// exists, the null element makes LoadXml throw, which is caught and reported as false.
        /// </summary>
        private bool VerifyXmlDocument(RSA key, XmlDocument doc) {
            SignedXml signedXml = new SignedXml(doc);

            try {
                XmlNode nodeList = doc.GetElementsByTagName("Signature")[0];
                signedXml.LoadXml((XmlElement)nodeList);
            } catch {
                return false;
            }

            return signedXml.CheckSignature(key);
        }

        /// <summary>
        /// Runs once per license. When no saved state loads, it records now as first use and last
        /// validation and leaves Persistent false, so SaveLicenseState writes the state.
        /// </summary>
        private void InitializeLicenseState() {
            if (this.localState == null) {
                localState = new LicenseState(this);

                if (!localState.Load()) {
                    localState.FirstUse = System.DateTime.UtcNow;
                    localState.Uses = 1;
                    localState.LastValidation = System.DateTime.UtcNow;
                    localState.IsDaylightSavingsTime = DesignTimeLicense.IsDaylightTimeSavings();
                }
            }
        }

        /// <summary>
        /// An exception during verification returns false without setting invalidReason, while a
        /// plain signature mismatch sets it.
        /// </summary>
        private bool VerifyXmlDocument(XmlDocument doc) {
            bool result = false;
            RSA key = RSA.Create();
            key.FromXmlString(LicenseConsts.PublicKey);

            try {
                if (VerifyXmlDocument(key, doc)) {
                    result = true;
                } else {
                    invalidReason = "License Key is invalid.";
                }
            } catch {
            }
            return result;
        }

        /// <summary>
        /// Creates one limit per child according to its type attribute, naming the limit after that
        /// type so GetLimit can find it; other types are skipped. Trial is tested apart from the
        /// Time and Activation chain, but each child still matches at most one type.
        /// </summary>
        private void LoadLimits(XmlNode node) {
            limits.Clear();
            foreach (XmlNode child in node.ChildNodes) {
                if (child.Attributes["type"].Value == "Trial") {
                    LicenseLimit limit = new LimitTrial(this, "Trial");
                    limit.LoadFromXml(child);
                    limits.Add(limit);
                }

                if (child.Attributes["type"].Value == "Time") {
                    LicenseLimit limit = new LimitTime(this, "Time");
                    limit.LoadFromXml(child);
                    limits.Add(limit);
                } else if (child.Attributes["type"].Value == "Activation") {
                    LicenseLimit limit = new LimitActivation(this, "Activation");
                    limit.LoadFromXml(child);
                    limits.Add(limit);
                }

            }
        }

        /// <summary>
        /// Every child not in this list becomes a property, so CreatedDate and any Signature child
        /// also appear as properties.
        /// </summary>
        private void LoadProperties(XmlNode node) {
            properties.Clear();

            List<string> names = new List<string>();
            names.AddRange(new string[] { "SerialNumber", "Limits", "Product", "Customer", "Version" });

            foreach (XmlNode child in node.ChildNodes) {
                if (!names.Contains(child.Name)) {
                    LicenseProperty prop = new LicenseProperty(child.Name, child.InnerText);
                    properties.Add(prop);
                }
            }
        }

        /// <summary>
        /// Only header parsing is guarded. A bad CreatedDate returns false before properties and
        /// limits load, keeping any fields already read. A missing element keeps the field's
        /// previous value.
        /// </summary>
        private bool LoadFromXml(XmlNode node) {
            try {

                if (node["SerialNumber"] != null) {
                    this.serialNumber = node["SerialNumber"].InnerText;
                }

                if (node["CreatedDate"] != null) {
                    createdDate = DateTime.Parse(node["CreatedDate"].InnerText);
                }

                if (node["Product"] != null) {
                    product = node["Product"].InnerText;
                }

                if (node["Version"] != null) {
                    version = node["Version"].InnerText;
                }

                if (node["Customer"] != null) {
                    customer = node["Customer"].InnerText;
                }
            } catch {
                return false;
            }

            // Properties and limits load after the header, and an error in LoadLimits is not
            // caught here.
            this.LoadProperties(node);
            LoadLimits(node["Limits"]);

            return true;
        }

        /// <summary>
        /// Case-insensitive match on the limit name; when several limits share a type, the first in
        /// document order wins.
        /// </summary>
        private LicenseLimit GetLimit(string name) {
            foreach (LicenseLimit ll in limits) {
                if (ll.Name.ToLower() == name.ToLower()) {
                    return ll;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes state only for non-empty trial licenses, and only while it has not been loaded
        /// from or saved to disk, so first use is recorded once.
        /// </summary>
        internal void SaveLicenseState() {
            if (this.IsEmpty || !this.IsTrial) return;

            if (localState == null) this.InitializeLicenseState();
            
            if (!localState.Persistent)
                localState.Save();
        }

        internal string FileName {
            get { return fileName; }
        }

        /// <summary>
        /// Null until InitializeLicenseState runs; LimitTime relies on it being set.
        /// </summary>
        internal LicenseState LocalState {
            get { return localState; }
        }
    }
}
