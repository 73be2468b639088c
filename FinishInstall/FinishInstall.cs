using IWshRuntimeLibrary;
using System;
using System.IO;

namespace FinishInstall
{
    class FinishInstall
    {
        /// <summary>
        /// Arguments are positional: 0 is the action, 1 the serial, 2 to 4 the Start Menu, Desktop
        /// and Quick Launch flags as "*1", 5 the install path. Flags and path are only read when
        /// all six are present.
        /// </summary>
        static void Main(string[] args)
        {
            //Check if there is something to do work with.
            if (args.Length > 0)
            {
                // All screensaver files live in the system folder, which is where Windows looks
                // for .scr files.
                string windowsSystemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);

                //Runs if the screensaver is to be installed.
                if (args[0] == "Install")
                {
                    //Renaming files if the phisical executables already exist.
                    if (File.Exists(windowsSystemPath + "\\Belvovan Screensaver.exe"))
                    {
                        //Rename to file extention .scr.
                        File.Delete(windowsSystemPath + "\\Belvovan Screensaver.scr");
                        // File.Move throws if the destination exists, so the old .scr is deleted
                        // first; deleting a missing file does not throw.
                        File.Move(windowsSystemPath + "\\Belvovan Screensaver.exe", windowsSystemPath + "\\Belvovan Screensaver.scr");
                    }
                    if (File.Exists(windowsSystemPath + "\\Belvovan Screensaver.exe.config"))
                    {
                        //Rename to file extention .scr.config.                        
                        File.Delete(windowsSystemPath + "\\Belvovan Screensaver.scr.config");
                        // The config keeps the same base name as the executable so the renamed
                        // .scr still finds its settings.
                        File.Move(windowsSystemPath + "\\Belvovan Screensaver.exe.config", windowsSystemPath + "\\Belvovan Screensaver.scr.config");
                    }

                    //The installer also recieved the serial.
                    if (args.Length > 1)
                    {                        
                        //Remove "*" which is the first character it recieves.
                        string serial = args[1].Substring(1);
                        //Creates the directory that the config will be put in if it does not exist.
                        string configPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\QuasaVan";
                        // CreateDirectory also succeeds when the folder exists, so this check only
                        // skips a redundant call.
                        if (!Directory.Exists(configPath))
                        {
                            Directory.CreateDirectory(configPath);
                        }
                        //Wirting the serial to the ocnfig file.
                        File.WriteAllText(configPath + "\\serial.tws", serial);
                    }

                    //Installing shortcuts.
                    if (args.Length > 5)
                    {
                        // The install path is joined directly to file names, so it is expected to
                        // end with a backslash; without one, the names are appended to the last
                        // folder name.
                        string installPath = args[5];
                        //Removing banner file from install path.
                        if (Directory.Exists(installPath))
                        {
                            File.Delete(installPath + "BelvovanBanner.jpg");
                        }
                        //Removing icon file from install path.
                        if (Directory.Exists(installPath))
                        {
                            File.Delete(installPath + "Belvovan.ico");
                        }
                        //Creating the start menu link
                        if (args[2] == "*1")
                        {
                            // The shortcut points at the .exe under the install path, not at the
                            // renamed .scr in the system folder.
                            createShortCut(installPath + "Belvovan Screensaver.exe", Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Belvovan Screensaver.lnk");
                        }
                        //Creating the Desktop link
                        if (args[3] == "*1")
                        {
                            createShortCut(installPath + "Belvovan Screensaver.exe", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\Belvovan Screensaver.lnk");
                        }
                        //Creating the QuickLaunch link
                        if (args[4] == "*1")
                        {
                            createShortCut(installPath + "Belvovan Screensaver.exe", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Internet Explorer\\Quick Launch\\Belvovan Screensaver.lnk");
                        }
                    }
                }

                //Runs if the screensaver is to be uninstalled.
                else if (args[0] == "Uninstall")
                {
                    //Removing the screensaver from system.
                    File.Delete(windowsSystemPath + "\\Belvovan Screensaver.scr");
                    //Removing the screensaver's config from the system.
                    File.Delete(windowsSystemPath + "\\Belvovan Screensaver.scr.config");
                    //Removing links.
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\Belvovan Screensaver.lnk");
                    // Uninstall deletes every link whether or not it was created, since
                    // File.Delete ignores missing files; a missing Quick Launch folder is skipped.
                    try
                    {
                        File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Internet Explorer\\Quick Launch\\Belvovan Screensaver.lnk");
                    }
                    catch (System.IO.DirectoryNotFoundException) { }
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Belvovan Screensaver.lnk");
                }
            }        
        }
        //Method that creates shortcuts.
        private static void createShortCut(string targetPath, string linkPath)
        {
            // Shortcut creation is best-effort: COM failures, a missing target folder (such as
            // Quick Launch on newer systems) or an IO error leave that link uncreated without
            // stopping the other links.
            try
            {
                //Makes sure no link already exist.
                File.Delete(linkPath);
                var shell = new WshShell();
                var shortcut = (IWshShortcut)shell.CreateShortcut(linkPath);
                shortcut.TargetPath = targetPath;
                shortcut.Save();
            }
            catch (System.Runtime.InteropServices.COMException) { }
            catch (System.IO.DirectoryNotFoundException) { }
            catch (System.IO.IOException) { }
        }
    }
}
