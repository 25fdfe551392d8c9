// Installer stand-in (stubs/): the program that an update package holds for the Updater to start
// on Linux ("APP." once unpacked). It installs nothing: it writes "installed" and the time into
// installed.txt beside itself, so that a run shows it was started. make_update.py builds it.
using System;
using System.IO;

static class Installer
{
    static void Main()
    {
        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installed.txt"), "installed " + DateTime.Now.ToString("s") + "\n");
    }
}
