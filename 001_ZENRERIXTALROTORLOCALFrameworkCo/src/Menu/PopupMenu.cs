using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZENRERIX.TALROTOR.LOCAL.Framework.Core.Utility;

namespace ZENRERIX.TALROTOR.LOCAL.Framework.Core.Menu
{
    /// <summary>
    /// A menu of PopupMenuItems that the page shows and hides itself. Choosing an item, in this
    /// menu or in a child menu of one of its items, raises ItemSelected on the outermost menu with
    /// the item's Tag.
    /// </summary>
    public class PopupMenu : ItemsControl
    {
        public event EventHandler<MenuEventArgs> ItemSelected;

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            CloseChild();
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the child menus of this menu's items.
        /// </summary>
        public void CloseChild()
        {
            foreach (object item in Items)
            {
                PopupMenuItem menuItem = item as PopupMenuItem;
                if (menuItem != null && menuItem.Child != null)
                {
                    menuItem.Child.Hide();
                }
            }
        }

        internal void Select(PopupMenuItem item)
        {
            PopupMenu outer = Utils.FindVisualAncestorByType(VisualTreeHelper.GetParent(this) as FrameworkElement, typeof(PopupMenu)) as PopupMenu;
            if (outer != null)
            {
                outer.Select(item);
            }
            else if (ItemSelected != null)
            {
                ItemSelected(this, new MenuEventArgs(item.Tag));
            }
        }
    }

    /// <summary>
    /// One line of a PopupMenu. An item with a Child menu opens it below itself while the pointer
    /// is on the item; any other item is chosen with a left press, which raises Click and its
    /// menu's ItemSelected before the press reaches the page (which hides the menus).
    /// </summary>
    public class PopupMenuItem : StackPanel
    {
        private readonly TextBlock label = new TextBlock();
        private PopupMenu child;

        public event RoutedEventHandler Click;

        public PopupMenuItem()
        {
            Background = new SolidColorBrush(Color.FromArgb(0xF0, 0x20, 0x20, 0x20));
            label.Foreground = new SolidColorBrush(Colors.White);
            label.Margin = new Thickness(12, 5, 12, 5);
            Children.Add(label);
            MouseEnter += OnItemMouseEnter;
            MouseLeftButtonDown += OnItemMouseLeftButtonDown;
        }

        public string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public PopupMenu Child
        {
            get { return child; }
            set
            {
                child = value;
                child.Margin = new Thickness(12, 0, 0, 0);
                child.Visibility = Visibility.Collapsed;
                Children.Add(child);
            }
        }

        private PopupMenu Owner
        {
            get { return Utils.FindVisualAncestorByType(this, typeof(PopupMenu)) as PopupMenu; }
        }

        private void OnItemMouseEnter(object sender, MouseEventArgs e)
        {
            PopupMenu owner = Owner;
            if (owner != null)
            {
                owner.CloseChild();
            }
            if (child != null)
            {
                child.Show();
            }
        }

        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An item with a child menu chooses nothing, and a press on one of the child's items
            // bubbles up here after that item was chosen; it stops here so that the page neither
            // hides the menu nor drags the window. A chosen item leaves the press unhandled, so
            // its other MouseLeftButtonDown handlers still run.
            if (child != null)
            {
                e.Handled = true;
                return;
            }
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
            PopupMenu owner = Owner;
            if (owner != null)
            {
                owner.Select(this);
            }
        }
    }
}
