/*
 * Shows the update address as a link button, and closes itself through ModalDialogController when
 * the user dismisses it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// Shows where the new version of the player is installed from.
    /// </summary>
    public partial class ManualSetup : UserControl
    {
        public ManualSetup(string updateUrl)
        {
            InitializeComponent();
            btnUpdateUrl.Content = updateUrl;
            // RelativeOrAbsolute accepts a relative address as well as an absolute one.
            btnUpdateUrl.NavigateUri = new Uri(updateUrl, UriKind.RelativeOrAbsolute);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Close does nothing unless this control was shown through
            // ModalDialogController.Launch.
            ModalDialogController.Close(this, new ModalDialogEventArgs(ModalDialogEventArgs.Result.Cancel));
        }
    }
}
