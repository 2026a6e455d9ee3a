/*
 * Downloads media files and imports them into a printer. The list overload walks the entries
 * through a stack, skips entries whose status is 1, and stops at the first error, returning that
 * error with the URLs not yet done. The single-item overload downloads into a new temporary folder
 * and copies the file into a shared folder when copyToPublic is set. It then imports the stream
 * into the printer and syncs, maps the printer result to a MediaDownloadErrors value, and always
 * deletes the temporary folder.
 */
using MediaAssistant.Core.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace MediaAssistant.Core.UseCases.MediaDownload
{
    public class MediaDownloadUseCase
    {
        private IFileDownloadService _fileDownloadService;

        public MediaDownloadUseCase(IFileDownloadService fileDownloadService)
        {
            _fileDownloadService = fileDownloadService;
        }

        public async Task<Result<MediaDownloadErrors, IEnumerable<string>>> Download(IEmxPrinter printer, IEnumerable<MediaDownloadInfo> list, bool needRegister)
        {
            MediaDownloadErrors error = MediaDownloadErrors.NoError;
            // A stack filled from a list pops in reverse, so for A, B, C the order is C, then B,
            // then A.
            Stack<MediaDownloadInfo> downloadList = new Stack<MediaDownloadInfo>(list);
            while (downloadList.Count > 0)
            {
                // The item is only peeked here; it is popped after it succeeds, so a failed item
                // stays in the stack.
                MediaDownloadInfo item = downloadList.Peek();
                if (item.status != 1)
                {
                    error = await this.Download(printer, item, needRegister);
                    if (error != MediaDownloadErrors.NoError)
                        break;
                }
                downloadList.Pop();
            }

            // Example: if C succeeds and B fails, the URLs of B and A are returned; if every item
            // succeeds the list is empty.
            return Result.New(error, downloadList.Select(o => o.url).AsEnumerable());
        }

        public async Task<MediaDownloadErrors> Download(IEmxPrinter printer, MediaDownloadInfo downloadInfo, bool needRegister, bool copyToPublic = true)
        {
            MediaDownloadErrors ret = MediaDownloadErrors.NoError;

            // A random name under the temp folder keeps each download apart from the others.
            string downloadPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            try
            {
                Directory.CreateDirectory(downloadPath);
                using (Stream emxStream = await _fileDownloadService.DownloadAsync(downloadInfo.url, downloadInfo.name, downloadPath))
                {
                    // A failed copy becomes DownloadError, and the printer import is skipped.
                    if (copyToPublic && !CopyDownloadFile(printer, emxStream))
                        ret = MediaDownloadErrors.DownloadError;

                    if (ret == MediaDownloadErrors.NoError)
                    {
                        EmxPrinterError err = EmxPrinterError.NoError;
                        // The copy works from the file path and does not read the stream, so the
                        // import reads the stream as downloaded.
                        err = await printer.ImportOnlyEmxMediaAsync(emxStream, null, true, true, 0, false);
                        switch (err)
                        {
                            case EmxPrinterError.NoError:
                                // A sync that returns false turns a good import into PrinterError.
                                if (await printer.SyncMediaAsync(true))
                                    break;
                                ret = MediaDownloadErrors.PrinterError;

                                break;
                            case EmxPrinterError.InsufficientBank:
                                ret = MediaDownloadErrors.InsufficientBankError;
                                break;
                            default:
                                ret = MediaDownloadErrors.PrinterError;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is System.Net.Http.HttpRequestException || ex is TaskCanceledException)
            {
                ret = MediaDownloadErrors.DownloadError;
            }
            finally
            {
                // Runs after the using block has disposed the stream, and deletes the downloaded
                // file together with its folder.
                Directory.Delete(downloadPath, true);
            }

            return ret;
        }

        private bool CopyDownloadFile(IEmxPrinter printer, Stream stream)
        {
            try {
                //プリンタの共通フォルダの書き込み
                //書き込みファイルはダウンロードファイルを利用
                FileStream fs = stream as FileStream;
                // The copy needs the file path, which only a FileStream exposes.
                if (!(stream is FileStream)) {
                    throw new InvalidDataException();
                }

                string downloadFilePath = fs.Name;
                string documentPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                Assembly asm = Assembly.GetExecutingAssembly();
                // The product name comes from the executing assembly's AssemblyProductAttribute.
                string NameSpace = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute))).Product;
                // Target is CommonDocuments, then a fixed folder, then the product name, then the
                // printer series.
                string splxSharedFolderPath = Path.Combine(documentPath, "Mivolix", NameSpace, printer.Series);
                Directory.CreateDirectory(splxSharedFolderPath);

                // Keeps the downloaded file name and overwrites any existing file of that name.
                File.Copy(downloadFilePath, Path.Combine(splxSharedFolderPath, Path.GetFileName(downloadFilePath)), true);
            }
            catch (Exception) {
                // Any exception, including the non-file stream case, makes the copy report false.
                return false;
            }
            return true;
        }
    }
}
