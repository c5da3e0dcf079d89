// Stand-in for AnotherFileBrowser (the platform file dialog): it hands back the path the host
// queued as the user's choice; with none queued the user cancelled and the callback is not called.
using System;
using System.Collections.Generic;

namespace AnotherFileBrowser.Windows
{
    public class BrowserProperties
    {
        public string filter;
        public int filterIndex;
    }

    public class FileBrowser
    {
        public static readonly Queue<string> choices = new Queue<string>();

        static FileBrowser() => UnityEngine.World.reset += choices.Clear;

        public void OpenFileBrowser(BrowserProperties browserProperties, Action<string> filepath)
        {
            if (choices.Count > 0) filepath(choices.Dequeue());
        }

        public void OpenFolderBrowser(BrowserProperties browserProperties, Action<string> folderpath) => OpenFileBrowser(browserProperties, folderpath);
    }
}
