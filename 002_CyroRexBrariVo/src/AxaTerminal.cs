/*
 * Runs each terminal operation (payment, storno, refund, subtotals, closure, line test) as a
 * command through one private path. Each public method builds a command and hands it to
 * ExecuteSingleCommand. That method takes an async lock so commands run one at a time, creates a
 * fresh session, and forwards that session's progress messages to the caller's observer. It then
 * closes the session before calling ThrowOnNonSuccess on the result. Create wires a TCP/IP
 * transport into a session factory that the terminal owns, so disposing the terminal disposes that
 * factory.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using CyroRex.BrariVo.Commands;
using CyroRex.BrariVo.Configuration;
using CyroRex.BrariVo.Models;
using CyroRex.BrariVo.Services;
using CyroRex.BrariVo.Transport;

namespace CyroRex.BrariVo
{
	public sealed class AxaTerminal : IDisposable
	{
		/// <summary>
		/// Yields a new session for every command; it is disposed here only when ownsSessionFactory
		/// is true.
		/// </summary>
		private readonly ISesssionFactory sesssionFactory;
		private readonly bool ownsSessionFactory;
		/// <summary>
		/// Shared by all commands, so a second call waits in LockAsync until the first one's
		/// session is closed and its result checked.
		/// </summary>
		private readonly AsyncLock sessionLock;
		private readonly ILogger logger;
		private bool disposedValue;

		/// <summary>
		/// loggerFactory is checked first, so when both arguments are null the loggerFactory
		/// exception is thrown.
		/// </summary>
		internal AxaTerminal(ISesssionFactory sesssionFactory, bool ownsSessionFactory, ILoggerFactory loggerFactory)
		{
			if (loggerFactory is null)
			{
				throw new ArgumentNullException(nameof(loggerFactory));
			}

			this.sesssionFactory = sesssionFactory ?? throw new ArgumentNullException(nameof(sesssionFactory));
			this.ownsSessionFactory = ownsSessionFactory;
			this.sessionLock = new AsyncLock();
			this.logger = loggerFactory.CreateLogger<AxaTerminal>();
		}

		public static AxaTerminal Create(AxaTerminalConfiguration configuration, ILoggerFactory loggerFactory)
		{
			if (configuration is null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			if (loggerFactory is null)
			{
				throw new ArgumentNullException(nameof(loggerFactory));
			}

			var transport = new TcpIpTransport(configuration.Transport, loggerFactory);
			var sessionIdGenerator = new SessionIdGenerator();

			// The terminal is given ownership (true), so disposing it disposes this factory.
			return new AxaTerminal(new SessionFactory(configuration.Session, sessionIdGenerator, transport, true, loggerFactory), true, loggerFactory);
		}

		public Task<PaymentResponse> PaymentAsync(
			int amount,
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken,
			int? amountCashBack = null,
			int? amountMeal = null,
			int? variableSymbol = null)
		{
			var command = new PaymentCommand(amount, amountCashBack, amountMeal, variableSymbol);

			return this.ExecuteSingleCommand(command, observer, cancellationToken);
		}

		public Task<StornoResponse> StornoAsync(
			int amount,
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken,
			string? authorizationApprovalCode = null)
		{
			var command = new StornoCommand(amount, authorizationApprovalCode);

			return this.ExecuteSingleCommand(command, observer, cancellationToken);
		}

		public Task<RefundResponse> RefundAsync(
			int amount,
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken,
			int? variableSymbol = null)
		{
			var command = new RefundCommand(amount, variableSymbol);

			return this.ExecuteSingleCommand(command, observer, cancellationToken);
		}

		public Task<TotalsResponse> SubtotalsAsync(
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken)
		{
			var command = new SubtotalsCommand();

			return this.ExecuteSingleCommand(command, observer, cancellationToken);
		}

		public Task<TotalsResponse> ClosureAsync(
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken)
		{
			var command = new ClosureCommand();

			return this.ExecuteSingleCommand(command, observer, cancellationToken);
		}

		public Task<LineConnectionTestResponse> LineConnectionTestAsync(
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken)
		{
			var command = new LineConnectionTestCommand();

			return this.ExecuteSingleCommand(command, observer, cancellationToken);
		}

		private async Task<TResult> ExecuteSingleCommand<TResult>(
			ICommand<TResult> command,
			IObserver<ProgressMessage> observer,
			CancellationToken cancellationToken)
			where TResult : FunctionCommandResult
		{
			this.logger.LogDebug("Executing {commandType} command", command.GetType());

			// If the token is cancelled while waiting, LockAsync throws and no session is created.
			using (await this.sessionLock.LockAsync(cancellationToken).ConfigureAwait(false))
			{
				var session = this.sesssionFactory.CreateSession();

				// Disposing the subscription on return or on an exception stops the observer
				// receiving this session's messages.
				using (var subscription = session.Subscribe(observer))
				{
					var result = await session.ExecuteAsync(command, cancellationToken).ConfigureAwait(false);

					// The session is closed before the result is checked, so a failed result still
					// closes it; if ExecuteAsync throws, this line is skipped.
					await session.CloseAsync(cancellationToken).ConfigureAwait(false);

					result.ThrowOnNonSuccess();

					return result;
				}
			}
		}

		/// <summary>
		/// disposedValue makes every call after the first do nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				if (disposing && this.ownsSessionFactory)
				{
					this.sesssionFactory.Dispose();
				}

				this.disposedValue = true;
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			this.Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
