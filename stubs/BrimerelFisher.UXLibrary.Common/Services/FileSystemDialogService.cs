// Replaces the BrimerelFisher UX library's file system dialogs: the standard Windows open-file and
// folder dialogs.
using System.Windows.Forms;

namespace BrimerelFisher.UXLibrary.Common.Services
{
    public interface IFileSystemDialogService
    {
        string[] ShowFileOpenDialog(IWin32Window owner, FileOpenDialogOptions options);

        string ShowSelectDirectoryDialog(IWin32Window owner, SelectDirectoryDialogOptions options);
    }

    public class FileOpenDialogOptions
    {
        public string Title { get; set; }

        public bool IsMultipleSelectionAllowed { get; set; }
    }

    public class SelectDirectoryDialogOptions
    {
        public bool IsNewFolderButtonShown { get; set; }
    }

    public class FileSystemDialogService : IFileSystemDialogService
    {
        /// <summary>
        /// Returns the chosen paths, or null when the dialog is cancelled. A null owner makes the
        /// active window the owner.
        /// </summary>
        public string[] ShowFileOpenDialog(IWin32Window owner, FileOpenDialogOptions options)
        {
            using (var dialog = new OpenFileDialog { Title = options.Title, Multiselect = options.IsMultipleSelectionAllowed })
            {
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileNames : null;
            }
        }

        /// <summary>
        /// Returns the chosen folder, or null when the dialog is cancelled.
        /// </summary>
        public string ShowSelectDirectoryDialog(IWin32Window owner, SelectDirectoryDialogOptions options)
        {
            using (var dialog = new FolderBrowserDialog { ShowNewFolderButton = options.IsNewFolderButtonShown })
            {
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
