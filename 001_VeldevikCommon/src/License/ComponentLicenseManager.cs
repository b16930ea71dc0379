/*
 * Finds the best license for a component type by scanning license files in a shared application
 * data folder, and reports license status through dialogs. CreateLicense has SearchLicenses load,
 * filter, validate and sort the candidate licenses for the requested kind, then takes the last one
 * as the best. With no candidate it falls back to a license built with an empty path.
 * ValidateLicense works from whatever license LicenseManager returns and picks a dialog from its
 * trial, valid and expired flags.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace Veldevik.Common.License
{
    /// <summary>
    /// Mananges registration data.
    /// </summary>
    public static class ComponentLicenseManager
    {
        ///<summary>
        /// Creates a new license for the specified type.
        ///</summary>
        ///<param name="type">Type of class that will use the license.</param>
        ///<param name="licenseKind">License kind you want to retrieve.</param>
        ///<returns>License with the best status from the stored list.</returns>
        public static DesignTimeLicense CreateLicense(Type type, LicenseKind licenseKind)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VeldeVikSoft\Licenses";
            List<DesignTimeLicense> list = SearchLicenses(folder, type, licenseKind);
            // Sorting is ascending, so the last item is the best match; an empty list gives null
            // and the fallback below.
            DesignTimeLicense license = (list.Count > 0) ? list[list.Count - 1] : null;
            if (license == null)
                license = new DesignTimeLicense(type, string.Empty);
            license.Validate();

            // Only a non-empty trial license has its state saved.
            if (!license.IsEmpty && license.IsTrial)
                license.SaveLicenseState();

            return license;
        }

        /// <summary>
        /// Validates license.
        /// Informs the developer of license status and error messages via LicenseDialog.
        /// </summary>
        public static void ValidateLicense(Type type, object instance)
        {
            // The as-cast gives null for any other license type, and then no dialog is shown.
            DesignTimeLicense license = LicenseManager.Validate(type, instance) as DesignTimeLicense;
            if (license != null)
            {
                if (license.IsTrial)
                {
                    if (license.IsValid)
                        LicenseDialog.ContinueTrial(type, license);
                    else if (license.IsExpired)
                        LicenseDialog.DisplayExpired(type, license);
                    else
                        LicenseDialog.DisplayInvalid(type, license);
                }
                else
                {
                    // A non-trial license shows a dialog only when it is invalid; expiry is not
                    // checked separately here.
                    if (!license.IsValid)
                        LicenseDialog.DisplayInvalid(type, license);
                }
            }
        }

        private static List<DesignTimeLicense> SearchLicenses(string folder, Type type, LicenseKind licenseKind)
        {
            List<DesignTimeLicense> res = new List<DesignTimeLicense>();
            if (Directory.Exists(folder))
            {
                DirectoryInfo dir = new DirectoryInfo(folder);
                FileInfo[] files = dir.GetFiles("*.lic");
                foreach (FileInfo file in files)
                {
                    DesignTimeLicense license = new DesignTimeLicense(type, file.FullName);
                    if (!license.IsEmpty)
                    {
                        // A file matches if its kind shares any flag bit with the requested kind,
                        // so requesting None matches nothing.
                        if ((licenseKind & license.LicenseKind) != 0)
                        {
                            license.Validate();
                            res.Add(license);
                        }
                    }
                }
            }
            res.Sort(new LicenseComparer());
            return res;
        }

        internal class LicenseComparer : Comparer<DesignTimeLicense>
        {
            public override int Compare(DesignTimeLicense x, DesignTimeLicense y)
            {

                int exp1 = (x.IsExpired) ? 0 : 1;
                int exp2 = (y.IsExpired) ? 0 : 1;

                // wrv is 0 only for a non-trial license with the wrong version, so such licenses
                // sort before other non-trial ones.
                int wrv1 = !(x.IsTrial || !x.IsWrongVersion) ? 0 : 1;
                int wrv2 = !(y.IsTrial || !y.IsWrongVersion) ? 0 : 1;

                int trl1 = (x.IsTrial) ? 0 : 1;
                int trl2 = (y.IsTrial) ? 0 : 1;

                // Keys in priority order: non-trial over trial, then right version, then not
                // expired, then the higher kind value. For example, a valid trial (trl 0) against
                // an expired full license (trl 1) gives -1, so the full license sorts last and
                // wins.
                int res = trl1 - trl2;
                if (res == 0)
                    res = wrv1 - wrv2;
                if (res == 0)
                    res = exp1 - exp2;

                if (res == 0)
                    res = (int)x.LicenseKind - (int)y.LicenseKind;

                return res;
            }
        }
    }
}
