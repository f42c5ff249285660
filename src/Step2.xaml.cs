/*
 * Second wizard page: logs in to the API with the entered credentials, confirms the company,
 * installs the packaged application into Program Files and starts it. The flow in
 * InstallButton_Click runs in a fixed order: Basic-auth login yields a bearer token and company
 * name, get-company confirms the company, then the uninstall registry entry, the logon scheduled
 * task, zip extraction and license.json are written, and the executable is started. Progress lines
 * are appended to txtProgress, and a failure stops the flow with a NotificationBox.
 * InstallFinished, which tells MainWindow to show the last step, is raised only when extraction
 * succeeded.
 */
using InstallAIShieldNet_WPF.Core;
using InstallAIShieldNet_WPF.Models;
using InstallAIShieldNet_WPF.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace InstallAIShieldNet_WPF
{
    /// <summary>
    /// Interaction logic for Step2.xaml
    /// </summary>
    public partial class Step2 : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// One client per Step2 instance; its BaseAddress and Authorization header are changed
        /// during install, and the header set last applies to every later request.
        /// </summary>
        private HttpClient client = new HttpClient();
        /// <summary>
        /// Subscribed by MainWindow to move the wizard to step 3.
        /// </summary>
        public event System.Action InstallFinished;
        public string appName;
        public string baseUrl;
        public string version;
        /// <summary>
        /// Both paths stay empty until Step2_Loaded fills them from Program Files and appName.
        /// </summary>
        string licenseFilePath = "";
        string installPath = "";
        public Step2(string baseUrl, string appName, string version)
        {
            InitializeComponent();
            // Set image logo
            string iconPath = Path.Combine(AppContext.BaseDirectory, "logo.ico");
            imgLogo.Source = new BitmapImage(new Uri(iconPath));
            this.baseUrl = baseUrl;
            this.appName = appName;
            this.version = version;

            // Turns the current user's system proxy off, with ProxyEnable set to 0 and ProxyServer
            // cleared, each time a Step2 is created and before any request is sent.
            ProxySettings.SetProxy(false);
        }
        private void Step2_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Relative paths such as "login" resolve against this base by Uri rules, so a base
            // path without a trailing slash has its last segment replaced.
            client.BaseAddress = new Uri(baseUrl);
            // For a Program Files folder of C:\Program Files and appName "X", files go to
            // C:\Program Files\X and the license to C:\Program Files\X\license.json.
            installPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\" + this.appName;
            licenseFilePath = installPath + "\\license.json";
        }
        private void ShowNotification(string message)
        {
            NotificationBox.Show(Application.Current.MainWindow, message);
        }
        private async void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            // GetProcessesByName matches names without the .exe extension, so appName is compared
            // as is; a running copy stops the install before any credential is sent.
            var processes = Process.GetProcessesByName(appName);
            if(processes.Any()) {
                ShowNotification(appName + " is running, please close it before installing") ;
                return;
            }

            string username = txtUserName.Text;
            string password = txtPassword.Password;
            try
            {
                txtProgress.Text = "Getting token..." + Environment.NewLine;
                Thread.Sleep(2000);
                // Credentials go out as HTTP Basic: "user:password" is ASCII-encoded and then
                // Base64-encoded, so user "a" with password "b" gives the header "Basic YTpi".
                string credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{password}"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                // Login is a POST with an empty body, and any non-success status is reported as a
                // wrong username or password.
                var response = await client.PostAsync($"login", new StringContent(string.Empty));
                string responseBody = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    txtProgress.Text += "* Login failed";
                    ShowNotification("Username or password is incorrect.");
                    return;
                }
                // Fields bind by their snake_case JSON names; a missing access_token stays null
                // and is caught by the blank check, while a body that deserializes to null ends in
                // the general catch.
                var loginData = JsonConvert.DeserializeObject<PostLoginDto>(responseBody);
                string accessToken = loginData.access_token;
                string company_name = loginData.company_name;
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    txtProgress.Text += "* Failed to retrieve token. Try again later." + Environment.NewLine;
                    ShowNotification("Failed to retrieve token.");
                    return;
                }
                txtProgress.Text += "Fetching company information..." + Environment.NewLine;
                // DefaultRequestHeaders is shared, so from here on every request from this client
                // carries the bearer token in place of the Basic credentials.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                // The company name from login is URL-escaped, with null sent as an empty value, so
                // names with spaces or an ampersand stay a single query parameter.
                var responseGetCompany = await client.GetAsync($"get-company?company_name=" + Uri.EscapeDataString(company_name ?? ""));
                var getCompanyBody = await responseGetCompany.Content.ReadAsStringAsync();
                if (!responseGetCompany.IsSuccessStatusCode)
                {
                    txtProgress.Text +=
                        "* Failed to fetch company information: " + getCompanyBody + Environment.NewLine;
                    ShowNotification("Failed to fetch company information.");
                    return;
                }
                CompanyDto company = JsonConvert.DeserializeObject<CompanyDto>(getCompanyBody);
                // A success status alone is not enough: the body must deserialize to a company
                // with a non-blank name, and that name, not the one from login, goes into the
                // license.
                if (company == null || string.IsNullOrWhiteSpace(company.company_name))
                {
                    txtProgress.Text +=
                        "* Failed to fetch company information: " + getCompanyBody + Environment.NewLine;
                    ShowNotification("Failed to fetch company information.");
                    return;
                }
                string companyName = company.company_name;
                txtProgress.Text += "Company name: " + companyName + Environment.NewLine;
                // Create license json
                string licenseJson = JsonConvert.SerializeObject(new LicenseDto
                {
                    username = username,
                    accessToken = accessToken,
                    companyName = companyName,
                }, Newtonsoft.Json.Formatting.Indented);

                // Writing under HKLM needs administrator rights; an access failure in the lines
                // below ends in the general catch.
                txtProgress.Text += "Adding registry key..." + Environment.NewLine;
                string registryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + this.appName;
                // CreateSubKey opens the key if it exists or creates it, so reinstalling
                // overwrites the same uninstall entry's values.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryPath))
                {
                    if (key != null)
                    {
                        key.SetValue("DisplayName", appName);
                        key.SetValue("Publisher", "Elvilio");
                        key.SetValue("DisplayVersion", version);
                        // InstallDate is local time in a 14-digit yyyyMMddHHmmss form.
                        key.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMddHHmmss"));
                        // Both paths are wrapped in quotes because the Program Files folder name
                        // contains a space; the uninstaller and the icon are expected inside
                        // installPath.
                        key.SetValue("UninstallString", "\"" + installPath + "\\UninstallAIShieldNet_WPF.exe\"");
                        key.SetValue("DisplayIcon", "\"" + installPath + "\\logo.ico\"");
                    }
                }
                // The startup task is registered before extraction, so the executable it points at
                // exists only once InstallAIShieldNet succeeds.
                CreateStartupTask(installPath, this.appName);
                //Install AI Shield Net_WPF.exe
                txtProgress.Text += $"Installing {appName}..." + Environment.NewLine;
                // Returns either the full exe path or a message starting with "Error: ", which the
                // StartsWith check below uses to tell the cases apart; license.json is written
                // next whatever the result.
                string executableFilePath = InstallAIShieldNet(this.appName, installPath);
                // Update license json
                File.WriteAllText(licenseFilePath, licenseJson);
                txtProgress.Text += "Install license successfully!" + Environment.NewLine;
                //Start  AI Shield Net
                if (!executableFilePath.StartsWith("Error"))
                {
                    txtProgress.Text += $"Starting {appName}..." + Environment.NewLine;
                    // Start AIShieldNet Agent
                    var error = InstallPackage.RunExecutable(executableFilePath);
                    // RunExecutable returns an empty string on success and a message otherwise.
                    if (error != "")
                    {
                        txtProgress.Text += error + Environment.NewLine;
                        ShowNotification(error);
                    }
                    else
                    {
                        txtProgress.Text += appName + " started successfully!" + Environment.NewLine;
                    }
                    // Raised after the start attempt whether or not it succeeded.
                    this.InstallFinished?.Invoke();
                }
                else
                {
                    // On extraction failure the wizard stays on this step, so the user can press
                    // Install again.
                    ShowNotification(executableFilePath);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including network, registry, task scheduler and file failures,
                // lands here with a generic message, and whatever steps already ran stay in place.
                ShowNotification("Unknown error! Please try again later.");
            }
        }
        /// <summary>
        /// Extracts appName.zip from the executable's folder into installPath through
        /// InstallPackage.ExtractZipFile, which signals success with an empty string; the exe path
        /// is then built as installPath\appName.exe without checking that the file exists.
        /// </summary>
        private string InstallAIShieldNet(string appName, string installPath)
        {
            string zipPath = Path.Combine(AppContext.BaseDirectory, appName + ".zip");
            string error = InstallPackage.ExtractZipFile(zipPath, installPath);
            if (error != "")
            {
                txtProgress.Text += error + Environment.NewLine;
                // The "Error: " prefix is what InstallButton_Click checks to skip starting the
                // application.
                return "Error: " + error;
            }
            string executableFilePath = Path.Combine(installPath, appName + ".exe");
            return executableFilePath;
        }
        // Run on startup
        public static void CreateStartupTask(string installPath, string appName)
        {
            // Any task already found under the same name is deleted from the root folder first, so
            // registration creates the definition afresh.
            using (var ts = new Microsoft.Win32.TaskScheduler.TaskService())
            {
                // Delete old task
                var existingTask = ts.FindTask(appName, true);
                if (existingTask != null)
                {
                    ts.RootFolder.DeleteTask(appName, true);
                }
                var td = ts.NewTask();
                // Description
                td.RegistrationInfo.Description = appName;
                // Trigger
                td.Triggers.Add(new Microsoft.Win32.TaskScheduler.LogonTrigger());
                // Action
                td.Actions.Add(new Microsoft.Win32.TaskScheduler.ExecAction(Path.Combine(installPath, appName + ".exe"), null, installPath));
                // Principal = administrators group
                td.Principal.GroupId = "BUILTIN\\Administrators"; // user group
                // The task runs for the Administrators group with the highest run level, so it
                // starts installPath\appName.exe elevated at each logon of a group member, with
                // installPath as the working directory.
                td.Principal.LogonType = Microsoft.Win32.TaskScheduler.TaskLogonType.Group;
                td.Principal.RunLevel = Microsoft.Win32.TaskScheduler.TaskRunLevel.Highest;
                // Under condition
                td.Settings.AllowDemandStart = true; // Allow user start manual
                td.Settings.RunOnlyIfNetworkAvailable = false; // No need to network
                td.Settings.DisallowStartIfOnBatteries = false; // Run if use battery
                td.Settings.StopIfGoingOnBatteries = false; // Do not stop if use battery
                // Register job
                ts.RootFolder.RegisterTaskDefinition(appName, td);
            }
        }

    }
}
