using System.Windows;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer
{
    /// <summary>
    /// The player's start: the main page becomes the root visual.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Startup += Application_Startup;
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            RootVisual = new MainPage();
        }
    }
}
