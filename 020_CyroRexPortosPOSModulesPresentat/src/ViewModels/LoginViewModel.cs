/*
 * Login-screen view model that loads the cash-register device configured in app settings, then
 * signs the user in or out through the auth manager on a thread-pool task. DeviceTask and AuthTask
 * expose progress and error text for the device load and for the login or logout. Each navigation
 * to the view clears the fields, signs out any authenticated user, subscribes to user changes,
 * completes navigation and then starts loading the device. Changes to the device, the credentials,
 * the user or AuthTask's state re-evaluate LoginCommand and IsFormEditable. The constructor also
 * registers a logout menu item bound to Escape.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using CyroRex.Common.Extensions;
using CyroRex.Common.Helpers;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Common.Composition;
using CyroRex.Portos.POS.Infrastructure;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Regions;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using KeyBinding = CyroRex.Portos.POS.Infrastructure.Controls.KeyBinding;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    [ExportViewModel(nameof(LoginViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class LoginViewModel
        : ViewModelBase, IAsyncNavigationAware
    {
        private string userName;
        private string password;
        private CashRegisterDevice device;
        private readonly string deviceName;
        private readonly IDeviceManager deviceManager;
        private readonly IAuthManager authManager;
        private readonly ILogger logger;

        public LoginViewModel(ILoggerFactory loggerFactory, IDeviceManager deviceManager, IAuthManager authManager, IAppSettings appSettings, IMenuManager menuManager)
        {
            logger = loggerFactory.CreateLogger<LoginViewModel>();
            this.deviceManager = deviceManager;
            this.authManager = authManager;
            deviceName = appSettings.DeviceName;

            DeviceTask = new NotificationTask();
            AuthTask = new NotificationTask();
            // Any change in AuthTask's state, such as starting, finishing or failing, re-evaluates
            // LoginCommand and IsFormEditable.
            AuthTask.PropertyChanged += AuthTask_PropertyChanged;

            LogoutCommand = DelegateCommand.FromAsyncHandler(Logout);
            LoginCommand = DelegateCommand.FromAsyncHandler(Login, CanLogin);
            ReloadDeviceCommand = DelegateCommand.FromAsyncHandler(EnsureDevice);

            // These start as empty strings rather than null, so CanLogin and Login read a defined
            // value before the user types anything.
            userName = string.Empty;
            password = string.Empty;

            // Puts a logout entry, triggered by Escape, into the same "OpenedTicketsMenu" menu
            // group that the home screen uses.
            menuManager.RegisterMenuItem(
                "OpenedTicketsMenu",
                new MenuItemContext(
                    "Odhlásenie",
                    LogoutCommand,
                    new List<KeyBinding>
                    {
                        new KeyBinding(Key.Escape, ModifierKeys.None)
                    }
                )
                {
                    Icon = "icon-power",
                    Color = "PrimaryButtonBackground",
                    ShortcutTooltip = $"ESC",
                }
            );
        }

        public DelegateCommand LogoutCommand { get; }

        public DelegateCommand LoginCommand { get; }

        public DelegateCommand ReloadDeviceCommand { get; }

        /// <summary>
        /// Username
        /// </summary>
        public string UserName
        {
            get => userName;
            set => SetValue(ref userName, value);
        }

        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get => password;
            set => SetValue(ref password, value);
        }

        /// <summary>
        /// Device is cash-register where credential should be processed.
        /// </summary>
        public CashRegisterDevice Device
        {
            get => device;
            set => SetValue(ref device, value);
        }

        /// <summary>
        /// Device loading state.
        /// </summary>
        public NotificationTask DeviceTask { get; }

        /// <summary>
        /// Login is processing state.
        /// </summary>
        public NotificationTask AuthTask { get; }

        /// <summary>
        /// Indicates whether this form is editable or not.
        /// It is not possible to edit data while the login is in progress or
        /// while the user is authenticated.
        /// </summary>
        public bool IsFormEditable
        {
            // For example, if a user is already signed in, this is false even when AuthTask is
            // idle. It is also false while a login or logout task is running.
            get => AuthTask.IsNotRunning && !authManager.User.Identity.IsAuthenticated;
        }

        private async Task EnsureDevice()
        {
            // Once the device has loaded successfully, later calls do nothing. A failed or
            // not-yet-started load runs again, which is how ReloadDeviceCommand retries.
            if (DeviceTask.IsCompletedSucessfully == false)
            {
                try
                {
                    var deviceTask = deviceManager.GetCashRegisterByNameAsync(deviceName, CancellationToken.None);
                    // The task is assigned before awaiting it, so DeviceTask reports loading while
                    // the request is pending.
                    DeviceTask.Task = deviceTask;
                    // Resuming on the captured context means the Device setter raises
                    // PropertyChanged on the UI thread; OnPropertyChanged then refreshes
                    // LoginCommand.
                    Device = await deviceTask
                        .ConfigureAwait(true);
                }
                catch (Exception error)
                {
                    // The message carries the device name and the error text. It is shown through
                    // DeviceTask and also written to the log.
                    var message = $"Nepodarilo sa načítať nastavenia pre zariadenie '{deviceName}': {error.Message}";
                    DeviceTask.ErrorMessage = message;
                    logger.LogError(error, message);
                }
            }
        }

        private async Task Login()
        {
            try
            {
                // Awaiting inside the using block keeps the credentials, including the
                // secure-string password, alive until sign-in ends, and disposes them afterwards.
                using (var credentials = new AuthCredentials(UserName, deviceName, Password.ToSecureString()))
                {
                    // SignIn runs on the thread pool, and AuthTask tracks that task, so the form
                    // is locked while sign-in runs.
                    var signInTask = Task.Run(() => authManager.SignIn(credentials, CancellationToken.None));
                    AuthTask.Task = signInTask;

                    await signInTask
                        .ConfigureAwait(true);
                }
            }
            catch (Exception error)
            {
                // Only the message is shown to the user; the full exception goes to the log.
                AuthTask.ErrorMessage = error.Message;
                logger.LogError(error, "Login failed.");
            }
        }

        private bool CanLogin()
        {
            // For example, with a device loaded, no task running and UserName "abc", this returns
            // true; the password is not checked here, so an empty one is allowed.
            return Device != null
                && AuthTask.IsNotRunning
                && UserName.IsNotNullNorEmpty();
        }

        private async Task Logout()
        {
            try
            {
                await Task.Run(() => authManager.SignOut(CancellationToken.None))
                    .ConfigureAwait(true);
            }
            catch (Exception error)
            {
                var message = "Odhlásenie bolo neúspešné.";
                logger.LogError(error, message);
                // A logout failure shows a toast instead of setting an error on AuthTask.
                Interactivity.ToastAsync(message, (TimeDuration)4000);
            }
        }

        private void UpdateUserRights()
        {
            LoginCommand.RaiseCanExecuteChanged();
        }

        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            // Only device and credential changes refresh the commands; changes to other properties
            // do not.
            if (propertyName == nameof(Device)
                || propertyName == nameof(UserName)
                || propertyName == nameof(Password))
            {
                LoginCommand.RaiseCanExecuteChanged();
                LogoutCommand.RaiseCanExecuteChanged();
            }
        }

        private void AuthTask_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LoginCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsFormEditable));
        }

        /// <summary>
        /// When the signed-in user changes, form editability and the login command state are
        /// refreshed.
        /// </summary>
        private void AuthManager_UserChanged(Principal user)
        {
            RaisePropertyChanged(nameof(IsFormEditable));
            UpdateUserRights();
        }

        #region IAsyncNavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void NavigateTo(NavigationContext navigationContext, Action continuationCallback)
        {
            UserName = string.Empty;
            Password = string.Empty;
            // Clears the previous login result before deciding whether a logout is needed.
            AuthTask.Task = null;

            if (authManager.User.Identity.IsAuthenticated)
            {
                // Storing Logout's task in AuthTask keeps the form uneditable and the login
                // command disabled until the logout finishes.
                AuthTask.Task = Logout();
            }

            authManager.UserChanged += AuthManager_UserChanged;

            UpdateUserRights();

            // Navigation completes first; the device load is started afterwards and is not
            // awaited, so the view shows while DeviceTask reports loading.
            continuationCallback();

            EnsureDevice();
        }

        public void NavigateFrom(NavigationContext navigationContext, Action continuationCallback)
        {
            authManager.UserChanged -= AuthManager_UserChanged;
            continuationCallback();
        }

        #endregion IAsyncNavigationAware
    }
}
