/*
 * Declares the close-screen part that chooses the employee and the fiscal printer. It exposes the
 * two selectors, flags saying whether each choice is enabled, and commands to pick or toggle each.
 * It also has steps to apply a principal's roles, to apply a ticket (optionally with a close
 * context passed in), to build the TicketCloseContext used for closing, and to load its data.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Services;
using CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels.Close.Models;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    /// <summary>
    /// The employee and fiscal printer a ticket is closed with.
    /// </summary>
    internal interface ICloseTicketOptionsViewModel : INotifyPropertyChanged
    {
        IFiscalSelector FiscalSelector { get; }

        IUserSelector UserSelector { get; }

        bool IsEmployeeSelectionEnabled { get; }

        bool IsFiscalSelectionEnabled { get; }

        ICommand SelectCloseAsEmployeeCommand { get; }

        ICommand ToggleCloseAsEmployeeCommand { get; }

        ICommand SelectCloseOnFiscalCommand { get; }

        ICommand ToggleSelectedFiscalCommand { get; }

        void ApplyUserRoles(Principal principal);

        Task ApplyTicketAsync(ITicketViewModel ticket, TicketCloseContext injectedCloseContext = null, CancellationToken cancellationToken = default);

        TicketCloseContext BuildCloseContext();

        Task EnsureDataLoaded();
    }
}
