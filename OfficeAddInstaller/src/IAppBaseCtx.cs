/*
 * Exposes the application folder, the shared VstoInstallCore and the logger to the parts of the
 * app.
 */
using Serilog;

namespace OfficeAddInstaller
{
    public interface IAppBaseCtx
    {
        string AppDir { get; }
        VstoInstallCore InstallerCore { get; }
        ILogger AppLogger { get; }
    }
}
