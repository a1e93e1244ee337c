using System.Windows;
using System.Windows.Controls;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.Controls
{
    /// <summary>
    /// The playback time slider. Its template holds a ProgressBar part, an element whose
    /// ScaleTransform the page stretches to show how much of the media has been downloaded.
    /// </summary>
    [TemplatePart(Name = "ProgressBar", Type = typeof(FrameworkElement))]
    public class TimelineSlider : Slider
    {
        public FrameworkElement ProgressBar { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ProgressBar = GetTemplateChild("ProgressBar") as FrameworkElement;
        }
    }
}
