/*
 * Marked RunInstaller(true) so installer tools pick it up. The constructor builds the process and
 * service installers defined in the designer part, and both AfterInstall handlers do nothing.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace BraneZaConnectorService
{
  [RunInstaller(true)]
  public partial class ProjectInstaller : Installer
  {
    public ProjectInstaller()
    {
      InitializeComponent();
    }

    private void serviceProcessInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
    {

    }

    private void serviceInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
    {

    }
  }
}
