using System.Windows;
using System.Windows.Controls;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// Says that an update was downloaded and takes effect when the player starts again.
    /// </summary>
    public partial class UpdateWindow : UserControl
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ModalDialogController.Close(this, new ModalDialogEventArgs(0));
        }
    }
}
