using CyroRex.BrariVo.Commands;
using CyroRex.BrariVo.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.BrariVo.Services
{
    /// <summary>
    /// Represents one terminal session; progress messages received while a command runs go to the
    /// observers.
    /// </summary>
    internal interface ISession : IObservable<ProgressMessage>
    {
        SessionState State { get; }

        Task<TResponse> ExecuteAsync<TResponse>(ICommand<TResponse> command, CancellationToken cancellationToken)
            where TResponse : FunctionCommandResult;

        Task CloseAsync(CancellationToken cancellationToken);
    }
}
