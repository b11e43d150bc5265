/*
 * Tests follow the POS program's start without WPF by running its configuration steps and its view
 * model and module machinery on their own. A config file is written, defaulted with Patch and read
 * back through the YAML configuration source. Module settings and a published event are then
 * checked against the order endpoint redirection module. View models are resolved through a MEF
 * catalog and the Unity container. The Bootstrapper's module catalog and the directory module
 * catalog are created by reflection on the program assembly, because those types are not public,
 * and are then checked for order and discovery.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS;
using CyroRex.Portos.POS.Configuration;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Modules.FiscalModule.ViewModels;
using CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels;
using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels;
using CyroRex.Portos.POS.Resolvers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using POS.Tests.Fiscal;
using POS.Tests.Infrastructure;
using Prism.Modularity;
using Unity;
using Xunit;

namespace POS.Tests.App
{
    /// <summary>
    /// 010's start. App and the shell need WPF's PresentationFramework, which Mono lacks, so App's
    /// config file is followed through the steps it takes (YamlDotNet's ExpandoObject, 010's Patch,
    /// YamlDotNet's serializer, the YAML configuration source), and the Bootstrapper is loaded and
    /// asked for its module catalog only.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// The program's assembly, reached through a public type in it, is what the reflection
        /// below loads its non-public types from by full name. Those lookups throw if a name is
        /// missing.
        /// </summary>
        private static readonly Assembly Program = typeof(ExpandoObjectExtensions).Assembly;

        /// <summary>
        /// The config file with the given content, patched with defaults as
        /// App.InitializeYamlConfigurationFile does on every start, then read as App reads it.
        /// </summary>
        private static IConfiguration ConfigFile(string content, Action<IDictionary<string, object>> patchDefaults)
        {
            // A file with a unique name in the temp folder. The finally block deletes it whatever
            // the patch or the read does.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, content);
            try
            {
                IDictionary<string, object> config;
                // Deserialized as an ExpandoObject, so Patch can work on nested dictionaries of
                // string keys.
                using (var reader = new StringReader(File.ReadAllText(path)))
                    config = new YamlDotNet.Serialization.Deserializer().Deserialize<ExpandoObject>(reader);
                patchDefaults(config);
                File.WriteAllText(path, new YamlDotNet.Serialization.Serializer().Serialize(config));

                // Build loads the file at once, so the values survive the deletion in finally.
                return new ConfigurationBuilder().AddYamlFile(path, optional: true).Build();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigFileGetsTheDefaultsAndKeepsItsOwnValues()
        {
            var configuration = ConfigFile("ApiUrl: http://127.0.0.1:4000\nModules:\n  Scale:\n    PortName: COM9\n", config => config
                .Patch("ApiUrl", "http://localhost:3000")
                .Patch("DeviceName", "P01")
                .Patch("Modules.Scale.Active", false)
                .Patch("Modules.Scale.PortName", "COM4")
                .Patch("Modules.CustomerDisplay.IdleMessages", new[] { "      Vitajte!" }));

            Assert.Equal("http://127.0.0.1:4000", configuration["ApiUrl"]);
            Assert.Equal("COM9", configuration["Modules:Scale:PortName"]);
            Assert.Equal("P01", configuration["DeviceName"]);
            Assert.False(configuration.GetValue<bool>("Modules:Scale:Active"));
            // A patched array becomes indexed keys such as ":0" in the configuration.
            Assert.Equal("      Vitajte!", configuration["Modules:CustomerDisplay:IdleMessages:0"]);
        }

        [Fact]
        public void OrderEndpointRedirectionDefaultsOfTheConfigFileRedirectTheFirstEndpoint()
        {
            // The module switched on, with the redirections App writes by default.
            IAppSettings appSettings = new AppSettings(ConfigFile("Modules:\n  OrderEndpointRedirection:\n    Active: true\n", config => config
                .Patch("Modules.OrderEndpointRedirection.Active", false)
                .Patch("Modules.OrderEndpointRedirection.Redirections", new[]
                {
                    new { EndpointNameOrigin = "00", EndpointNameDestination = "01" },
                })));

            // As POSModuleInitializer hands the module its settings.
            var host = new PosModuleHost();
            // The module gets its settings the way the program hands them over: by the module's
            // own name, before Initialize.
            var module = host.Container.Resolve<OrderEndpointRedirectionModule>();
            module.Settings = appSettings.GetSettingsForModule(module.Name);
            module.Initialize();
            var plu = new Plu { Name = "Cola", OrderEndpointNames = new OrderEndpointNames(new[] { "00" }) };
            // The file sets Active to true and the default false does not override it. The module
            // is therefore on and rewrites endpoint "00" of the selected item to "01".
            host.EventAggregator.GetEvent<PluSelectedEvent>().Publish(new PluSelectedEventArgs(plu, null));

            Assert.Equal(new[] { "01" }, plu.OrderEndpointNames);
        }

        [Fact]
        public async Task ViewModelsOfEveryRegistrationPolicyResolveByNameAndSharedOnesOnce()
        {
            // Initializing the fiscal and statistics modules registers their services in the
            // container that the resolver uses.
            var host = await ProgramHost.StartAsync();
            ProgramHost.Initialize(host.Container.Resolve<CyroRex.Portos.POS.Modules.FiscalModule.FiscalModule>().Initialize);
            ProgramHost.Initialize(host.Container.Resolve<CyroRex.Portos.POS.Modules.StatisticsModule.StatisticsModule>().Initialize);
            var catalog = new AggregateCatalog();
            var resolver = new UnityViewModelResolver(new CompositionContainer(catalog), host.Container);

            // As Bootstrapper.LoadModuleExports adds each loaded module's exports (its whole assembly,
            // whose WPF types Mono can't load: here the view models that declare a registration policy).
            catalog.Catalogs.Add(new TypeCatalog(typeof(HomeViewModel)));
            // These four come from the fiscal module. The view models on either side come from the
            // presentation logic and statistics modules.
            catalog.Catalogs.Add(new TypeCatalog(typeof(RecordCopyViewModel), typeof(CashTransferListViewModel), typeof(SalesReportsViewModel), typeof(CashCalculationViewModel)));
            catalog.Catalogs.Add(new TypeCatalog(typeof(StatsViewModel)));

            // Manual, Register, Register, Singleton and Manual, Singleton.
            foreach (var name in new[] { "HomeViewModel", "RecordCopyViewModel", "CashTransferListViewModel", "SalesReportsViewModel", "CashCalculationViewModel", "StatsViewModel" })
            {
                var viewModel = resolver.Resolve(name);
                Assert.NotNull(viewModel);
                // Every name resolves to an object, and a second resolve by the same name gives
                // the same object.
                Assert.Same(viewModel, resolver.Resolve(name));
            }
        }

        [Fact]
        public void ModuleCatalogPutsEachModuleAfterTheModulesItDependsOn()
        {
            var catalog = CreateBootstrapperModuleCatalog();

            catalog.Initialize();

            var order = catalog.Modules.Select(m => m.ModuleName).ToList();
            // 14 modules are expected. Each module's type must load, and each of its dependencies
            // must come earlier in the order.
            Assert.Equal(14, order.Count);
            foreach (var module in catalog.Modules)
            {
                Assert.NotNull(Type.GetType(module.ModuleType));
                Assert.All(module.DependsOn, dependency => Assert.True(order.IndexOf(dependency) >= 0 && order.IndexOf(dependency) < order.IndexOf(module.ModuleName)));
            }
            Assert.True(order.IndexOf("NotificationModule") < order.IndexOf("BusinessLogicModule"));
            Assert.True(order.IndexOf("PresentationLogicModule") < order.IndexOf("UIModule"));
        }

        [Fact]
        public void ModuleCatalogAddsTheModulesFoundInItsDirectory()
        {
            var modulePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var moduleFile = typeof(CyroRex.Portos.POS.Modules.OrderEndpointRedirectionModule.OrderEndpointRedirectionModule).Assembly.Location;
            Directory.CreateDirectory(modulePath);
            File.Copy(moduleFile, Path.Combine(modulePath, Path.GetFileName(moduleFile)));
            try
            {
                // The directory catalog is created by reflection, and its ModulePath is set to a
                // folder that holds only the copied module assembly.
                var catalog = (ModuleCatalog)Activator.CreateInstance(Program.GetType("CyroRex.Portos.POS.Services.POSDirectoryModuleCatalog", true));
                catalog.GetType().GetProperty("ModulePath").SetValue(catalog, modulePath);
                // BusinessLogicModule is added by hand, so the module found in the folder has the
                // dependency it names.
                catalog.AddModule("BusinessLogicModule", typeof(CyroRex.Portos.POS.Modules.BusinessLogicModule.BusinessLogicModule).AssemblyQualifiedName);

                catalog.Initialize();

                // Initialize appends modules found on disk after the ones added by hand, so the
                // found one is last.
                var found = catalog.Modules.Last();
                Assert.Equal("OrderEndpointRedirection", found.ModuleName);
                Assert.Equal(new[] { "BusinessLogicModule" }, found.DependsOn);
            }
            finally
            {
                // Recursive, so the copied assembly goes with the folder.
                Directory.Delete(modulePath, true);
            }
        }

        /// <summary>
        /// The catalog as Bootstrapper.CreateModuleCatalog builds it, with the modules directory
        /// beside the test (PathResolver in debug mode).
        /// </summary>
        private static IModuleCatalog CreateBootstrapperModuleCatalog()
        {
            // PathResolver is built with true, which puts the modules directory beside the test.
            var pathResolver = Activator.CreateInstance(Program.GetType("CyroRex.Portos.POS.Configuration.PathResolver", true), new object[] { true });
            var bootstrapper = Activator.CreateInstance(Program.GetType("CyroRex.Portos.POS.Bootstrapper", true),
                new ConfigurationBuilder().Build(), pathResolver, NullLoggerFactory.Instance);
            // CreateModuleCatalog is non-public, so it is invoked by reflection on a Bootstrapper
            // built with an empty configuration.
            return (IModuleCatalog)bootstrapper.GetType()
                .GetMethod("CreateModuleCatalog", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(bootstrapper, null);
        }
    }
}
