using System.Diagnostics;

namespace Boom3D.Helpers
{
    /// <summary>
    /// Opens Explorer on the folder of a file with that file selected.
    /// </summary>
    public static class ShowSelectedInExplorer
    {
        public static void OpenFileInExplorer(string path)
        {
            Process.Start("explorer.exe", $"/select,\"{path}\"");
        }
    }
}
