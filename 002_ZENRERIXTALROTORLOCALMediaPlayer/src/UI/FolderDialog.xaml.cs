using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;

namespace ZENRERIX.TALROTOR.LOCAL.MediaPlayer.UI
{
    /// <summary>
    /// Picks the download folder inside CurrentWindow. Choosing a folder in the list opens it and
    /// the up button goes to its parent; confirming stores the open folder under the site setting
    /// myDocument, clears IsCancel and closes the window. Cancelling only closes it.
    /// </summary>
    public partial class FolderDialog : UserControl
    {
        private string currentFolder;

        public Window CurrentWindow { get; set; }
        public bool IsCancel { get; set; }

        public FolderDialog()
        {
            InitializeComponent();
            IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
            string start = site.Contains("myDocument") ? site["myDocument"] as string : null;
            if (string.IsNullOrEmpty(start) || !Directory.Exists(start))
            {
                start = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            ShowFolder(start);
        }

        private void ShowFolder(string folder)
        {
            currentFolder = folder;
            txtPath.Text = folder;
            lstFolders.Items.Clear();
            try
            {
                foreach (string child in Directory.EnumerateDirectories(folder))
                {
                    lstFolders.Items.Add(new ListBoxItem { Content = Path.GetFileName(child), Tag = new RootFolder { FolderPath = child } });
                }
            }
            catch (IOException)
            {
                // A folder that cannot be listed is shown empty; it can still be chosen or left.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void lstFolders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = lstFolders.SelectedItem as ListBoxItem;
            if (item != null)
            {
                // The list is refilled after this selection change has finished.
                Dispatcher.BeginInvoke(() => ShowFolder(((RootFolder)item.Tag).FolderPath));
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            string parent = Path.GetDirectoryName(currentFolder.TrimEnd('\\'));
            if (!string.IsNullOrEmpty(parent))
            {
                ShowFolder(parent);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Stored with a closing backslash, like the default talrotor folder.
            string folder = currentFolder.EndsWith("\\") ? currentFolder : currentFolder + "\\";
            IsolatedStorageSettings site = IsolatedStorageSettings.SiteSettings;
            site.Remove("myDocument");
            site.Add("myDocument", folder);
            IsCancel = false;
            CurrentWindow.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CurrentWindow.Close();
        }
    }
}
