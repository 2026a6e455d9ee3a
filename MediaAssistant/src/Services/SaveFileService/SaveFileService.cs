/*
 * Wraps the save-file dialog and the Windows Forms folder browser, and writes a stream to a chosen
 * path. Title and Filter are set by the caller before a selection.
 */
using MediaAssistant.Core.Services;
using Microsoft.Win32;
using System.IO;

namespace MediaAssistant.Services.SaveFileService
{
    class SaveFileService : ISaveFileService
    {
        public string Filter { get; set; }

        public string Title { get; set; }

        public string SelectFile(string initialFileName = null)
        {
            var dialog = new SaveFileDialog();
            dialog.Title = Title;
            dialog.FilterIndex = 1;
            dialog.Filter = Filter;

            // When an initial name is given, its extension replaces the configured filter: for
            // report.emy the filter becomes "EMYFile(*.emy)|*.emy". A name with no extension keeps
            // the configured filter but is still suggested as the file name.
            if (initialFileName != null)
            {
                var ext = Path.GetExtension(initialFileName);
                if (!string.IsNullOrEmpty(ext)) dialog.Filter = $"{ext.Substring(1).ToUpper()}File(*{ext})|*{ext}";
                dialog.FileName = initialFileName;
            }

           if (dialog.ShowDialog() != true) return null;
           return dialog.FileName;
        }

        public string SelectFolder(string initialFileName = null)
        {
            // Uses the Windows Forms folder browser and returns its SelectedPath.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowDialog();
            return dialog.SelectedPath;
        }

        public void Write(string path, Stream stream)
        {
            // FileMode.Create truncates an existing file. Copying starts at the stream's current
            // position.
            using (var fs = new FileStream(path, FileMode.Create)) stream.CopyTo(fs);
        }
    }
}
