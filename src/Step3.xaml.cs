/*
 * Final wizard page that shows the logo from logo.ico beside the executable; MainWindow wires its
 * CloseButton to close the window.
 */
using System;
using System.IO;
using System.Windows.Controls;

namespace InstallAIShieldNet_WPF
{
    /// <summary>
    /// Interaction logic for Step3.xaml
    /// </summary>
    public partial class Step3 : UserControl
    {
        public Step3()
        {
            InitializeComponent();
            // Set image logo

            var iconPath = Path.Combine(AppContext.BaseDirectory, "logo.ico");
            imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconPath));
        }
    }
}
