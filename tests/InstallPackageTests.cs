/*
 * Tests the install helpers against real files and a local HTTP server. Each test gets its own
 * folder under the temp path, which the constructor creates and Dispose deletes recursively. The
 * extraction test zips a prepared folder and checks that the zip overwrites an existing file and
 * recreates nested folders. The download test serves one payload and one 404 from an HttpListener
 * and checks both outcomes.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using InstallAIShieldNet_WPF.Core;
using Xunit;

namespace InstallAIShieldNet_WPF.Tests
{
    public class InstallPackageTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each folder distinct, and xUnit builds a new instance per test, so every
        /// test starts with an empty folder.
        /// </summary>
        private readonly string workDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public InstallPackageTests()
        {
            Directory.CreateDirectory(workDirectory);
        }

        public void Dispose()
        {
            Directory.Delete(workDirectory, true);
        }

        [Fact]
        public void ExtractZipFile_ReplacesOlderFilesAndKeepsNestedFolders()
        {
            string packageDirectory = Path.Combine(workDirectory, "package");
            Directory.CreateDirectory(Path.Combine(packageDirectory, "data"));
            File.WriteAllText(Path.Combine(packageDirectory, "AIShieldNet_WPF.exe"), "new");
            File.WriteAllText(Path.Combine(packageDirectory, "data", "rules.txt"), "rules");
            string zipPath = Path.Combine(workDirectory, "AIShieldNet_WPF.zip");
            ZipFile.CreateFromDirectory(packageDirectory, zipPath);
            string installPath = Path.Combine(workDirectory, "install");
            Directory.CreateDirectory(installPath);
            // The existing "old" executable shows whether extraction overwrites a file already in
            // place.
            File.WriteAllText(Path.Combine(installPath, "AIShieldNet_WPF.exe"), "old");

            string error = InstallPackage.ExtractZipFile(zipPath, installPath);

            // An empty string is how ExtractZipFile reports success.
            Assert.Equal("", error);
            Assert.Equal("new", File.ReadAllText(Path.Combine(installPath, "AIShieldNet_WPF.exe")));
            Assert.Equal("rules", File.ReadAllText(Path.Combine(installPath, "data", "rules.txt")));
        }

        [Fact]
        public void RunExecutable_ReportsMissingFile()
        {
            // Nothing is written to this path, so the call has to take its missing-file branch.
            string error = InstallPackage.RunExecutable(Path.Combine(workDirectory, "AIShieldNet_WPF.exe"));

            Assert.Equal("Error: File does not exists", error);
        }

        [Fact]
        public void ClearFolder_RemovesFolderWithNestedSubfolders()
        {
            string folder = Path.Combine(workDirectory, "old");
            Directory.CreateDirectory(Path.Combine(folder, "a", "b"));
            File.WriteAllText(Path.Combine(folder, "top.txt"), "x");
            File.WriteAllText(Path.Combine(folder, "a", "b", "deep.txt"), "x");

            InstallPackage.ClearFolder(folder);

            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public async Task DownloadFileAsync_WritesServedBytesAndThrowsOnNotFound()
        {
            // A free port on this machine
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 lets the OS choose a free port, and stopping the probe releases it so
            // HttpListener can bind to it.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string baseUrl = $"http://127.0.0.1:{port}/";
            byte[] served = { 1, 2, 3, 250 };
            using HttpListener listener = new();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Task server = Task.Run(async () =>
            {
                // Exactly two requests are answered, one for each download call below, and then
                // the server task ends.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    if (context.Request.Url.AbsolutePath == "/AIShieldNet_WPF.zip")
                    {
                        await context.Response.OutputStream.WriteAsync(served);
                    }
                    else
                    {
                        // Every other path gets a 404 with an empty body, which DownloadFileAsync
                        // must turn into HttpRequestException.
                        context.Response.StatusCode = 404;
                    }
                    // Closing the response finishes the exchange so the client stops waiting.
                    context.Response.Close();
                }
            });
            string outputPath = Path.Combine(workDirectory, "download.zip");

            await InstallPackage.DownloadFileAsync(baseUrl + "AIShieldNet_WPF.zip", outputPath);
            await Assert.ThrowsAsync<HttpRequestException>(() => InstallPackage.DownloadFileAsync(baseUrl + "missing.zip", Path.Combine(workDirectory, "missing.zip")));
            // Awaiting the server task surfaces any exception thrown inside the listener loop.
            await server;

            // The byte 250 checks that values above 127 arrive unchanged.
            Assert.Equal(served, File.ReadAllBytes(outputPath));
        }
    }
}
