/*
 * Starts the POS application: it works out the file paths, makes sure the YAML settings file
 * exists and holds the default keys, and then builds one configuration from YAML, JSON and
 * command-line sources. That configuration drives a Serilog-backed logger factory, and both are
 * passed to the Bootstrapper that loads the application. The static logger must be assigned before
 * the global exception handlers are attached, because every handler logs through it. Unhandled
 * exceptions from the AppDomain, the dispatcher and unobserved tasks are logged. AppDomain and
 * dispatcher exceptions are also shown by replacing the main window's content with an error view,
 * when a main window exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CyroRex.Portos.POS.Common;
using CyroRex.Portos.POS.Configuration;
using CyroRex.Portos.POS.Views;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.CommandLine;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Prism.Modularity;
using Serilog;
using Serilog.Extensions.Logging;
using YamlDotNet.Serialization;

namespace CyroRex.Portos.POS
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shared by the static and instance exception handlers; it stays null until OnStartup
        /// creates it from the logger factory.
        /// </summary>
        private static ILogger _logger;


        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // This flag picks the path layout, the Serilog base level and whether startup
            // exceptions are caught below.
            var isDebug = IsDebug();

            // resolve configuration file paths, either pointing to the directory within the executing assemblies directory (when not debugging) 
            // or in programdata when running in debug mode (in visual studio)
            var pathResolver = new PathResolver(isDebug);

            // This runs before the builder so that the YAML source reads a file that already has
            // its default keys written back.
            InitializeYamlConfigurationFile(pathResolver.YamlConfigurationFilePath);

            // Later sources override earlier ones for the same key, so command-line arguments win
            // over the JSON settings, which win over the YAML file.
            var appSettingsConfigurationBuilder = new ConfigurationBuilder()
                .AddYamlFile(pathResolver.YamlConfigurationFilePath, optional: true)
                .AddJsonFile(pathResolver.JsonAppSettingsFilePath, optional: true)
                .AddCommandLine(e.Args);
            var appConfiguration = appSettingsConfigurationBuilder.Build();

            var loggerFactory = CreateLoggerFactory(appConfiguration, pathResolver, isDebug);

            _logger = loggerFactory.CreateLogger<App>();

            // With this policy, threads created in this domain get an unauthenticated principal by
            // default, not the Windows identity of the process.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.UnauthenticatedPrincipal);

            // Handle all exceptions unhandled within the Application.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Every exception that reaches this handler is marked handled, even when no main
            // window exists to show it, so the dispatcher keeps running.
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // Handle all exceptions unhandled within TaskParallelLibray's Tasks.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Handle all exceptions unhandled within the Dispatcher.
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;

            // The product version comes from the file version resource of the executing assembly's
            // file.
            var sbAppStartInfoString = new StringBuilder();
            sbAppStartInfoString.AppendLine("Application start");
            sbAppStartInfoString.AppendLine("- version:                           " + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion);
            sbAppStartInfoString.AppendLine("- config file path:                  " + pathResolver.YamlConfigurationFilePath);
            sbAppStartInfoString.AppendLine("- app settings file path (optional): " + pathResolver.JsonAppSettingsFilePath);
            sbAppStartInfoString.AppendLine("- logs directory path:               " + pathResolver.LogsDirectoryPath);
            sbAppStartInfoString.AppendLine("- modules directory path:            " + pathResolver.ModulesDirectoryPath);

            _logger.LogInformation(sbAppStartInfoString.ToString());

            try
            {
                // Module loading happens inside Run, so a failure there throws a
                // ModularityException, which ShowErrorView turns into a module-loading error view.
                var bootstrapper = new Bootstrapper(appConfiguration, pathResolver, loggerFactory);
                bootstrapper.Run();
            }
            // in release mode handle all startup exceptions (eg. when module loading fails) 
            catch (Exception ex) when (!isDebug)
            {
                // A false result means there was no main window yet to show the error in, so the
                // fallback is a message box with the full exception text, and then shutdown with
                // exit code 1.
                if (!HandleExceptionOnUI(ex))
                {
                    MessageBox.Show($"{ex}", "Nastala chyba pri spúštaní aplikácie", MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(1);
                }

            }
        }

        void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleExceptionOnUI(e.Exception);
            // Handled is set to true unconditionally, unlike Dispatcher_UnhandledException, which
            // only marks the exception handled when an error view was shown.
            e.Handled = true;
        }

        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Only logged; the exception is not marked observed here and nothing is shown on the
            // UI.
            _logger.LogError(e.Exception, "Unobserved task exception occured.");
        }

        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // When no main window exists, Handled stays false and the exception keeps propagating.
            e.Handled = HandleExceptionOnUI(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can hold a non-Exception object; in that case the cast gives null
            // and the event is ignored without logging.
            var ex = e.ExceptionObject as Exception;

            if (ex == null) return;

            // This is a process-level event, so showing the view cannot keep the process alive;
            // the return value is not used.
            HandleExceptionOnUI(ex);
        }

        /// <summary>
        /// Handle ui exception gracefully
        /// </summary>
        /// <param name="ex">Exception to handle</param>
        /// <returns>Whether the exception is handled.</returns>
        private static bool HandleExceptionOnUI(Exception ex)
        {
            // The AppDomain handler filters null out beforehand, and the dispatcher event
            // arguments carry the exception that was raised.
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            // The log message names the runtime exception type, for example "Unhandled
            // System.InvalidOperationException", and the full exception goes along as structured
            // data.
            _logger.LogError(ex, $"Unhandled {ex.GetType()}");

            return ShowErrorView(ex);
        }

        /// <summary>
        /// Show error information on UI
        /// </summary>
        /// <param name="ex">Exception to show</param>
        /// <returns>Whether the exception was handled</returns>
        private static bool ShowErrorView(Exception ex)
        {
            // MainWindow is null until a window has been created, so failures early in startup
            // fall back to the caller's own handling.
            var mainWindow = Application.Current.MainWindow;

            if (mainWindow != null)
            {
                UIElement content;

                // Module loading failures get their own view; any other exception type, including
                // subclasses of other exceptions, gets the generic ErrorView.
                if (ex is ModularityException modularityEx)
                {
                    content = new ModuleLoadingErrorView(modularityEx);
                }
                else
                {
                    content = new ErrorView(ex);
                }

                // This replaces the whole window content, so the previous UI is not visible again
                // after an error.
                mainWindow.Content = content;                

                return true;
            }

            return false;
        }

        /// <summary>
        /// Ensures that yaml configuration file exists and contains all configuration stubs, common to all clients
        /// </summary>
        /// <param name="configFilePath">The yaml configuration file path</param>
        private static void InitializeYamlConfigurationFile(string configFilePath)
        {
            // check for arguments
            if (string.IsNullOrWhiteSpace(configFilePath))
            {
                // The guard runs before any file access, so a blank path never reaches File.Exists
                // or Directory.CreateDirectory.
                throw new ArgumentException("Invalid config file path.", nameof(configFilePath));
            }

            IDictionary<string, object> config = null;

            if (File.Exists(configFilePath))
            {
                // read file content, deserialize into dynamic object and merge with missing settings
                using (var sr = new StringReader(File.ReadAllText(configFilePath)))
                {
                    // ExpandoObject implements IDictionary<string, object>, so the deserialized
                    // root mapping can be patched through the dictionary interface.
                    config = new YamlDotNet.Serialization.Deserializer().Deserialize<ExpandoObject>(sr);
                }
            }
            else
            {
                // ensure that the parent directory exists
                Directory.CreateDirectory(Path.GetDirectoryName(configFilePath));
            }

            // if config file is empty, create new empty dictionary so that we can use it in non-null path
            if (config == null)
            {
                // A missing file and a file with no YAML content both end up here, so the Patch
                // chain below always works on a non-null dictionary.
                config = new Dictionary<string, object>();
            }

            // set default settings //

            config
                .Patch("ApiUrl", "http://localhost:3000")
                .Patch("Culture", "sk-SK")
                .Patch("DeviceName", "P01")
                .Patch("LicenceNotificationDaysTreshold", 14)
                .Patch("Serilog.MinimumLevel.Default", "Information")
                .Patch("Modules.Notification.Active", true)
                //// Touch
                .Patch("Modules.TouchUI.Active", false)
                .Patch("Modules.TouchUI.PluTileSize", "medium")
                .Patch("Modules.TouchUI.TicketItemDialogShowMode", "Always")
                .Patch("Modules.TouchUI.ShowDeliveryColumn", false)
                .Patch("Modules.TouchUI.ShowPurchaseTypeColumn", false)
                .Patch("Modules.TouchUI.ShowTakeAwayTicketsGroup", false)
                .Patch("Modules.TouchUI.ShowDeliveryTicketsGroup", false)
                .Patch("Modules.TouchUI.ShowUncategorizedTicketsGroup", true)
                .Patch("Modules.TouchUI.AutomaticTicketNameFormat", "Automatický účet {0:dd.MM. HH:mm:ss}")
                .Patch("Modules.TouchUI.AutomaticTicketPurchaseType", "WalkIn")
                .Patch("Modules.TouchUI.DefaultPurchaseType", "WalkIn")
                .Patch("Modules.TouchUI.ShowTicketPurchaseTypePickerInCreateTicketDialog", true)
                //// Appearance
                .Patch("Modules.Appearance.WindowState", "Maximized")
                .Patch("Modules.Rounding.RoundingTreshold", 0.05M)
                .Patch("Modules.Rounding.EnableFrom", "2022-07-01T00:00:00.000+02:00")
                //// Statistics
                .Patch("Modules.Statistics.PrintTotalAmountsSection", true)
                .Patch("Modules.Statistics.PrintPaymentTypesSection", true)
                .Patch("Modules.Statistics.PrintVatAmountsSection", true)
                .Patch("Modules.Statistics.PrintUsersSection", true)
                .Patch("Modules.Statistics.PrintUserDiscountsSection", true)
                .Patch("Modules.Statistics.PrintUserPaymentsSection", true)
                .Patch("Modules.Statistics.PrintUserTicketsCountSection", true)
                .Patch("Modules.Statistics.PrintUserQuantititesSection", true)
                .Patch("Modules.Statistics.PrintPlusByUserSection", false)
                .Patch("Modules.Statistics.PrintArticleCategoriesSection", true)
                .Patch("Modules.Statistics.PrintStocksSection", true)
                .Patch("Modules.Statistics.PrintCustomersSection", true)
                .Patch("Modules.Statistics.PrintHoursSection", false)
                .Patch("Modules.Statistics.PrintPlusByArticleCategorySection", true)
                //// Modules
                .Patch("Modules.OrderEndpointRedirection.Active", false)
                .Patch("Modules.OrderEndpointRedirection.Redirections", new[]
                {
                    new { EndpointNameOrigin = "00", EndpointNameDestination = "01" },
                })
                .Patch("Modules.Scale.Active", false)
                .Patch("Modules.Scale.ScaleType", "Apollo")
                .Patch("Modules.Scale.PortName", "COM4")
                .Patch("Modules.Scale.BaudRate", 9600)
                .Patch("Modules.Scale.MeasurementTimeout", 5000)
                .Patch("Modules.Scale.MeasurementRetryDelay", 250)
                .Patch("Modules.Scale.MeasurementMinWeight", 0.006M)
                .Patch("Modules.CustomerDisplay.Active", false)
                .Patch("Modules.CustomerDisplay.DisplayType", "EPSON")
                .Patch("Modules.CustomerDisplay.PortName", "COM5")
                .Patch("Modules.CustomerDisplay.BaudRate", 9600)
                .Patch("Modules.CustomerDisplay.ColumnsCount", 20)
                .Patch("Modules.CustomerDisplay.RowsCount", 2)
                .Patch("Modules.CustomerDisplay.RowsCount", false)
                .Patch("Modules.CustomerDisplay.IdleTimeout", 10000)
                .Patch("Modules.CustomerDisplay.IdleMessages", new[]
                {
                    "      Vitajte!",
                    "  Portos Pokladňa",
                })
                //// Sale deletions
                .Patch("Modules.SaleDeletions.Active", false)
                .Patch("Modules.SaleDeletions.FilePath", @"%programdata%/cyrorex/portos/pos/vymazy.csv")
                //// PosTerminal
                .Patch("Modules.PosTerminal.Active", false)
                .Patch("Modules.PosTerminal.Protocol.Name", @"Printec")
                .Patch("Modules.PosTerminal.Protocol.Version", @"1")
                .Patch("Modules.PosTerminal.SerialPort.PortName", @"COM5")
                .Patch("Modules.PosTerminal.SerialPort.BaudRate", 9600)
                .Patch("Modules.PosTerminal.SerialPort.DataBits", 8)
                .Patch("Modules.PosTerminal.SerialPort.Parity", @"None")
                .Patch("Modules.PosTerminal.SerialPort.StopBits", 1)
                .Patch("Modules.PosTerminal.SerialPort.FlowControl", @"None")
                //// Vouchers
                .Patch("Modules.Voucher.Active", false)
                .Patch("Modules.Voucher.ServerBaseAddress", @"http://...")
                .Patch("Modules.Voucher.ApiKey", @"")
                .Patch("Modules.Voucher.UserName", @"")
                .Patch("Modules.Voucher.VoucherVatCategory", 3)
                ;



            // store modifed settings
            var yamlText = new YamlDotNet.Serialization.Serializer().Serialize(config);
            // The file is rewritten on every start, even when no key changed; values come from the
            // deserialized data, so YAML comments in the old file are not carried over.
            File.WriteAllText(configFilePath, yamlText);
        }


        private static ILoggerFactory CreateLoggerFactory(IConfiguration appConfiguration, PathResolver pathResolver, bool isDebug)
        {
            // Both arguments are used directly below, the configuration by ReadFrom and the
            // resolver for the rolling file name format.
            if (appConfiguration == null)
            {
                throw new ArgumentNullException(nameof(appConfiguration));
            }

            if (pathResolver == null)
            {
                throw new ArgumentNullException(nameof(pathResolver));
            }

            // The Debug or Information level is set first, so a Serilog section in the
            // configuration (such as the MinimumLevel key written to the YAML defaults) can
            // override it. Console and rolling file share one output template, and at most 31
            // rolled log files are kept.
            var serilogLogger = new LoggerConfiguration()
                .MinimumLevel.Is(isDebug ? Serilog.Events.LogEventLevel.Debug : Serilog.Events.LogEventLevel.Information)
                .ReadFrom.Configuration(appConfiguration)
                .WriteTo.Console(outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message} <s:{SourceContext}>{NewLine}{Exception}")
                .WriteTo.RollingFile(pathResolver.LogsRollingFileNameFormat, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message} <s:{SourceContext}>{NewLine}{Exception}", retainedFileCountLimit: 31)
                .CreateLogger();

            // The Serilog logger is wrapped, so the Bootstrapper and the rest of the app log
            // through Microsoft.Extensions.Logging abstractions.
            return new SerilogLoggerFactory(serilogLogger);
        }

        public static bool IsDebug()
        {
            // Returning false means release-mode behaviour throughout: startup exceptions are
            // caught, and the base log level is Information.
            return false;
        }
    }
}
