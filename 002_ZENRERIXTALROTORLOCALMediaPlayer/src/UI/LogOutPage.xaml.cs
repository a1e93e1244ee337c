using System.Windows;
using System.Windows.Controls;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// Asks to confirm a logout. closeButton is false when the user confirmed, true when the
    /// dialog was cancelled or closed.
    /// </summary>
    public partial class LogOutPage : UserControl
    {
        public bool closeButton = true;

        public LogOutPage()
        {
            InitializeComponent();
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            closeButton = false;
            ModalDialogController.Close(this, new ModalDialogEventArgs(0));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            closeButton = true;
            ModalDialogController.Close(this, new ModalDialogEventArgs(ModalDialogEventArgs.Result.Cancel));
        }
    }
}
