/*
 * Copies text to and reads text from the system clipboard, picking the route from GetPlatform on
 * every call. Windows uses the WinForms Clipboard, while Linux and Mac start xclip or
 * pbcopy/pbpaste and pass the text through the child's standard input or output. GetPlatform tells
 * Mac from Linux by looking for folders typical of macOS. The class also builds start information
 * for opening a path and reports the folder of the running executable.
 */
using System;
using System.Diagnostics;
using System.IO;


namespace Terminal
{
    using Clipboard = System.Windows.Forms.Clipboard;


    public class ControlHelper
    {
        public enum Platform
        {
            Windows,
            Linux,
            Mac
        }


        public static void SendToClipboard(string _Text)
        {
            // Null or empty text returns at once and leaves the clipboard as it was.
            if (string.IsNullOrEmpty(_Text) == true)
            {
                return;
            }

            Platform Platform = GetPlatform();
            if (Platform == Platform.Windows)
            {
                // Clipboard.SetText throws while another program holds the clipboard, so up to
                // three attempts are made. A failure on all three is dropped without an error.
                for (int Index = 0; Index < 3; Index++)
                {
                    try
                    {
                        Clipboard.SetText(_Text);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Reached only when SetText did not throw, which ends the retries.
                    break;
                }
                return;
            }
            else if (Platform == Platform.Linux)
            {
                // Process.Start throws if xclip cannot be found, and that exception is not caught
                // here.
                Process XClipboard = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = "xclip",
                        Arguments = "-selection clipboard",
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        RedirectStandardInput = true,
                    }
                };
                XClipboard.Start();
                XClipboard.StandardInput.Write(_Text);
                // The tool reads until its input ends, so the input must be closed before
                // WaitForExit or the wait would not return.
                XClipboard.StandardInput.Close();
                XClipboard.WaitForExit();
                XClipboard.Dispose();
            }
            else if (Platform == Platform.Mac)
            {
                Process PbCopy = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = "pbcopy",
                        Arguments = "-pboard general -Prefer txt",
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        RedirectStandardInput = true,
                    }
                };
                PbCopy.Start();
                PbCopy.StandardInput.Write(_Text);
                PbCopy.StandardInput.Close();
                PbCopy.WaitForExit();
                PbCopy.Dispose();
            }
        }

        public static string GetFromClipBoard()
        {
            // Stays empty when the clipboard holds no text or every Windows attempt throws.
            string Result = string.Empty;

            Platform Platform = GetPlatform();
            if (Platform == Platform.Windows)
            {
                // All three reads run, because nothing breaks the loop. A read that throws is
                // ignored, and each read that succeeds replaces Result.
                for (int Index = 0; Index < 3; Index++)
                {
                    try
                    {
                        if (Clipboard.ContainsText() == true)
                        {
                            Result = Clipboard.GetText();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (Platform == Platform.Linux)
            {
                Process XClipboard = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = "xclip",
                        Arguments = "-selection clipboard -o",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                    }
                };
                XClipboard.Start();
                // Output is read to the end before WaitForExit, so the child cannot block on a
                // full output pipe while this side waits for it to exit.
                Result = XClipboard.StandardOutput.ReadToEnd();
                XClipboard.WaitForExit();
                XClipboard.Dispose();
            }
            else if (Platform == Platform.Mac)
            {
                Process PbPaste = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = "pbpaste",
                        Arguments = "-pboard general",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                    }
                };
                PbPaste.Start();
                Result = PbPaste.StandardOutput.ReadToEnd();
                PbPaste.WaitForExit();
                PbPaste.Dispose();
            }

            return Result;
        }

        /// <summary>
        /// Any PlatformID other than Unix or MacOSX counts as Windows. macOS can report Unix, so on
        /// Unix the four top-level folders decide: all four present means Mac, otherwise Linux.
        /// </summary>
        public static Platform GetPlatform()
        {
            Platform Platform = Platform.Windows;

            PlatformID PlatformID = Environment.OSVersion.Platform;
            if (PlatformID == PlatformID.Unix)
            {
                if (Directory.Exists("/Applications") == true &&
                    Directory.Exists("/System") && 
                    Directory.Exists("/Users") &&
                    Directory.Exists("/Volumes"))
                {
                    Platform = Platform.Mac;
                }
                else 
                {
                    Platform = Platform.Linux;
                }
            }
            else if (PlatformID == PlatformID.MacOSX)
            {
                Platform = Platform.Mac;
            }

            return Platform;
        }

        /// <summary>
        /// Start information that opens a file or folder with the desktop's program. On Linux this
        /// goes through xdg-open, because Mono does not open a document that is not a program.
        /// </summary>
        public static ProcessStartInfo GetOpenStartInfo(string _Path)
        {
            if (GetPlatform() == Platform.Linux)
            {
                // The quotes keep a path with spaces together as one argument to xdg-open.
                return new ProcessStartInfo("xdg-open", "\"" + _Path + "\"") { UseShellExecute = false };
            }
            return new ProcessStartInfo(_Path);
        }

        public static string ApplicationDirectory
        {
            get
            {
                // Takes the folder of the main module of this process, which is the executable
                // file.
                return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
        }
    }
}
