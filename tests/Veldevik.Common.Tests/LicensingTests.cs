/*
 * Exercises component licensing: design-time licenses read from XML files in a fixed shared
 * folder, runtime licenses carried as saved keys, and the license dialog. LicenseContext
 * subclasses force design-time mode or hand back a chosen key. A provider subclass fixes the
 * license kind and records the trial flag in place of the runtime dialog. Each test writes its
 * files under a per-instance name prefix, and Dispose deletes only those files and resets
 * DisplayScaling.Settings. Helpers build license XML and trial limits, and sign it with a
 * throwaway key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using Veldevik.Common.License;
using Xunit;

namespace Veldevik.Common.Tests
{
    // Keys are tied to the type's GUID, and Mono gives no GUID to a type without this attribute.
    [LicenseProvider(typeof(ComponentLicenseProvider)), Guid("5C0C4E38-2D3B-4F39-9E59-6A3A1C2E7B01")]
    public class LicensedComponent
    {
    }

    /// <summary>
    /// This type needs its own GUID because RunTimeKeyOfAnotherTypeThrows builds a key for it, and
    /// that key must differ from the one for LicensedComponent.
    /// </summary>
    [Guid("5C0C4E38-2D3B-4F39-9E59-6A3A1C2E7B02")]
    public class LicensingTests : IDisposable
    {
        /// <summary>
        /// Reports Designtime mode, so a provider takes its design-time path that looks for license
        /// files.
        /// </summary>
        class DesignTimeContext : LicenseContext
        {
            public override LicenseUsageMode UsageMode
            {
                get { return LicenseUsageMode.Designtime; }
            }
        }

        /// <summary>
        /// Returns the same key for any type or assembly, so a runtime check sees exactly the key
        /// the test built.
        /// </summary>
        class SavedKeyContext : LicenseContext
        {
            readonly string key;

            public SavedKeyContext(string key)
            {
                this.key = key;
            }

            public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly)
            {
                return key;
            }
        }

        /// <summary>
        /// Claims the CodeEditor kind and records isTrial instead of showing UI, so tests can read
        /// the flag that the runtime path passes to the dialog.
        /// </summary>
        class CodeEditorLicenseProvider : ComponentLicenseProvider
        {
            /// <summary>
            /// Stays null until the dialog hook is called.
            /// </summary>
            public bool? DialogTrialFlag;

            protected override LicenseKind LicenseKind
            {
                get { return LicenseKind.CodeEditor; }
            }

            protected override void DisplayRuntimeTrialDialog(string product, bool isTrial, bool isValid, string invalidReason)
            {
                DialogTrialFlag = isTrial;
            }
        }

        // The fixed folder that ComponentLicenseManager.CreateLicense searches.
        static readonly string LicenseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VeldeVikSoft\Licenses";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own prefix and Dispose
        /// removes only that test's files.
        /// </summary>
        readonly string prefix = "test-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // Undoes the scaling set by the dialog test, so later tests start with the default.
            DisplayScaling.Settings = null;
            if (Directory.Exists(LicenseFolder))
                foreach (var file in Directory.GetFiles(LicenseFolder, prefix + "*"))
                    File.Delete(file);
        }

        /// <summary>
        /// The limits text is inserted as raw inner XML of Limits; an empty string gives a license
        /// with no trial or time limit. The result is unsigned.
        /// </summary>
        static string LicenseXml(string serial, string version, string limits)
        {
            return "<License><SerialNumber>" + serial + "</SerialNumber><CreatedDate>2026-01-01</CreatedDate>" +
                "<Product>Code Editor - Universal</Product><Version>" + version + "</Version><Customer>Test</Customer>" +
                "<Seats>5</Seats><Limits>" + limits + "</Limits></License>";
        }

        /// <summary>
        /// Uses UTC and the sortable "s" format; negative days put endDate in the past, which makes
        /// an expired trial.
        /// </summary>
        static string TrialLimit(int days)
        {
            return "<Limit type=\"Trial\" endDate=\"" + DateTime.UtcNow.AddDays(days).ToString("s") + "\" />";
        }

        /// <summary>
        /// CreateDirectory does nothing if the folder already exists; the path is returned for
        /// tests that load the file directly.
        /// </summary>
        string WriteLicense(string name, string xml)
        {
            Directory.CreateDirectory(LicenseFolder);
            string fileName = Path.Combine(LicenseFolder, prefix + name + ".lic");
            File.WriteAllText(fileName, xml);
            return fileName;
        }

        /// <summary>
        /// Gives a signature that is well formed but made with a fresh random key. Validation must
        /// then fail on the key itself, not on a missing signature.
        /// </summary>
        static string SignWithOtherKey(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            using (var key = new RSACryptoServiceProvider(1024))
            {
                var signed = new SignedXml(doc) { SigningKey = key };
                var reference = new Reference("");
                // The enveloped transform leaves the Signature element out of the digest; this is
                // needed because the signature is then appended inside the signed document.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Calls the provider directly in design-time mode, without going through LicenseManager,
        /// and casts the result.
        /// </summary>
        DesignTimeLicense GetDesignTimeLicense(LicenseProvider provider)
        {
            return (DesignTimeLicense)provider.GetLicense(new DesignTimeContext(), typeof(LicensedComponent), null, true);
        }

        [Fact]
        public void DesignTimeWithoutLicenseFileIsRefused()
        {
            // CurrentContext is global, so the finally block clears it; otherwise later tests
            // would run in design-time mode.
            LicenseManager.CurrentContext = new DesignTimeContext();
            try
            {
                var license = (DesignTimeLicense)LicenseManager.Validate(typeof(LicensedComponent), null);
                Assert.True(license.IsEmpty);
                Assert.False(license.IsValid);
                Assert.Equal("No license was found.", license.InvalidReason);
            }
            finally
            {
                LicenseManager.CurrentContext = null;
            }
        }

        [Fact]
        public void RunTimeWithoutSavedKeyThrows()
        {
            // With the default runtime context and no saved key, Validate throws instead of
            // returning an empty license.
            var e = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedComponent)));
            Assert.Equal("No License information found.", e.Message);
        }

        [Fact]
        public void RunTimeKeyOfAnotherTypeThrows()
        {
            // A key built for LicensingTests must be rejected for LicensedComponent, because keys
            // are tied to the type's GUID.
            string key = new RuntimeLicense(typeof(LicensingTests), "Code Editor - Universal 2.1", false, false, "").LicenseKey;
            var e = Assert.Throws<LicenseException>(() => new ComponentLicenseProvider().GetLicense(new SavedKeyContext(key), typeof(LicensedComponent), null, true));
            Assert.Equal("License Key is invalid.", e.Message);
        }

        [Fact]
        public void RunTimeKeyKeepsItsTrialFlag()
        {
            // The saved key is built with trial set to true; the provider must return a
            // RuntimeLicense with the same key and pass true on to the dialog hook.
            var saved = new RuntimeLicense(typeof(LicensedComponent), "Code Editor - Universal 2.1", true, false, "");
            var provider = new CodeEditorLicenseProvider();

            var license = provider.GetLicense(new SavedKeyContext(saved.LicenseKey), typeof(LicensedComponent), null, true);

            Assert.IsType<RuntimeLicense>(license);
            Assert.Equal(saved.LicenseKey, license.LicenseKey);
            Assert.True(provider.DialogTrialFlag);
        }

        [Fact]
        public void LicenseFileWithWrongOrMissingSignatureIsRefused()
        {
            // A file signed with the wrong key still loads far enough to read its serial number,
            // but it is marked invalid.
            WriteLicense("signed", SignWithOtherKey(LicenseXml("S-SIGNED", "2.1", "")));
            var license = GetDesignTimeLicense(new CodeEditorLicenseProvider());
            Assert.Equal("S-SIGNED", license.SerialNumber);
            Assert.False(license.IsValid);
            Assert.Equal("License Key is invalid.", license.InvalidReason);

            var unsigned = new DesignTimeLicense(typeof(LicensedComponent), WriteLicense("unsigned", LicenseXml("S-UNSIGNED", "2.1", TrialLimit(10))));
            Assert.False(unsigned.Validate());
            Assert.Equal("License Key is invalid.", unsigned.InvalidReason);

            // The base provider gives an empty license here, even though the CodeEditor provider
            // above found these same files.
            Assert.True(GetDesignTimeLicense(new ComponentLicenseProvider()).IsEmpty);
        }

        [Fact]
        public void RulesReadFromTheFile()
        {
            var trial = new DesignTimeLicense(typeof(LicensedComponent), WriteLicense("trial", LicenseXml("S1", "2.1", TrialLimit(10))));
            Assert.True(trial.IsTrial);
            Assert.False(trial.IsExpired);
            Assert.Equal(10, trial.DaysLeft);
            // The "Universal" product name maps to the CodeEditor, WinForms and Wpf flags
            // combined.
            Assert.Equal(LicenseKind.CodeEditor | LicenseKind.CodeEditor_WinForms | LicenseKind.CodeEditor_Wpf, trial.LicenseKind);
            // The lookup matches "seats" to the Seats element, so names are case-insensitive, and
            // an absent element gives an empty string.
            Assert.Equal("5", trial.GetProperty("seats"));
            Assert.Equal("2026-01-01", trial.GetProperty("CreatedDate"));
            Assert.Equal(string.Empty, trial.GetProperty("Missing"));

            var expired = new DesignTimeLicense(typeof(LicensedComponent), WriteLicense("expired", LicenseXml("S2", "2.1", TrialLimit(-1))));
            Assert.True(expired.IsExpired);
            Assert.Equal(-1, expired.DaysLeft);

            string timeEnd = DateTime.UtcNow.AddDays(20).ToString("s");
            var timed = new DesignTimeLicense(typeof(LicensedComponent), WriteLicense("timed", LicenseXml("S3", "2.1",
                TrialLimit(10) + "<Limit type=\"Time\" trackingType=\"SpecificDate\" endDate=\"" + timeEnd + "\" />")));
            Assert.Equal(DateTime.Parse(timeEnd), timed.EndDate);

            // The lower-cased product name gives LicenseKind.None, so the product match is
            // case-sensitive. Version 1.0 is flagged as the wrong version. With no limits, EndDate
            // is MinValue, DaysLeft is 0, and the license is neither trial nor expired.
            var full = new DesignTimeLicense(typeof(LicensedComponent), WriteLicense("full", LicenseXml("S4", "1.0", "").Replace("Code Editor - Universal", "code editor - universal")));
            Assert.False(full.IsTrial);
            Assert.Equal(DateTime.MinValue, full.EndDate);
            Assert.Equal(0, full.DaysLeft);
            Assert.False(full.IsExpired);
            Assert.True(full.IsWrongVersion);
            Assert.Equal(LicenseKind.None, full.LicenseKind);
        }

        [Fact]
        public void CreateLicensePicksTheBestFile()
        {
            // Each step adds a file without removing earlier ones. A live trial beats an expired
            // one, an old-version full license beats the trial, and a current full license beats
            // all of them.
            var provider = new CodeEditorLicenseProvider();
            WriteLicense("expired", LicenseXml("EXPIRED", "2.1", TrialLimit(-1)));
            WriteLicense("trial", LicenseXml("TRIAL", "2.1", TrialLimit(10)));
            Assert.Equal("TRIAL", GetDesignTimeLicense(provider).SerialNumber);

            WriteLicense("old", LicenseXml("OLD", "1.0", ""));
            Assert.Equal("OLD", GetDesignTimeLicense(provider).SerialNumber);

            WriteLicense("full", LicenseXml("FULL", "2.1", ""));
            Assert.Equal("FULL", GetDesignTimeLicense(provider).SerialNumber);
        }

        [Fact]
        public void DialogLoadsItsResourcesAndScalesItsImages()
        {
            // Scaling is enabled with factor 2, and every picture on the dialog is then expected
            // at 96 by 96.
            DisplayScaling.Settings = new DisplayScalingSettings(true, 2f);
            using (var dialog = new LicenseDialog())
            {
                Assert.NotNull(dialog.Icon);
                // Picture boxes are collected both directly on the form and one level down inside
                // panels; together they must number four.
                var pictures = dialog.Controls.OfType<PictureBox>()
                    .Concat(dialog.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<PictureBox>())).ToList();
                Assert.Equal(4, pictures.Count);
                Assert.All(pictures, p => Assert.Equal(new Size(96, 96), p.Image.Size));
            }
        }
    }
}
