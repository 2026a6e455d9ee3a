/*
 * Wraps the Win32 open-file dialog so a caller sets title and filter once, then picks one file,
 * picks several, or opens a path for reading. Both selection methods start on the first filter
 * entry and return null when the dialog is cancelled or closed.
 */
using System.IO;

using Microsoft.Win32;

using MediaAssistant.Core.Services;

namespace MediaAssistant.Services.OpenFileService
{
    class OpenFileService : IOpenFileService
    {
        public string Filter { get; set; }

        public string Title { get; set; }

        public string SelectFile()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = Title;
            dialog.FilterIndex = 1;
            dialog.Filter = Filter;

            if (dialog.ShowDialog() != true) return null;
            return dialog.FileName;
        }

        public string[] SelectFiles()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = Title;
            dialog.FilterIndex = 1;
            dialog.Multiselect = true;
            dialog.Filter = Filter;

            if (dialog.ShowDialog() != true) return null;
            return dialog.FileNames;
        }

        /// <summary>
        /// Opens read-only; the caller owns the returned stream and must dispose it.
        /// </summary>
        public Stream Read(string path) => new FileStream(path, FileMode.Open, FileAccess.Read);
    }
}
