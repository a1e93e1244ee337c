using System.Windows;
using System.Windows.Controls;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// A modal message box over the page. Its only buttons are OK and its only icon is Error.
    /// </summary>
    public partial class MBox : UserControl
    {
        public enum Buttons
        {
            OK
        }

        public enum Icons
        {
            Error
        }

        private MBox(string title, string message)
        {
            InitializeComponent();
            tbTitle.Text = title;
            tbMessage.Text = message;
        }

        public static void Show(string title, string message, Buttons buttons, Icons icon, object owner = null)
        {
            ModalDialogController.Launch(new MBox(title, message), null, DialogStyle.Modal);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ModalDialogController.Close(this, new ModalDialogEventArgs(0));
        }
    }
}
