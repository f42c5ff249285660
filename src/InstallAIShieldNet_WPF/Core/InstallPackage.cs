/*
 * Downloads a file over HTTP, unpacks a zip into a target folder, launches an executable with
 * elevation and deletes folder trees. Extraction goes through a fresh temp folder and then the
 * recursive copy, so files already in the target are overwritten. Extraction and launching return
 * an error message string, empty on success, while the other helpers let exceptions propagate.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;

namespace InstallAIShieldNet_WPF.Core
{
    internal class InstallPackage
    {
        /// <summary>
        /// One shared client is reused for every download instead of being created per call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static void ClearFolder(string folderName)
        {
            DirectoryInfo folder = new(folderName);

            foreach (FileInfo file in folder.GetFiles())
                file.Delete();

            foreach (DirectoryInfo subDirectory in folder.GetDirectories())
            {
                ClearFolder(subDirectory.FullName);
            }

            // This non-recursive delete succeeds because the loops above have already removed
            // every file and subfolder.
            Directory.Delete(folderName);
        }

        public static async Task DownloadFileAsync(string url, string outputPath)
        {
            using HttpResponseMessage response = await client.GetAsync(url);
            // Throws on a non-success status before the output file is opened, so a failed request
            // leaves any existing file untouched.
            response.EnsureSuccessStatusCode();

            using FileStream fileStream = new(outputPath, FileMode.Create, FileAccess.Write, FileShare.None);
            await response.Content.CopyToAsync(fileStream);
        }

        public static string ExtractZipFile(string zipFilePath, string extractPath)
        {
            string msg = "";

            // A new GUID-named folder gives the extractor an empty destination, so existing files
            // in extractPath are handled by the copy step.
            string tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            ZipFile.ExtractToDirectory(zipFilePath, tempDirectory);

            Directory.CreateDirectory(extractPath);

            try
            {
                CopyDirectory(tempDirectory, extractPath);
            }
            catch (IOException ex)
            {
                // Only IOException becomes the returned message; other exceptions propagate to the
                // caller.
                msg = ex.Message;
            }
            finally
            {
                // Clean up the temporary directory
                Directory.Delete(tempDirectory, true);
            }

            return msg;
        }

        private static void CopyDirectory(string sourceDir, string destinationDir)
        {
            Directory.CreateDirectory(destinationDir); 

            // Copy all files 
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string destFile = Path.Combine(destinationDir, Path.GetFileName(file));
                // Same-named files are replaced, and files in the destination that are not in the
                // source stay in place.
                File.Copy(file, destFile, overwrite: true);  
            }

            // Recursively copy all subdirectories
            foreach (string subDir in Directory.GetDirectories(sourceDir))
            {
                string destSubDir = Path.Combine(destinationDir, Path.GetFileName(subDir));
                CopyDirectory(subDir, destSubDir);
            }
        }

        public static string RunExecutable(string exePath)
        {
            if (File.Exists(exePath))
            {
                // The runas verb asks Windows to elevate the process and needs UseShellExecute;
                // the working directory is the executable's own folder.
                ProcessStartInfo processStartInfo = new()
                {
                    FileName = exePath,
                    UseShellExecute = true,
                    Verb = "runas",
                    WorkingDirectory = Path.GetDirectoryName(exePath)
                };
                try
                {
                    Process.Start(processStartInfo);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error running {exePath}: {ex.Message}");
                }

                // Returned even when Process.Start threw, because that error is only written to
                // the console.
                return "";
            }

            return "Error: File does not exists";
        }
    }
}
