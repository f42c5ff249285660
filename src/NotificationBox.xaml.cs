/*
 * Shows a modal message window centered on its owner and draggable by its border. Show blocks
 * until the window closes and returns true only when it was closed through CloseButton, which sets
 * DialogResult.
 */
using System.Windows;

namespace InstallAIShieldNet_WPF
{
    /// <summary>
    /// Interaction logic for NotificationBox.xaml
    /// </summary>
    public partial class NotificationBox : Window
    {
        public NotificationBox(string Message)
        {
            InitializeComponent();
            txtMessage.Text = Message;
        }
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        public static bool Show(Window owner, string message)
        {
            var popup = new NotificationBox(message)
            {
                Owner = owner,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            // ShowDialog returns null when the window closes without DialogResult being set, and
            // that comparison maps null to false.
            return popup.ShowDialog() == true;
        }
    }
}
