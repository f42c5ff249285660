/*
 * First wizard page: shows the logo and the license agreement text, and enables the Next button
 * only while the agreement checkbox is ticked by the user. MainWindow attaches its own handlers to
 * NextButton and CancelButton after constructing it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace InstallAIShieldNet_WPF
{
    /// <summary>
    /// Interaction logic for Step1.xaml
    /// </summary>
    public partial class Step1 : System.Windows.Controls.UserControl
    {
        public Step1()
        {
            InitializeComponent();
            // Set image logo

            var iconPath = Path.Combine(AppContext.BaseDirectory, "logo.ico");
            // The logo comes from logo.ico in the executable's folder, passed as an absolute file
            // URI built from AppContext.BaseDirectory.
            imgLogo.Source = new BitmapImage(new Uri(iconPath));
        }
        /// <summary>
        /// Runs on the Loaded event, so the checkbox and text are set each time this control is
        /// shown; because MainWindow builds a new Step1 whenever the user goes back from step 2,
        /// the box is ticked again after Back.
        /// </summary>
        private void Step1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting IsChecked in code does not raise Click, so this line does not run
            // LicenseAgreementCheckBox_Click and NextButton keeps whatever enabled state the XAML
            // gives it until the user clicks the box.
            LicenseAgreementCheckBox.IsChecked = true;
            // The agreement is built as one string with Environment.NewLine between pieces, so
            // each piece starts on its own line in txtLicense and the text is replaced, not
            // appended, on every Loaded.
            txtLicense.Text = "License Agreement for AI ShieldNet Zero - Day Endpoint Protection and Antivirus" + Environment.NewLine +
                "IMPORTANT – READ CAREFULLY This License Agreement(\"Agreement\") is a legal agreement between you (\"Customer\" or \"Licensee\") and [Your Company Name] (\"Licensor\") governing the use of AI ShieldNet Zero-Day Endpoint Protection and Antivirus Software (\"Software\"). By installing, copying, or otherwise using the Software, you agree to be bound by the terms of this Agreement. If you do not agree to the terms of this Agreement, do not install or use the Software." + Environment.NewLine +
                "1. Grant of License Subject to the terms of this Agreement, Licensor grants to the Licensee a non-exclusive, non-transferable, limited license to install and use the Software solely for internal business purposes. This Software includes, but is not limited to, protection against viruses, malware, known threats, unknown threats, and zero-day attacks." + Environment.NewLine +
                "2. License Restrictions Licensee shall not:" + Environment.NewLine +
                "Copy, modify, or create derivative works of the Software. Reverse engineer, decompile, or disassemble the Software. Rent, lease, sell, sublicense, or transfer the Software to any third party. Use the Software to provide services to third parties without express permission from Licensor. 3. Installation and Authentication To install the Software, the Licensee must provide a valid company username and password, ensuring that the installation is authorized for use within the Licensee's organization. This authentication step is mandatory and ensures compliance with security protocols and proper license registration." + Environment.NewLine +
                "4. Term and Termination This Agreement is effective upon the installation of the Software and shall continue unless terminated by either party. Licensor may terminate this Agreement if the Licensee fails to comply with any term of this Agreement. Upon termination, the Licensee must cease all use of the Software and uninstall it from all devices." + Environment.NewLine +
                "5. Updates and Support Licensor may provide updates to the Software from time to time, including virus definitions, security patches, and feature enhancements. Such updates are provided in accordance with Licensor’s update policies and are subject to the terms of this Agreement." + Environment.NewLine +
                "6. Limited Warranty Licensor warrants that the Software will perform substantially in accordance with its documentation for a period of contract days from the date of installation. If the Software does not meet this warranty, Licensee's exclusive remedy will be, at Licensor's discretion, either repair or replacement of the Software or a refund of the license fee." + Environment.NewLine +
                "7. Disclaimer of Warranties EXCEPT AS EXPRESSLY PROVIDED IN THIS AGREEMENT, THE SOFTWARE IS PROVIDED \"AS IS\" WITHOUT WARRANTY OF ANY KIND, EITHER EXPRESS OR IMPLIED, INCLUDING BUT NOT LIMITED TO IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, OR NON-INFRINGEMENT." + Environment.NewLine +
                "8. Limitation of Liability To the maximum extent permitted by law, in no event shall Licensor be liable for any special, incidental, indirect, or consequential damages whatsoever (including, but not limited to, damages for loss of profits, business interruption, loss of information, or any other pecuniary loss) arising out of the use or inability to use the Software, even if Licensor has been advised of the possibility of such damages." + Environment.NewLine +
                "9. Data Privacy Licensee acknowledges that the Software may collect and process certain data in connection with its functionality, including virus and malware information. Licensee agrees to Licensor’s collection, processing, and storage of such data in accordance with applicable data privacy laws and Licensor's privacy policy." + Environment.NewLine +
                "10. Governing Law This Agreement shall be governed by and construed in accordance with the laws of [Jurisdiction], without regard to its conflict of law principles." + Environment.NewLine +
                "11. Entire Agreement This Agreement constitutes the entire agreement between the parties with respect to the use of the Software and supersedes all prior or contemporaneous agreements, whether written or oral, relating to the subject matter of this Agreement. By proceeding with the installation, you acknowledge that you have read and agree to the terms of this License Agreement.";
        }

        /// <summary>
        /// Handles only user clicks on the checkbox; IsChecked is a nullable bool, and comparing it
        /// with true keeps Next disabled for both the unchecked and the indeterminate state.
        /// </summary>
        private void LicenseAgreementCheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            NextButton.IsEnabled = LicenseAgreementCheckBox.IsChecked == true;
        }
    }
}
