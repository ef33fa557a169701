// Stand-in for UpdateTools.exe, the outside updater that MelsaVia's update check starts and that
// is not available here: it waits for the program to end, extracts the update archive over the
// program's folder and starts the program again.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace UpdateTools
{
    /// <summary>
    /// UpdateTools &lt;old version&gt; &lt;new version&gt; &lt;process name&gt; &lt;folder, spaces as *-kk-*&gt; &lt;update file&gt;
    /// (the command line of AutoUpdate.StartUpdateVesion). Prints each step; exits with 1 when
    /// a step fails. A missing or broken archive leaves the program's files as they are.
    /// </summary>
    class Program
    {
        const string SpaceMarker = "*-kk-*";

        static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: UpdateTools <old version> <new version> <process name> <folder> <update file>");
                return 1;
            }
            string appName = args[2];
            string folder = Path.GetFullPath(args[3].Replace(SpaceMarker, " "));
            // AutoUpdate passes the update file's path as one argument, spaces and all; a name that
            // is not rooted lies in the program's folder.
            string updateFile = Path.Combine(folder, args[4]);
            Console.WriteLine($"Updating {appName} in {folder} from {args[0]} to {args[1]}");

            foreach (Process process in Process.GetProcessesByName(appName))
            {
                Console.WriteLine($"Waiting for {appName} (process {process.Id}) to end");
                process.WaitForExit();
            }
            Console.WriteLine($"{appName} is not running");

            if (!File.Exists(updateFile))
            {
                Console.Error.WriteLine($"Update file not found: {updateFile}; nothing changed");
                return 1;
            }
            // The whole archive is extracted to a temporary folder first, so a broken one changes
            // nothing in the program's folder.
            string temp = Path.Combine(Path.GetTempPath(), "UpdateTools-" + Guid.NewGuid().ToString("N"));
            try
            {
                try
                {
                    Console.WriteLine($"Extracting {updateFile}");
                    ZipFile.ExtractToDirectory(updateFile, temp);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"Cannot extract {updateFile}: {ex.Message}; nothing changed");
                    return 1;
                }
                foreach (string source in Directory.GetFiles(temp, "*", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(temp, source);
                    string target = Path.Combine(folder, relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(source, target, true);
                    Console.WriteLine($"Copied {relative}");
                }
            }
            finally
            {
                if (Directory.Exists(temp))
                {
                    Directory.Delete(temp, true);
                }
            }

            // The program is started by its name from its folder: <name>.exe on Windows, a file
            // of that name elsewhere.
            string program = Path.Combine(folder, OperatingSystem.IsWindows() ? appName + ".exe" : appName);
            try
            {
                Process started = Process.Start(new ProcessStartInfo(program) { WorkingDirectory = folder, UseShellExecute = false });
                Console.WriteLine($"Started {program} (process {started.Id})");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Cannot start {program}: {ex.Message}");
                return 1;
            }
            return 0;
        }
    }
}
