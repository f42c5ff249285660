/*
 * Hosts a three-step installer wizard in one window. It reads the API URL and application name
 * from a .env file beside the executable, takes the version from the packaged zip, and swaps a
 * Step1, Step2 or Step3 control into StepContent according to _currentStep. Step1's Next moves to
 * step 2, Step2's Back returns to step 1, and Step2's InstallFinished event moves to step 3, whose
 * Close button closes the window. Each LoadStep call builds a fresh control, so anything typed
 * into an earlier step is not kept when the user returns to it.
 */
using DotNetEnv;
using InstallAIShieldNet_WPF.Core;
using InstallAIShieldNet_WPF.Models;
using InstallAIShieldNet_WPF.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InstallAIShieldNet_WPF
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Wizard position from 1 to 3; LoadStep ignores any other value and leaves the current
        /// content in place.
        /// </summary>
        private int _currentStep = 1;
        private string version;
        private string appName;
        private string baseUrl;

        public MainWindow()
        {
            InitializeComponent();
            string baseDirectory = AppContext.BaseDirectory;
            string envFilePath = Path.Combine(baseDirectory, ".env");
            //  Load environment variables
            Env.Load(envFilePath);
            this.baseUrl = Env.GetString("APP_API_URL");
            this.appName = Env.GetString("APP_NAME");
            // Must run after appName is set, because GetVersion builds the zip and exe names from
            // it.
            this.version = GetVersion();
            txtTitle.Text += " - version " + version;
            // Set global font
            string fontDirectory = Path.Combine(baseDirectory, "Fonts");
            string fontPath = Path.Combine(fontDirectory, "Inter.ttf");
            // The font is loaded by absolute file URI from the Fonts folder beside the executable,
            // and "#Inter" selects the family inside that file.
            Uri fontUri = new(fontPath, UriKind.Absolute);
            winMain.FontFamily = new System.Windows.Media.FontFamily(fontUri, "#Inter");

            LoadStep(_currentStep);
        }
        /// <summary>
        /// Reads the FileVersion of appName.exe inside appName.zip by extracting that entry to the
        /// temp folder, reading its version resource and deleting the copy; for appName "X" it
        /// looks for X.exe in X.zip. A zip without that entry, or any exception, yields an empty
        /// string.
        /// </summary>
        private string GetVersion()
        {
            string zipPath = Path.Combine(AppContext.BaseDirectory, appName + ".zip");
            string exeFileName = appName + ".exe";
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                {
                    ZipArchiveEntry? entry = archive.GetEntry(exeFileName);
                    if (entry != null)
                    {
                        string tempExePath = Path.Combine(Path.GetTempPath(), exeFileName);
                        // Overwrite is true, so a copy left in the temp folder by an earlier run
                        // does not make extraction fail.
                        entry.ExtractToFile(tempExePath, true);
                        string? fileVersion = FileVersionInfo.GetVersionInfo(tempExePath).FileVersion;
                        File.Delete(tempExePath);
                        return fileVersion;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return "";

        }
        // Move the window
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        // Minimize
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        // Maximize/Restore
        private void MaximizeRestoreButton_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        // Close
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Replaces StepContent with a new instance of the requested step and wires that instance's
        /// buttons and events back to this window's handlers.
        /// </summary>
        private void LoadStep(int step)
        {
            switch (step)
            {
                case 1:
                    StepContent.Content = new Step1();
                    ((Step1)StepContent.Content).NextButton.Click += NextButton_Click;
                    ((Step1)StepContent.Content).CancelButton.Click += CancelButton_Click;
                    break;
                case 2:
                    // Step2 needs the API base URL, app name and version to log in, register the
                    // install and write the uninstall entry.
                    StepContent.Content = new Step2(this.baseUrl, this.appName, this.version);
                    ((Step2)StepContent.Content).BackButton.Click += BackButton_Click;
                    ((Step2)StepContent.Content).InstallFinished += FinishInstalling;
                    break;
                case 3:
                    StepContent.Content = new Step3();
                    ((Step3)StepContent.Content).CloseButton.Click += CloseButton_Click;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs when Step2 raises InstallFinished, which it does after extracting the package and
        /// trying to start the executable.
        /// </summary>
        private void FinishInstalling()
        {
            _currentStep = 3;
            LoadStep(_currentStep);
        }

        /// <summary>
        /// Reached from Step1's Next, which Step1 enables only while the agreement box is ticked.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            _currentStep = 2;
            LoadStep(_currentStep);
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Back rebuilds Step1, so its Loaded handler ticks the agreement box and refills the text
        /// again.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            _currentStep = 1;
            LoadStep(_currentStep);
        }


        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            _currentStep = 3;
            LoadStep(_currentStep);
        }
    }
}
