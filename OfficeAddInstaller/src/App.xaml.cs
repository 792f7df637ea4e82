/*
 * Starts the installer: builds the config rooted at the application directory, opens a debug-level
 * file log in its logs folder, creates the install core for Word and Excel, and shows the main
 * window over a view model of that core; exit flushes the log.
 */
namespace OfficeAddInstaller
{
    using System;
    using System.IO;
    using System.Windows;

    using Serilog;

    /// <summary>
    /// The installer's start: logger, config, core, view model and main window.
    /// </summary>
    public partial class App : Application, IAppBaseCtx
    {
        public string AppDir { get; } = AppDomain.CurrentDomain.BaseDirectory;
        public VstoInstallCore InstallerCore { get; private set; }
        public ILogger AppLogger => Log.Logger;

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // The .vsto files lie beside the installer as <AppDir>\<host>\OfficeAI<host>.vsto.
            var config = new InstallerConfig
            {
                VstoRootDir = AppDir,
                LogDir = Path.Combine(AppDir, "logs"),
                VstoMinVersion = "10.0.50903",
                VstoAddinNameFormat = "OfficeAI{host}",
            };
            // Assigned before the core is built, because the core receives Log.Logger and
            // AppLogger reads it.
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.File(Path.Combine(config.LogDir, "installer.log")).CreateLogger();
            InstallerCore = new VstoInstallCore(Log.Logger, new[] { "Word", "Excel" }, config);
            new MainWindow(new MainWindowViewModel(InstallerCore)).Show();
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            Log.CloseAndFlush();
        }
    }
}
