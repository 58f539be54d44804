// Stands in for the installer's uninstall step, which on Windows creates the custom action
// flickrParserInstaller and calls its Uninstall; Mono has no host that does.
using System;
using flickrParserInstall;

namespace Uninstall
{
    static class Program
    {
        static void Main()
        {
            try
            {
                using (flickrParserInstaller installer = new flickrParserInstaller())
                {
                    installer.Uninstall(null);
                }
            }
            catch (Exception e)
            {
                // As InstallUtil does, an exception from the custom action is reported, not a crash.
                Console.WriteLine("An exception occurred during the uninstallation: " + e.Message);
            }
        }
    }
}
