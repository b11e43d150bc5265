using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using CyroRex.Common.Helpers;
using CyroRex.Math;
using CyroRex.mPOS.ApiClient;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.POS.Configuration;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.BusinessLogicModule;
using CyroRex.Portos.POS.Modules.NotificationModule;
using CyroRex.Portos.POS.Services;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using POS.Tests.Infrastructure;
using Prism.Regions;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;

namespace POS.Tests.Fiscal
{
    /// <summary>
    /// The container as 010's Bootstrapper fills it before the feature modules: the API client (its
    /// replacement, seeded), 010's AuthManager and AppSettings, the menu and region managers, the
    /// service locator, then NotificationModule and BusinessLogicModule; signed in as admin on P01.
    /// The operator answers what WPF dialogs would ask.
    /// </summary>
    internal sealed class ProgramHost
    {
        public static readonly CancellationToken None = CancellationToken.None;

        private ProgramHost()
        {
            Client = new PortosClient(new PortosClientOptions());
            Auth = new AuthManager(Client);
            Container.RegisterInstance(Client, new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IAuthManager>(Auth, new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IAppSettings>(new AppSettings(new ConfigurationBuilder().Build()));
            Container.RegisterInstance<IMenuManager>(MenuManager.Instance);
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IInteractionService>(Operator);
            Container.RegisterInstance<IFileInteractionService>(Operator);
            var locator = new UnityServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            new NotificationModule(Client, Container).Initialize();
            new BusinessLogicModule(Container).Initialize();
        }

        public PosModuleHost Modules { get; } = new PosModuleHost();

        public IUnityContainer Container => Modules.Container;

        public PortosClient Client { get; }

        public AuthManager Auth { get; }

        public Operator Operator { get; } = new Operator();

        /// <summary>What the API replacement sent to the fiscal printer F01, oldest first.</summary>
        public IReadOnlyList<(string Command, JToken Payload)> PrinterJobs =>
            Client.Api.Server.Commands.Where(c => c.DeviceName == "F01").Select(c => (c.Command, c.Payload)).ToList();

        /// <summary>A navigation as the region gives it to the page, with a journal to go back in.</summary>
        public NavigationContext Navigation => new NavigationContext(new RegionAsyncNavigationService(new RegionAsyncNavigationContentLoader(ServiceLocator.Current), new RegionNavigationJournal()), null, null);

        public static async Task<ProgramHost> StartAsync()
        {
            var host = new ProgramHost();
            await host.SignInAsync("admin", "1234");
            return host;
        }

        /// <summary>
        /// Initializes the module as the program does. Under Mono it stops at its first WPF view,
        /// whose type needs PresentationFramework; what it registered before stays in the container.
        /// </summary>
        public static void Initialize(Action initialize)
        {
            try
            {
                initialize();
            }
            catch (System.IO.FileNotFoundException e) when (e.FileName.StartsWith("PresentationFramework"))
            {
            }
        }

        public Task SignInAsync(string userName, string pin) => Auth.SignIn(new AuthCredentials(userName, "P01", pin.ToSecureString()), None);

        /// <summary>An open ticket of the signed-in user with the PLUs (by code), two of each, saved.</summary>
        public async Task<Ticket> OpenTicketAsync(params int[] pluCodes)
        {
            var tickets = Container.Resolve<ITicketManager>();
            var plus = (await Container.Resolve<IPluManager>().GetAllAsync(new PluQuery(), None)).Items;
            var vats = await Container.Resolve<IVatManager>().GetAllAsync(None);
            var ticket = await Container.Resolve<ITicketFactory>().ComposeLocalTicketAsync("Stôl", PurchaseType.Default, None);
            foreach (var plu in plus.Where(p => pluCodes.Contains(p.Code)))
                ticket.Items.Add(new TicketItem(TicketItemPlu.Create(plu, vats.Single(v => v.Category == plu.VatCategory))) { Quantity = new Quantity(2, plu.Unit), UnitPriceBrutto = plu.RetailPrice });
            return await tickets.UpdateOrCreateAsync(ticket, None);
        }

        /// <summary>Pays what the ticket still owes with the payment type and closes it.</summary>
        public async Task<Ticket> CloseAsync(Ticket ticket, PaymentType paymentType)
        {
            ticket.Payments.Add(TicketPayment.Create(paymentType, ticket.TotalAmountNettoRounded));
            return await Container.Resolve<ITicketManager>().CloseAsync(ticket, None);
        }
    }

    /// <summary>
    /// The operator in front of the dialogs: confirms what is asked, notes notices, toasts and
    /// the activities that ended, and chooses SavePath in the save dialog.
    /// </summary>
    internal sealed class Operator : IInteractionService, IFileInteractionService
    {
        public List<INotificationContext> Notifications { get; } = new List<INotificationContext>();

        public List<string> EndedActivities { get; } = new List<string>();

        public List<string> Toasts { get; } = new List<string>();

        public string SavePath { get; set; }

        public Task ToastAsync(string message, TimeDuration duration = TimeDuration.Medium)
        {
            lock (Toasts)
                Toasts.Add(message);
            return Task.CompletedTask;
        }

        public Task ToastAsync(string message, uint duration) => ToastAsync(message);

        public Task<ActivityContext> ActivityAsync(string message) => ActivityAsync(message, (string)null);

        public Task<ActivityContext> ActivityAsync(string message, string iconName) => Task.FromResult(new ActivityContext(message, iconName, a =>
        {
            lock (EndedActivities)
                EndedActivities.Add(a.Message);
        }));

        public bool HasEnded(string activity)
        {
            lock (EndedActivities)
                return EndedActivities.Contains(activity);
        }

        public Task<ProgressActivityContext> ProgressActivityAsync(string message) => Task.FromResult(new ProgressActivityContext(message, a => { }));

        public Task ActivityAsync(string message, Action<ActivityContext> activity) => Task.Run(() => activity(new ActivityContext(message, a => { })));

        public Task ProgressActivityAsync(string message, Action<ProgressActivityContext> activity) => Task.Run(() => activity(new ProgressActivityContext(message, a => { })));

        public Task<INotificationContext> NotificationAsync(INotificationContext context)
        {
            lock (Notifications)
                Notifications.Add(context);
            return Task.FromResult(context);
        }

        public Task<IConfirmationContext> ConfirmationAsync(IConfirmationContext context)
        {
            context.Confirmed = true;
            return Task.FromResult(context);
        }

        public Task<ISelectionContext> OpenSelectDialogAsync(ISelectionContext context) => throw new NotSupportedException();

        public Task<MessageBoxResult> MessageBoxAsync(IMessageBoxContext context) => Task.FromResult(MessageBoxResult.OK);

        public bool RaiseSaveFileDialog(ref string filePath, string title, params IFileExtensionFilter[] filters)
        {
            filePath = SavePath;
            return true;
        }

        public bool RaiseOpenFileDialog(out string filePath, string title, params IFileExtensionFilter[] filters) => throw new NotSupportedException();

        public bool RaiseSelectDirectory(out string directoryPath, string title) => throw new NotSupportedException();
    }
}
