using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    public enum DialogStyle
    {
        Modal,
        NonModal
    }

    /// <summary>
    /// The panel that dialogs are laid over; the page sets it to its root grid.
    /// </summary>
    public static class ModalControl
    {
        public static Panel ParentHost { get; set; }
    }

    public class ModalDialogEventArgs : EventArgs
    {
        public enum Result
        {
            Cancel
        }

        public ModalDialogEventArgs(int result)
        {
        }

        public ModalDialogEventArgs(Result result)
        {
        }
    }

    /// <summary>
    /// Shows dialogs centred over ModalControl.ParentHost. A modal dialog sits on a dimmed layer
    /// that takes every click outside it; a non-modal one leaves the page usable. Close removes
    /// the dialog and calls the handler given to Launch with the dialog as sender.
    /// </summary>
    public static class ModalDialogController
    {
        private class OpenDialog
        {
            public Grid Layer;
            public EventHandler<ModalDialogEventArgs> Closed;
        }

        private static readonly Dictionary<UIElement, OpenDialog> openDialogs = new Dictionary<UIElement, OpenDialog>();

        public static void Launch<T>(T content, EventHandler<ModalDialogEventArgs> closed, DialogStyle style) where T : UIElement
        {
            Panel host = ModalControl.ParentHost;
            Grid layer = new Grid();
            if (style == DialogStyle.Modal)
            {
                layer.Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            }
            Grid hostGrid = host as Grid;
            if (hostGrid != null)
            {
                Grid.SetColumnSpan(layer, Math.Max(1, hostGrid.ColumnDefinitions.Count));
                Grid.SetRowSpan(layer, Math.Max(1, hostGrid.RowDefinitions.Count));
            }
            Canvas.SetZIndex(layer, 10000 + openDialogs.Count);

            FrameworkElement element = content as FrameworkElement;
            if (element != null)
            {
                element.HorizontalAlignment = HorizontalAlignment.Center;
                element.VerticalAlignment = VerticalAlignment.Center;
            }
            layer.Children.Add(content);
            host.Children.Add(layer);
            openDialogs[content] = new OpenDialog { Layer = layer, Closed = closed };
        }

        public static void Close<T>(T content, ModalDialogEventArgs e) where T : UIElement
        {
            OpenDialog dialog;
            if (!openDialogs.TryGetValue(content, out dialog))
            {
                return;
            }
            openDialogs.Remove(content);
            dialog.Layer.Children.Remove(content);
            ModalControl.ParentHost.Children.Remove(dialog.Layer);
            if (dialog.Closed != null)
            {
                dialog.Closed(content, e);
            }
        }
    }
}
