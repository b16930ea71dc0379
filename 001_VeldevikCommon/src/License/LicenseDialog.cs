/*
 * Shows a modal licensing notice for an expired, invalid or running trial at design time, and for
 * an application built with a trial or invalid license at run time. Each static entry point builds
 * a fresh dialog, fills the title, message and days labels, moves or hides the Buy, Activate and
 * Continue controls, and shows it modally. The three design-time entry points first call
 * AlreadyDisplayed, which keeps a per-user registry timestamp and suppresses the dialog if it was
 * shown within the past 60 minutes. The runtime entry point skips that check and ends the process
 * after the dialog closes when the license is invalid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

#pragma warning disable 1591

namespace Veldevik.Common.License
{
    public class LicenseDialog : Form
    {
        /// <summary>
        /// Opened by both the Buy label and its icon, since both Click events go to lblBuy_Click.
        /// </summary>
        const string OrderUrl = "http://www.obvodor.example/buy";

        Label lblMessage;
        Label lblDays;
        Label lblProduct;
        Panel panel1;
        PictureBox pictureBox1;
        Label lblBuy;
        Label lblActivate;
        Label lblContinue;
        Label label1;
        Label lblUrl;
        Label lblCopyright;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The three icons sit above their labels, and each icon's Click is wired to the same
        /// handler as its label.
        /// </summary>
        PictureBox imBuy;
        PictureBox imActivate;
        PictureBox imContinue;

        public LicenseDialog()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the controls passed in through this form already
            // exist.
            DisplayScalingHelper.AdjustControlImagesDpiScale(this);
        }

        /// <summary>
        /// When EndDate is DateTime.MinValue the days line reads just "Evaluation period expired."
        /// The Continue label becomes "Close" and is recentred under its icon.
        /// </summary>
        public static void DisplayExpired(Type type, DesignTimeLicense license)
        {
            if (AlreadyDisplayed())
                return;

            LicenseDialog dlg = new LicenseDialog();
            dlg.lblProduct.Text = GetTitleWithVersion();
            dlg.lblMessage.Text = String.Format("You are using evaluation version of VeldeVik {0} component library.", GetDisplayProduct(license.Product));
            dlg.lblDays.Text = String.Format("Evaluation period {0}.", license.EndDate != DateTime.MinValue ? "expired on " + license.EndDate.ToShortDateString() : "expired");
            dlg.lblDays.Visible = true;
            dlg.lblContinue.Text = "Close";
            // Centres the label under the icon from the label's current Width; for example, an
            // icon at X 434 of width 64 and a label 40 wide give 434 + (64 - 40) / 2 = 446.
            dlg.lblContinue.Location = new Point(dlg.imContinue.Location.X + (dlg.imContinue.Width - dlg.lblContinue.Width) / 2, dlg.lblContinue.Location.Y);
            dlg.ShowDialog();
        }

        /// <summary>
        /// The message is "product - reason", or the reason alone when Product is null or empty;
        /// the days label stays hidden.
        /// </summary>
        public static void DisplayInvalid(Type type, DesignTimeLicense license)
        {
            if (AlreadyDisplayed())
                return;
            LicenseDialog dlg = new LicenseDialog();
            dlg.Text = "Invalid License";
            dlg.lblProduct.Text = GetTitleWithVersion();
            if (!String.IsNullOrEmpty(license.Product))
                dlg.lblMessage.Text = String.Format("{0} - {1}", GetDisplayProduct(license.Product), license.InvalidReason);
            else
                dlg.lblMessage.Text = license.InvalidReason;
            dlg.lblContinue.Text = "Close";
            dlg.lblContinue.Location = new Point(dlg.imContinue.Location.X + (dlg.imContinue.Width - dlg.lblContinue.Width) / 2, dlg.lblContinue.Location.Y);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Keeps all three buttons and the default "Continue Evaluation" text, adding only the
        /// remaining-days line.
        /// </summary>
        public static void ContinueTrial(Type type, DesignTimeLicense license)
        {
            if (AlreadyDisplayed())
                return;
            LicenseDialog dlg = new LicenseDialog();

            dlg.lblProduct.Text = GetTitleWithVersion();
            dlg.lblMessage.Text = String.Format("You are using evaluation version of VeldeVik {0} component library.", GetDisplayProduct(license.Product));
            dlg.lblDays.Text = String.Format("You have {0} days remaining.", license.DaysLeft);
            dlg.lblDays.Visible = true;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Has no time throttle, so every call shows the dialog.
        /// </summary>
        public static void DisplayRuntimeTrial(string product, bool isTrial, bool isValid, string invalidReason)
        {
            LicenseDialog dlg = new LicenseDialog();
            dlg.Text = !isValid ? "Invalid License" : "Evaluation verion";
            string version = String.Empty;
            // Splits a trailing version off the product name, for example "Grid 3.1" into "Grid"
            // and "3.1", and the title then uses that version rather than ProductInformation.
            ParseProductVersion(ref product, ref version);
            dlg.lblProduct.Text = GetTitleWithVersion(version);

            // Left empty when isTrial is false, so for a non-trial invalid license the message
            // holds only the reason and the termination notice.
            string message = isTrial ? String.Format("This application was created with evaluation version of VeldeVik {0} component library.", GetDisplayProduct(product)) : String.Empty;
            if (!isValid)
            {
                dlg.lblDays.Text = String.Format("{0} {1}", invalidReason, "Application will now terminate.");
                dlg.lblDays.Visible = true;
                message += (!String.IsNullOrEmpty(message) ? " " : String.Empty) + String.Format("{0}\r\n{1}", invalidReason, "Application will now terminate.");
            }
            dlg.lblMessage.Text = message;

            dlg.lblActivate.Hide();
            dlg.lblBuy.Hide();

            dlg.lblContinue.Text = isValid ? "Continue" : "Close";
            // Moves the Continue icon into the middle slot freed by the hidden Activate icon
            // before centring the label under it.
            dlg.imContinue.Location = dlg.imActivate.Location;
            dlg.lblContinue.Location = new Point(dlg.imContinue.Location.X + (dlg.imContinue.Width - dlg.lblContinue.Width) / 2, dlg.lblContinue.Location.Y);
            dlg.imActivate.Hide();
            dlg.imBuy.Hide();

            dlg.ShowDialog();
            // Runs only after the modal dialog returns; Kill ends the process without a normal
            // shutdown.
            if (!isValid)
                Process.GetCurrentProcess().Kill();
        }

        #region Utility methods

        /// <summary>
        /// Lets only one thread in this process at a time read, compare and rewrite the registry
        /// timestamp.
        /// </summary>
        static object lockObj = new object();

        /// <summary>
        /// Opens or creates the key for writing; if that fails it returns false, so the dialog is
        /// shown. A missing or unparseable stored time also counts as not shown. The timestamp is
        /// rewritten only when the result is false, so the 60-minute window runs from the last real
        /// display.
        /// </summary>
        protected static bool AlreadyDisplayed()
        {
            lock (lockObj)
            {
                string keyPath = @"SOFTWARE\VeldeVik Software\";
                string valueName = "LastTrialDialogTime";

                RegistryKey reg = null;
                try
                {
                    reg = Registry.CurrentUser.OpenSubKey(keyPath, true) ?? Registry.CurrentUser.CreateSubKey(keyPath);
                }
                catch { }
                if (reg == null)
                    return false;

                bool alreadyDisplayed;

                string lastDisplayTime = reg.GetValue(valueName, null) as string;
                DateTimeConverter dtc = new DateTimeConverter();
                if (String.IsNullOrEmpty(lastDisplayTime))
                    alreadyDisplayed = false;
                else
                {
                    try
                    {
                        // Math.Abs also suppresses when the stored time is up to 60 minutes ahead;
                        // for example, stored 10:00 and now 10:45 give 45 < 60, true, but at 11:00
                        // 60 is not < 60, so the dialog shows and the time is reset.
                        alreadyDisplayed = Math.Abs((DateTime.Now - (DateTime)dtc.ConvertFromString(null, CultureInfo.InvariantCulture, lastDisplayTime)).TotalMinutes) < 60;
                    }
                    catch { alreadyDisplayed = false; }
                }
                if (!alreadyDisplayed)
                    reg.SetValue(valueName, dtc.ConvertToString(null, CultureInfo.InvariantCulture, DateTime.Now), RegistryValueKind.String);
                reg.Close();
                return alreadyDisplayed;
            }
        }

        protected static string GetTitleWithVersion()
        {
            // Uses only the Major and Minor parts of ProductVersion.
            return String.Format("Extensibility Studio {0} {1}", ProductInformation.ProductVersion.Major, ProductInformation.ProductVersion.Minor);
        }

        protected static string GetTitleWithVersion(string version)
        {
            return String.Format("Extensibility Studio {0}", version);
        }

        protected static string GetDisplayProduct(string product)
        {
            return !String.IsNullOrEmpty(product) ? product : "Software";
        }

        /// <summary>
        /// Takes the text after the last space as the version only if it starts with a digit; "Grid
        /// Pro", "Grid " and "Grid" all leave product unchanged and version empty.
        /// </summary>
        protected static void ParseProductVersion(ref string product, ref string version)
        {
            int pos = product.LastIndexOf(" ");
            if (pos >= 0)
            {
                version = product.Substring(pos + 1);
                char c = version != string.Empty ? version[0] : '\x0';
                if (c >= '0' && c <= '9')
                    product = product.Substring(0, pos).Trim();
                else
                    version = String.Empty;
            }
            else
                version = String.Empty;
        }

        /// <summary>
        /// Reads Path, Product and Version from the machine key, using Wow6432Node on a 64-bit OS;
        /// Path "D:\Apps", Product "Studio" and Version "2.0" give "D:\Apps\Studio 2.0". Without
        /// Path or Product it falls back to a fixed Program Files (x86) folder named with
        /// ProductVersion Major.Minor.
        /// </summary>
        protected static string GetSetupFilePath()
        {
            string keyName = Environment.Is64BitOperatingSystem ? @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\VeldeVik Software\" : @"HKEY_LOCAL_MACHINE\SOFTWARE\VeldeVik Software\";

            string path = (string)Registry.GetValue(keyName, "Path", null);
            string product = (string)Registry.GetValue(keyName, "Product", null);
            string version = (string)Registry.GetValue(keyName, "Version", null);

            if (!String.IsNullOrEmpty(path) && !String.IsNullOrEmpty(product))
            {
                if (!String.IsNullOrEmpty(version))
                    product += " " + version;
                return Path.Combine(path, product);
            }
            Version versionNumber = ProductInformation.ProductVersion;
            return String.Format(@"C:\Program Files (x86)\VeldeVik Software\Extensibility Studio {0}.{1}", versionNumber.Major, versionNumber.Minor);
        }

        #endregion

        #region Event handlers

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape with no modifier closes the form, and returning true marks the key as
            // handled.
            if (Control.ModifierKeys == 0 && keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }

        private void lblBuy_Click(object sender, EventArgs e)
        {
            try
            {
                // Any failure to launch is swallowed, leaving the dialog open with no message.
                Process.Start(OrderUrl);
            }
            catch
            {
            }
        }

        private void lblActivate_Click(object sender, EventArgs e)
        {
            // Looks for the tool in the Bin folder under the install path; the dialog closes only
            // when the file exists and was started.
            string activation = Path.Combine(GetSetupFilePath(), @"Bin\LicenseActivation.exe");
            FileInfo info = new FileInfo(activation);
            if (info.Exists)
            {
                Process.Start(activation);
                Close();
            }
            else
                MessageBox.Show("Could not find license activation utility");
        }

        private void lblContinue_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void lblUrl_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens whatever text the footer link label currently shows.
                Process.Start(lblUrl.Text);
            }
            catch
            {
            }
        }
        #endregion

        #region Designer's code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the fixed layout whose positions the static methods read for centring; lblDays
        /// starts hidden and each icon's Click shares its label's handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseDialog));
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblDays = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblUrl = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblBuy = new System.Windows.Forms.Label();
            this.lblActivate = new System.Windows.Forms.Label();
            this.lblContinue = new System.Windows.Forms.Label();
            this.imBuy = new System.Windows.Forms.PictureBox();
            this.imActivate = new System.Windows.Forms.PictureBox();
            this.imContinue = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imBuy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imActivate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imContinue)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(31, 71);
            this.lblMessage.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Size = new System.Drawing.Size(512, 40);
            this.lblMessage.TabIndex = 14;
            this.lblMessage.Text = "You\'re using evalutaion version of VeldeVik Software component library.";
            // 
            // lblDays
            // 
            this.lblDays.Location = new System.Drawing.Point(31, 111);
            this.lblDays.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblDays.Name = "lblDays";
            this.lblDays.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDays.ForeColor = System.Drawing.Color.Red;
            this.lblDays.Size = new System.Drawing.Size(512, 40);
            this.lblDays.TabIndex = 14;
            this.lblDays.Text = "You have 30 day(s) remaining.";
            this.lblDays.Visible = false;
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProduct.Location = new System.Drawing.Point(30, 26);
            this.lblProduct.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(212, 30);
            this.lblProduct.TabIndex = 28;
            this.lblProduct.Text = "Extensibility Studio";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.lblUrl);
            this.panel1.Controls.Add(this.lblCopyright);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(12, 274);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(548, 79);
            this.panel1.TabIndex = 29;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(19, 44);
            this.label1.Margin = new System.Windows.Forms.Padding(12, 0, 12, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(119, 19);
            this.label1.TabIndex = 35;
            this.label1.Text = "All rights reserved\r\n";
            // 
            // lblUrl
            // 
            this.lblUrl.AutoSize = true;
            this.lblUrl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblUrl.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUrl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblUrl.Location = new System.Drawing.Point(194, 44);
            this.lblUrl.Margin = new System.Windows.Forms.Padding(12, 0, 12, 0);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(180, 19);
            this.lblUrl.TabIndex = 34;
            this.lblUrl.Text = "http://www.obvodor.example";
            this.lblUrl.Click += new System.EventHandler(this.lblUrl_Click);
            // 
            // lblCopyright
            // 
            this.lblCopyright.AutoSize = true;
            this.lblCopyright.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCopyright.Location = new System.Drawing.Point(19, 16);
            this.lblCopyright.Margin = new System.Windows.Forms.Padding(12, 0, 12, 0);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(355, 19);
            this.lblCopyright.TabIndex = 33;
            this.lblCopyright.Text = "Copyright © 2016 -2017 VELDEVIK SOFTWARE PTY LTD\r\n";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.ErrorImage = null;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(431, 16);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 49);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 28;
            this.pictureBox1.TabStop = false;
            // 
            // lblBuy
            // 
            this.lblBuy.AutoSize = true;
            this.lblBuy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblBuy.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBuy.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(179)))), ((int)(((byte)(205)))));
            this.lblBuy.Location = new System.Drawing.Point(70, 227);
            this.lblBuy.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblBuy.Name = "lblBuy";
            this.lblBuy.Size = new System.Drawing.Size(69, 19);
            this.lblBuy.TabIndex = 31;
            this.lblBuy.Text = "Buy Now";
            this.lblBuy.Click += new System.EventHandler(this.lblBuy_Click);
            // 
            // lblActivate
            // 
            this.lblActivate.AutoSize = true;
            this.lblActivate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblActivate.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblActivate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(179)))), ((int)(((byte)(205)))));
            this.lblActivate.Location = new System.Drawing.Point(232, 227);
            this.lblActivate.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblActivate.Name = "lblActivate";
            this.lblActivate.Size = new System.Drawing.Size(116, 19);
            this.lblActivate.TabIndex = 32;
            this.lblActivate.Text = "Activate License";
            this.lblActivate.Click += new System.EventHandler(this.lblActivate_Click);
            // 
            // lblContinue
            // 
            this.lblContinue.AutoSize = true;
            this.lblContinue.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblContinue.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContinue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(179)))), ((int)(((byte)(205)))));
            this.lblContinue.Location = new System.Drawing.Point(398, 227);
            this.lblContinue.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lblContinue.Name = "lblContinue";
            this.lblContinue.Size = new System.Drawing.Size(141, 19);
            this.lblContinue.TabIndex = 33;
            this.lblContinue.Text = "Continue Evaluation";
            this.lblContinue.Click += new System.EventHandler(this.lblContinue_Click);
            // 
            // imBuy
            // 
            this.imBuy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imBuy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imBuy.ErrorImage = null;
            this.imBuy.Image = ((System.Drawing.Image)(resources.GetObject("imBuy.Image")));
            this.imBuy.Location = new System.Drawing.Point(71, 151);
            this.imBuy.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.imBuy.Name = "imBuy";
            this.imBuy.Size = new System.Drawing.Size(64, 64);
            this.imBuy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imBuy.TabIndex = 36;
            this.imBuy.TabStop = false;
            this.imBuy.Click += new System.EventHandler(this.lblBuy_Click);
            // 
            // imActivate
            // 
            this.imActivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imActivate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imActivate.ErrorImage = null;
            this.imActivate.Image = ((System.Drawing.Image)(resources.GetObject("imActivate.Image")));
            this.imActivate.Location = new System.Drawing.Point(257, 151);
            this.imActivate.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.imActivate.Name = "imActivate";
            this.imActivate.Size = new System.Drawing.Size(64, 64);
            this.imActivate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imActivate.TabIndex = 37;
            this.imActivate.TabStop = false;
            this.imActivate.Click += new System.EventHandler(this.lblActivate_Click);
            // 
            // imContinue
            // 
            this.imContinue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imContinue.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imContinue.ErrorImage = null;
            this.imContinue.Image = ((System.Drawing.Image)(resources.GetObject("imContinue.Image")));
            this.imContinue.Location = new System.Drawing.Point(434, 151);
            this.imContinue.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.imContinue.Name = "imContinue";
            this.imContinue.Size = new System.Drawing.Size(64, 64);
            this.imContinue.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imContinue.TabIndex = 38;
            this.imContinue.TabStop = false;
            this.imContinue.Click += new System.EventHandler(this.lblContinue_Click);
            // 
            // LicenseDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(572, 365);
            this.Controls.Add(this.imContinue);
            this.Controls.Add(this.imActivate);
            this.Controls.Add(this.imBuy);
            this.Controls.Add(this.lblContinue);
            this.Controls.Add(this.lblActivate);
            this.Controls.Add(this.lblBuy);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblDays);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
            this.Name = "LicenseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Evaluation version";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imBuy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imActivate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imContinue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
