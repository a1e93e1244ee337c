/*
 * Dialog that shows the version read from a newly built Config and closes through
 * ModalDialogController.
 */
using System.Windows;
using System.Windows.Controls;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// Shows the player's version, Config.VERSION.
    /// </summary>
    public partial class VersionInfo : UserControl
    {
        public VersionInfo()
        {
            InitializeComponent();
            tbVersion.Text = string.Format("talrotor player {0}", new Config().VERSION);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is the only result this dialog reports.
            ModalDialogController.Close(this, new ModalDialogEventArgs(ModalDialogEventArgs.Result.Cancel));
        }
    }
}
