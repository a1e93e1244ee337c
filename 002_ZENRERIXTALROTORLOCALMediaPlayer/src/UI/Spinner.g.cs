#pragma warning disable 1591

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI {
    public class Spinner : System.Windows.Controls.UserControl {
        
        internal System.Windows.Media.Animation.Storyboard Animation;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Shapes.Path p1;
        
        internal System.Windows.Shapes.Path p2;
        
        internal System.Windows.Shapes.Path p3;
        
        internal System.Windows.Shapes.Path p4;
        
        internal System.Windows.Shapes.Path p5;
        
        internal System.Windows.Shapes.Path p6;
        
        internal System.Windows.Shapes.Path p7;
        
        internal System.Windows.Shapes.Path p8;
        
        private bool _contentLoaded;
        
        public Spinner() {
            InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ZENRERIX.TALROTOR.LOCAL.MediaPlayer;component/UI/Spinner.xaml", System.UriKind.Relative));
            this.Animation = ((System.Windows.Media.Animation.Storyboard)(this.FindName("Animation")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.p1 = ((System.Windows.Shapes.Path)(this.FindName("p1")));
            this.p2 = ((System.Windows.Shapes.Path)(this.FindName("p2")));
            this.p3 = ((System.Windows.Shapes.Path)(this.FindName("p3")));
            this.p4 = ((System.Windows.Shapes.Path)(this.FindName("p4")));
            this.p5 = ((System.Windows.Shapes.Path)(this.FindName("p5")));
            this.p6 = ((System.Windows.Shapes.Path)(this.FindName("p6")));
            this.p7 = ((System.Windows.Shapes.Path)(this.FindName("p7")));
            this.p8 = ((System.Windows.Shapes.Path)(this.FindName("p8")));
        }
    }
}

#pragma warning restore 1591
