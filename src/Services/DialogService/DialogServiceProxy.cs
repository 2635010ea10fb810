/*
 * Lets page script ask the shell for file paths or a folder through the bound object named
 * dialogService. Each method creates an empty argument object and raises its event so a subscriber
 * can fill it in. It then returns what was filled in; with no subscriber it returns null.
 */
using System;
using Brimerel.Agent.Shell.Services.BrowserSupport;

namespace Brimerel.Agent.Shell.Services.DialogService
{
    class DialogServiceProxy
    {
        private readonly IBrowserService _browser;
        public event EventHandler<SelectedPathsArgs> GetSelectedFilePaths;
        public event EventHandler<SelectedFolderArgs> GetSelectedFolder;

        public DialogServiceProxy(IBrowserService browserService)
        {
            _browser = browserService;
            _browser.RegisterAsyncJsObject("dialogService", this);
        }

        public string[] GetUploadFilePathSelect()
        {
            var selected = new SelectedPathsArgs();
            // The handler runs synchronously, so the array is set before it is read below.
            GetSelectedFilePaths?.Invoke(this, selected);
            return selected.FullPathArray;
        }

        public string GetFolderPathSaveExperiment()
        {
            var selected = new SelectedFolderArgs();
            GetSelectedFolder?.Invoke(this, selected);
            return selected.FolderName;
        }
    }

    class SelectedFolderArgs
    {
        public string FolderName { get; set; }
    }

    class SelectedPathsArgs
    {
        public string[] FullPathArray { get; set; }
    }
}
