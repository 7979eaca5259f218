/*
 * Defines the command-line entry point: a root command with init, status, activate, deactivate,
 * add, update and an auto-sync group with install, unload, start and stop. Each leaf handler takes
 * the configuration path from -f and hands it to InitializeConfiguration, XtractorSync or
 * XtractorAutoSync, which do the real work. The handlers catch nothing themselves, so exceptions
 * rise out of app.Execute into the catch chain in Main. That chain reports each known exception
 * type, under its own error code, both to the log and to the console. The two reporting helpers
 * are created just before Execute so the chain can use them.
 */
#nullable enable

using Xtractor.AutoSync;
using Xtractor.Configuration;
using Xtractor.Logging;
using Xtractor.Network.HttpClient;
using Xtractor.Sync;
using Xtractor.Utils;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.DirectoryServices;
using System.IO;
using System.Net.Http;

namespace Xtractor.Core
{
    class Program
    {
        /// <summary>
        /// Static so the catch blocks in Main can reach them; null until assigned just before
        /// app.Execute.
        /// </summary>
        private static XtractorLogMessage? _xtractorLogMessage;
        private static GenerateConsoleMessage? _generateConsoleMessage;
        static void Main(string[] args)
        {
            // Verbatim banner shown as extended help on the root and on each top-level command,
            // and printed in cyan when those commands run.
            var consoleString = @"
-------------------------------------------------------
____  ___ __                        __                
\   \/  //  |_____________    _____/  |_  ___________ 
 \     /\   __\_  __ \__  \ _/ ___\   __\/  _ \_  __ \
 /     \ |  |  |  | \// __ \\  \___|  | (  <_> )  | \/
/___/\  \|__|  |__|  (____  /\___  >__|  \____/|__|   
	  \_/                 \/     \/                 
-------------------------------------------------------
            extracts & synchronizes user data
                 ZENVILIN
-------------------------------------------------------";
            // MakeSuggestionsInErrorMessage lets errors for a mistyped command suggest close
            // command names.
            var app = new CommandLineApplication
            {
                Name = "Xtractor.exe",
                FullName = @"Xtractor CLI",
                Description = @"Xtractor CLI",
                MakeSuggestionsInErrorMessage = true,
                ExtendedHelpText = consoleString
            };
            app.Command("init", (initCommand) =>
            {
                initCommand.Description = "Xtractor Initialization";
                initCommand.HelpOption("-h|--help");
                initCommand.ExtendedHelpText = consoleString;
                // SingleValue option whose Value() is null when -f is absent; init passes it on
                // raw, and InitializeConfiguration substitutes xtractor.config itself.
                var fileOption =
                    initCommand.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                initCommand.OnExecute(() =>
                    {
                        initCommand.Description = "Initializes Configuration File with the default values";
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        Console.WriteLine(consoleString);
                        Console.ResetColor();

                        // The constructor performs the whole interactive setup and the instance is
                        // discarded; an exception from it skips the return and is handled in Main.
                        new InitializeConfiguration(fileOption.Value());
                        return 0;
                    }
                );
            });
            app.Command("status", (command) =>
            {
                command.Description = "Get the status of the User present on the EvtaVo Platform";
                command.HelpOption("-h|--help");
                command.ExtendedHelpText = consoleString;
                // NoValue flag: HasValue() is true only when -m is present, and that bool goes to
                // XtractorSync as the manual flag.
                var manualOption =
                    command.Option("-m|--manual", "Used for performing manual user operation", CommandOptionType.NoValue);
                var fileOption =
                    command.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                
                
                command.OnExecute(() =>
                {
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.WriteLine(consoleString);
                    Console.ResetColor();

                    // Same fallback name as every other command and as InitializeConfiguration.
                    string configurationFile = fileOption.Value() ?? "xtractor.config";
                    
                    XtractorSync xtractorSync = new XtractorSync(configurationFile, manualOption.HasValue());
                    // Each of these commands builds a fresh XtractorSync and calls one method on
                    // it; status calls GetStatusEmployee.
                    xtractorSync.GetStatusEmployee();

                    return 0;
                });
            });
            app.Command("activate", (command) =>
            {
                command.Description = "Activates the inactive users on the EvtaVo Platform";
                command.HelpOption("-h|--help");
                command.ExtendedHelpText = consoleString;
                var manualOption =
                    command.Option("-m|--manual", "Used for performing manual user operation", CommandOptionType.NoValue);
                var fileOption =
                    command.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                
                command.OnExecute(() =>
                {
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.WriteLine(consoleString);
                    Console.ResetColor();

                    string configurationFile = fileOption.Value() ?? "xtractor.config";
                    XtractorSync xtractorSync = new XtractorSync(configurationFile, manualOption.HasValue());
                    xtractorSync.ActivateEmployee();

                    return 0;
                });
            });
            app.Command("deactivate", (command) =>
            {
                command.Description = "Deactivates the inactive users on the EvtaVo Platform";
                command.HelpOption("-h|--help");
                command.ExtendedHelpText = consoleString;
                var manualOption =
                    command.Option("-m|--manual", "Used for performing manual user operation", CommandOptionType.NoValue);
                var fileOption =
                    command.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                
                command.OnExecute(() =>
                {
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.WriteLine(consoleString);
                    Console.ResetColor();

                    string configurationFile = fileOption.Value() ?? "xtractor.config";
                    XtractorSync xtractorSync = new XtractorSync(configurationFile, manualOption.HasValue());
                    xtractorSync.DeactivateEmployee();

                    return 0;
                });
            });
            // add declares no -m option and always passes false for the manual flag.
            app.Command("add", (command) =>
            {
                command.Description = "Add the User to the EvtaVo Platform";
                command.HelpOption("-h|--help");
                command.ExtendedHelpText = consoleString;
                var fileOption =
                    command.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                
                command.OnExecute(() =>
                {
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.WriteLine(consoleString);
                    Console.ResetColor();

                    string configurationFile = fileOption.Value() ?? "xtractor.config";
                    XtractorSync xtractorSync = new XtractorSync(configurationFile, false);
                    xtractorSync.AddEmployee();

                    return 0;
                });
            });
            app.Command("update", (command) =>
            {
                command.Description = "Synchronizes the User Data to the EvtaVo Platform";
                command.HelpOption("-h|--help");
                command.ExtendedHelpText = consoleString;
                var manualOption =
                    command.Option("-m|--manual", "Used for performing manual user operation", CommandOptionType.NoValue);
                var fileOption =
                    command.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                
                command.OnExecute(() =>
                {
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.WriteLine(consoleString);
                    // update sets the colour to White instead of resetting it, so the output that
                    // follows prints white.
                    Console.ForegroundColor = ConsoleColor.White;
                   
                    string configurationFile = fileOption.Value() ?? "xtractor.config";
                    XtractorSync xtractorSync = new XtractorSync(configurationFile, manualOption.HasValue());
                    xtractorSync.UpdateEmployee();

                    return 0;
                });
            });
            // Group command whose -f option is declared here and read by the four subcommands
            // through the closure, since they declare no options of their own.
            app.Command("auto-sync", (autoSyncCommand) =>
            {
                autoSyncCommand.Description = "Synchronizes the User Data to the EvtaVo Platform";
                autoSyncCommand.HelpOption("-h|--help");
                autoSyncCommand.ExtendedHelpText = consoleString;
                var fileOption =
                    autoSyncCommand.Option("-f|--file",
                        "Specify the Configuration File", CommandOptionType.SingleValue);
                autoSyncCommand.OnExecute(() =>
                {
                    autoSyncCommand.ShowHelp();
                    // A bare auto-sync shows help and returns 1, while the root returns 0; Main
                    // discards the result of app.Execute either way.
                    return 1;
                });
                
                autoSyncCommand.Command("install", loadAutoSyncCommand =>
                {
                    loadAutoSyncCommand.Description = "Loads Auto Synchronization Service.";
                    loadAutoSyncCommand.HelpOption("-h|--help");
                    // Unlike the top-level commands, these handlers return nothing and do not
                    // print the banner.
                    loadAutoSyncCommand.OnExecute(() =>
                    {
                        string configFilePath = fileOption.Value() ?? "xtractor.config";
                        XtractorAutoSync xtractorAutoSync = new XtractorAutoSync(configFilePath);
                        // install and unload call AutoSyncInstaller with true and false; start and
                        // stop below call AutoSyncService the same way.
                        xtractorAutoSync.AutoSyncInstaller(true);
                    });
                });
                
                autoSyncCommand.Command("unload", unloadAutoSyncCommand =>
                {
                    unloadAutoSyncCommand.Description = "Unloads Auto Synchronization Service.";
                    unloadAutoSyncCommand.HelpOption("-h|--help");
                    
                    unloadAutoSyncCommand.OnExecute(() =>
                    {
                        string configFilePath = fileOption.Value() ?? "xtractor.config";
                        XtractorAutoSync xtractorAutoSync = new XtractorAutoSync(configFilePath);
                        xtractorAutoSync.AutoSyncInstaller(false);
                    });
                });
                
                autoSyncCommand.Command("start", startAutoSyncCommand =>
                {
                    startAutoSyncCommand.Description = "Starts Auto Synchronization Service.";
                    startAutoSyncCommand.HelpOption("-h|--help");
                    startAutoSyncCommand.OnExecute(() =>
                    {
                        string configFilePath = fileOption.Value() ?? "xtractor.config";
                        XtractorAutoSync xtractorAutoSync = new XtractorAutoSync(configFilePath);
                        xtractorAutoSync.AutoSyncService(true);
                    });
                });
                
                autoSyncCommand.Command("stop", stopAutoSyncCommand =>
                {
                    stopAutoSyncCommand.Description = "Stops Auto Synchronization Service.";
                    stopAutoSyncCommand.HelpOption("-h|--help");
                    stopAutoSyncCommand.OnExecute(() =>
                    {
                        string configFilePath = fileOption.Value() ?? "xtractor.config";
                        XtractorAutoSync xtractorAutoSync = new XtractorAutoSync(configFilePath);
                        xtractorAutoSync.AutoSyncService(false);
                    });
                });

            });
            // With no command given, the root only shows help.
            app.OnExecute(() =>
            {
                app.ShowHelp();
                return 0;
            });
            app.HelpOption("-h|--help");
            // The version string is fixed here and printed by --version.
            app.VersionOption("--version","1.0.2");
            
            // Created after the command tree is built and before Execute, so every catch block
            // below finds them non-null.
            _xtractorLogMessage = new XtractorLogMessage();
            _generateConsoleMessage = new GenerateConsoleMessage();

            // Main is void and ignores the int from app.Execute, so handler return codes and
            // caught errors leave the exit code unchanged; exception types not caught below end
            // the program unhandled.
            try
            {
                app.Execute(args);
            }
            catch (CommandParsingException ce)
            {
                // Parsing errors such as an unknown option are only printed in dark red with the
                // help text and are not written to the log.
                Console.ForegroundColor = ConsoleColor.DarkRed;
                Console.WriteLine("[-] Error Occurred : " + ce.Message);
                Console.ResetColor();
                app.ShowHelp();
            }
            catch (InvalidConfiguration ce)
            {
                // GetSourceType raises this for YAML parse errors; this and every handler after it
                // write the same code and message to the log and to the console.
                _xtractorLogMessage.ErrorLog(ErrorMessage.InvalidConfiguration, ce.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.InvalidConfiguration,ce.Message);
            }
            catch (DirectoryServicesReferralError de)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.DirectoryServicesReferralError,de.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.DirectoryServicesReferralError,de.Message);
            }
            catch (InvalidActiveDirectoryObject de)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.InvalidActiveDirectoryObject,de.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.InvalidActiveDirectoryObject,de.Message);
            }
            catch (DirectoryServicesCOMException dc)
            {
                // COM errors from directory access are reported under the same
                // InvalidActiveDirectoryObject code as the custom exception above.
                _xtractorLogMessage.ErrorLog(ErrorMessage.InvalidActiveDirectoryObject,dc.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.InvalidActiveDirectoryObject,dc.Message);
            }
            catch (InvalidCsvFile csvFileException)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.InvalidCsvFile, csvFileException.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.InvalidCsvFile,csvFileException.Message);
            }
            catch (FileNotFoundException fe)
            {
                // Reached for example when GetSourceType reads a configuration path that does not
                // exist.
                _xtractorLogMessage.ErrorLog(ErrorMessage.FileNotFound, fe.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.FileNotFound, fe.Message);
            }
            catch (OrganizationNotFound onf)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.OrganizationNotFound, onf.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.OrganizationNotFound,onf.Message);
            }
            catch (OrganizationDeactivated od)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.OrganizationDeactivated, od.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.OrganizationDeactivated, od.Message);
            }
            catch (InvalidPrivateKey ip)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.InvalidPrivateKey, ip.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.InvalidPrivateKey, ip.Message);
            }
            catch (InvalidAuthorizationAttributes ia)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.InvalidAuthorizationAttributes, ia.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.InvalidAuthorizationAttributes, ia.Message);
            }
            catch (ExpiredAccessToken ea)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.ExpiredAccessToken,ea.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.ExpiredAccessToken,ea.Message);
            }
            catch (HttpRequestException he)
            {
                // Network failures from HTTP calls are reported as ErrorConnection.
                _xtractorLogMessage.ErrorLog(ErrorMessage.ErrorConnection,he.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.ErrorConnection,he.Message);
            }
            catch (PublicKeyAlreadyExist pe)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.PublicKeyAlreadyExist,pe.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.PublicKeyAlreadyExist, pe.Message);
            }
            catch (UnauthorizedAccessException ue)
            {
                // UnauthorizedAccessException also covers file system permission errors, for
                // example when File.WriteAllText cannot write the configuration file.
                _xtractorLogMessage.ErrorLog(ErrorMessage.UnauthorizedAccess,ue.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.UnauthorizedAccess,ue.Message);
            }
            catch (PublicKeyNotFound pn)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.PublicKeyNotFound,pn.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.PublicKeyNotFound,pn.Message);
            }
        }
    }
}
