using Serilog;

namespace OfficeAddInstaller
{
    /// <summary>
    /// Shared app context giving the application directory, installer core and logger.
    /// </summary>
    public interface IAppBaseCtx
    {
        string AppDir { get; }
        VstoAddinInstallerCore InstallerCore { get; }
        ILogger AppLogger { get; }
    }
}
