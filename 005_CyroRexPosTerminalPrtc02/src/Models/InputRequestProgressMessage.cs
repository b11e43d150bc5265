using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyroRex.PosTerminal.Prtc02.Models {
	/// <summary>
	/// Sistemski prozor "Ekranski izbornik"
	/// </summary>
	/// <seealso cref="CyroRex.PosTerminal.Prtc02.Models.ProgressMessage" />
	public sealed class InputRequestProgressMessage : ProgressMessage {

		private readonly Packets.ResponsePacket response;
		private readonly TaskCompletionSource<int?> tcs;
		private readonly CancellationTokenSource cts;
		internal InputRequestProgressMessage(Packets.ResponsePacket response, TimeSpan defaultResponseTimeout) : base(response) {
			this.response = response ?? throw new System.ArgumentNullException(nameof(response));
			this.tcs = new TaskCompletionSource<int?>();

			var idT = this.Timeout;
			// A missing or zero timeout from the terminal falls back to the default, e.g. no
			// Timeout field and a 30 s default gives 30 s.
			var ts = idT.HasValue && idT.Value != TimeSpan.Zero ? idT.Value : defaultResponseTimeout;
			this.cts = new CancellationTokenSource(ts);
			// The registration fires once the token source expires, cancelling the task unless a
			// response or cancel already completed it.
			this.cts.Token.Register(this.OnTimeoutExpired);
		}

		internal Task<int?> Task => tcs.Task;

		/// <summary>
		/// Gets the input device.
		/// </summary>
		/// <value>
		/// The input device.
		/// </value>
		public InputDevice InputDevice => response.Data.GetCharEnum<InputDevice>(PacketDataFieldIdentifier.InputDevice);

		/// <summary>
		/// Gets the option ids.
		/// </summary>
		/// <returns></returns>
		public IReadOnlyList<int> GetOptionIds() => response.Data.GetString(PacketDataFieldIdentifier.Values).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

		/// <summary>
		/// Sets the response.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <exception cref="ArgumentException">Value is not present in options list. - result</exception>
		public void SetResponse(int result) {
			// The option list is parsed again on each call; a non-numeric entry makes int.Parse
			// throw here.
			if(!this.GetOptionIds().Contains(result)) {
				throw new ArgumentException("Value is not present in options list.", nameof(result));
			}

			// TrySetResult keeps the first outcome, so a late answer after timeout or cancel is
			// ignored rather than throwing.
			this.tcs.TrySetResult(result);
		}

		/// <summary>
		/// Sets the canceled.
		/// </summary>
		public void SetCanceled() => this.tcs.TrySetResult(null);

		/// <summary>
		/// The timeout ends the task as cancelled, unlike SetCanceled, which completes it with a
		/// null result.
		/// </summary>
		private void OnTimeoutExpired() => this.tcs.TrySetCanceled(this.cts.Token);
	}
}
