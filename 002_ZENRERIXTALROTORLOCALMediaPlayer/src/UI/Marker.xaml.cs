using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// A timeline marker drawn over the time slider: an arrow and its text. A click raises
    /// Clicked with the marker.
    /// </summary>
    public partial class Marker : UserControl
    {
        public delegate void MarkerEventHandler(object sender, TimelineMarker m);

        public event MarkerEventHandler Clicked;

        public TimelineMarker TimelineMarker { get; set; }

        public Marker()
        {
            InitializeComponent();
            MouseLeftButtonUp += (s, e) =>
            {
                if (Clicked != null)
                {
                    Clicked(this, TimelineMarker);
                }
            };
        }
    }
}
