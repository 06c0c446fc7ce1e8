using System;
using System.Windows.Forms;

namespace VALSANO.FuzzyDupesNet
{
    public partial class AboutForm : Form
    {
        private string pLicenseHolder = "";

        public AboutForm(string LicenseHolder)
        {
            InitializeComponent();
            pLicenseHolder = LicenseHolder;
        }

        private void AboutForm_Load(object sender, System.EventArgs e)
        {
            lblCopyRight.Text = "Copyright (c) by Example Tools GmbH, Musterstadt, 2002-2011";
            System.Reflection.Assembly assem = typeof(FuzzyDupes).Assembly;
            Version version = assem.GetName().Version;
            var strVersion = version.Major + "." + version.Minor + "." +
                version.Build;
            if (version.Revision > 0)
            {
                strVersion += " - Revision " + version.Revision;
            }
            lblVersion.Text = "Version " + strVersion;
            // Only an empty string selects the demo text. Otherwise the holder's name is appended
            // to the label's designer text, the demo group is hidden and the dialog shrinks to 292
            // pixels high.
            if (pLicenseHolder == "")
            {
                lblLicense.Text = "Demo Version";
            }
            else
            {
                lblLicense.Text += " " + pLicenseHolder;
                grpDemo.Visible = false;
                Height = 292;
            }
        }

        private void lblKSURL_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            modGlobal.OpenURL(lblKSURL.Text);
        }
    }
}
