/*
 * Registers receipts on the device through one fixed call sequence in
 * RegisterReceiptCommand.ExecuteAsync: FtUid, before-open hook, FtOpen, after-open hook,
 * before-close hook, FtClose, then the result hook. Each subclass fills hooks and awaits the base
 * hook first, so steps of more general receipt kinds run before more specific ones. Fiscal
 * receipts add document numbers, header, total, payments and footer, and sale-type receipts add
 * customer, paragon and email. Invoices add a reference, while sale receipts add items and
 * discounts and return VAT details. All hooks read the receipt captured at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalveTec;
using JetBrains.Annotations;
using CyroRex.CalveTecAdapter.Commands.Abstraction;
using CyroRex.CalveTecAdapter.Models;

namespace CyroRex.CalveTecAdapter.Commands
{
	/// <summary>
	/// Exposes ExecuteAsync but implements no interface itself; concrete subclasses attach ICommand
	/// or ICommand&lt;TResult&gt;, which this method then satisfies.
	/// </summary>
	[UsedImplicitly]
	internal abstract class RegisterReceiptCommand<TReceipt, TResult> where TReceipt : ReceiptBase
	{
		protected readonly TReceipt receipt;

		/// <summary>
		/// Null is rejected here, before any subclass constructor body runs its own checks.
		/// </summary>
		public RegisterReceiptCommand(TReceipt receipt)
		{
			if (receipt == null) throw new ArgumentNullException(nameof(receipt));

			this.receipt = receipt;
		}

		/// <summary>
		/// Every step is awaited in order, and an exception from any call stops the sequence, so
		/// later steps, including FtCloseAsync, are not sent.
		/// </summary>
		public async Task<TResult> ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			if (service == null) throw new ArgumentNullException(nameof(service));

			var currentReceipt = receipt;
			
			// The receipt's ExternalId is sent first, ahead of every hook.
			await service.FtUidAsync(currentReceipt.ExternalId, cancellationToken).ConfigureAwait(false);

			await OnBeforeFtOpenAsync(service, cancellationToken).ConfigureAwait(false);
			await service.FtOpenAsync(currentReceipt.Type, cancellationToken).ConfigureAwait(false);
			await OnAfterFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			await OnBeforeFtCloseAsync(service, cancellationToken).ConfigureAwait(false);
			await service.FtCloseAsync(cancellationToken).ConfigureAwait(false);

			// The result is read only after FtCloseAsync has completed.
			return await OnGetResultAsync(service, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// The default hooks do nothing, so a subclass overrides only the phases it needs.
		/// </summary>
		protected virtual Task OnBeforeFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnAfterFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnBeforeFtCloseAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Gets the result of the executed command.
		/// </summary>
		/// <remarks>
		///		When overridden by derived class the custom logic should be provided.
		///		Otherwise return <c>null</c> but do not throw an exception.
		/// </remarks>
		protected abstract Task<TResult> OnGetResultAsync(CalveTecService service, CancellationToken cancellationToken);
	}

	/// <summary>
	/// Prints a text-only receipt with nothing sent around FtOpen, just receipt.Text before close,
	/// and no result value.
	/// </summary>
	[UsedImplicitly]
	internal sealed class RegisterNonfiscalReceiptCommand : RegisterReceiptCommand<NonfiscalReceipt, object>, ICommand
	{
		public RegisterNonfiscalReceiptCommand(NonfiscalReceipt receipt) : base(receipt) { }

		protected override async Task OnBeforeFtCloseAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnBeforeFtCloseAsync(service, cancellationToken).ConfigureAwait(false);

			await service.FTextAsync(receipt.Text, cancellationToken).ConfigureAwait(false);
		}

		protected override Task<object> OnGetResultAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return Task.FromResult<object>(null);
		}

		/// <summary>
		/// Explicit ICommand implementation that returns the generic task, whose null object result
		/// is dropped.
		/// </summary>
		Task ICommand.ExecuteAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return ExecuteAsync(service, cancellationToken);
		}
	}

	/// <summary>
	/// Adds fiscal steps shared by all fiscal receipts and returns TResult through
	/// ICommand&lt;TResult&gt;.
	/// </summary>
	[UsedImplicitly]
	internal abstract class RegisterFiscalReceiptBaseCommand<TReceipt, TResult> : RegisterReceiptCommand<TReceipt, TResult>, ICommand<TResult>
		 where TReceipt : FiscalReceiptBase
	{
		public RegisterFiscalReceiptBaseCommand(TReceipt receipt) : base(receipt)
		{
			// The payment check runs after the base null check, so a mismatched receipt throws at
			// construction before any device call.
			receipt.ThrowOnPaymentsAmountMismatch();
		}

		/// <summary>
		/// Each document field is sent only when set, and set fields go in a fixed order: number,
		/// branch, cash register, cashier.
		/// </summary>
		protected override async Task OnBeforeFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnBeforeFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			// Omitting the default values is allowed, just supplying information it is to be sent to the back office;
			// because of that, no error is expected from the service in this case;

			if (receipt.ExternalNumber != null)
				await service.FtDocNrAsync(receipt.ExternalNumber, cancellationToken).ConfigureAwait(false);

			if (receipt.BranchNumber != null)
				await service.FtDocBrAsync((int)receipt.BranchNumber, cancellationToken).ConfigureAwait(false);

			if (receipt.CashRegisterNumber != null)
				await service.FtDocPoAsync((int)receipt.CashRegisterNumber, cancellationToken).ConfigureAwait(false);

			if (receipt.CashierNumber != null)
				await service.FtDocCaAsync((int)receipt.CashierNumber, cancellationToken).ConfigureAwait(false);
		}

		protected override async Task OnAfterFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnAfterFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			// The header goes out only when it is non-null and non-empty; an empty header skips
			// the call.
			if (receipt.HeaderText != null && receipt.HeaderText.Length > 0)
				await service.FtHeadAsync(receipt.HeaderText, cancellationToken).ConfigureAwait(false);
		}

		protected override async Task OnBeforeFtCloseAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnBeforeFtCloseAsync(service, cancellationToken).ConfigureAwait(false);

			// The total is sent first, then payments, then the footer, which is sent even when
			// FooterText is null, unlike the header.
			var totalAmount = receipt.GetTotalNettoAmount();

			// Cannot use include payments - its value depends on whether date is today or not;
			// otherwise we get "Incorrect receipt payments amount." if yesterdays second receipt is registered;
			await service.FTotaAsync((decimal)totalAmount, cancellationToken).ConfigureAwait(false);

			// One FPay call is made per payment in list order, with Index narrowed to short.
			foreach (var payment in receipt.Payments)
			{
				await service.FPayAsync(
					(short)payment.Index,
					payment.Amount,
					payment.Type,
					payment.Reference,
					payment.CardReference,
					cancellationToken).ConfigureAwait(false);
			}

			await service.FtFooterAsync(receipt.FooterText, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Reads document info after FtClose and wraps it; cash transfer and invoice commands use
		/// this as their result hook.
		/// </summary>
		protected async Task<ReceiptRegistrationResult> GetReceiptRegistrationResultAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			if (service == null) throw new ArgumentNullException(nameof(service));

			var receiptInfo = await service.FtDocInfoAsync(cancellationToken).ConfigureAwait(false);

			return new ReceiptRegistrationResult(receiptInfo);
		}
	}

	/// <summary>
	/// Cash transfers use only the fiscal steps and return the closed document's info.
	/// </summary>
	[UsedImplicitly]
	internal sealed class RegisterCashTransferReceiptCommand : RegisterFiscalReceiptBaseCommand<CashTransferReceipt, ReceiptRegistrationResult>
	{
		public RegisterCashTransferReceiptCommand(CashTransferReceipt receipt) : base(receipt) { }

		protected override Task<ReceiptRegistrationResult> OnGetResultAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return GetReceiptRegistrationResultAsync(service, cancellationToken);
		}
	}

	/// <summary>
	/// Adds buyer and linked-document data for sale-type receipts on top of the fiscal steps.
	/// </summary>
	[UsedImplicitly]
	internal abstract class RegisterSaleReceiptBaseCommand<TReceipt, TResult> : RegisterFiscalReceiptBaseCommand<TReceipt, TResult>
		 where TReceipt : SaleReceiptBase
	{
		public RegisterSaleReceiptBaseCommand(TReceipt receipt) : base(receipt) { }

		protected override async Task OnBeforeFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnBeforeFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			// The customer is sent after the document fields from the fiscal hook, and only when
			// set.
			var customer = receipt.Customer;

			if (customer != null)
				await service.FtCustomerAsync(customer.IdType, customer.Id, cancellationToken).ConfigureAwait(false);
		}

		protected override async Task OnAfterFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnAfterFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			// Paragon and email follow the header sent by the fiscal after-open hook, and each is
			// skipped when null.
			if (receipt.Paragon != null)
				await service.FtEKasaDocAsync(receipt.Paragon.Number.ToString(), receipt.Paragon.IssueDate, cancellationToken).ConfigureAwait(false);

			if (receipt.Email != null)
				await service.FtEKasaEMailAsync(receipt.Email, cancellationToken).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Invoices add only a reference, sent after the customer and before FtOpen.
	/// </summary>
	[UsedImplicitly]
	internal sealed class RegisterInvoiceReceiptCommand : RegisterSaleReceiptBaseCommand<InvoiceReceipt, ReceiptRegistrationResult>
	{
		public RegisterInvoiceReceiptCommand(InvoiceReceipt receipt) : base(receipt) { }

		protected override async Task OnBeforeFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnBeforeFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			var reference = receipt.Reference;

			if (reference != null)
				await service.FtRefAsync(reference, cancellationToken).ConfigureAwait(false);
		}

		protected override Task<ReceiptRegistrationResult> OnGetResultAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			return GetReceiptRegistrationResultAsync(service, cancellationToken);
		}
	}

	[UsedImplicitly]
	internal sealed class RegisterSaleReceiptCommand : RegisterSaleReceiptBaseCommand<SaleReceipt, SaleReceiptRegistrationResult>
	{
		/// <summary>
		/// The base constructors have already checked for null and payment amounts, so IsEmpty is
		/// tested last.
		/// </summary>
		public RegisterSaleReceiptCommand(SaleReceipt receipt) : base(receipt)
		{
			if (receipt == null) throw new ArgumentNullException(nameof(receipt));

			if (receipt.IsEmpty)
				throw new ArgumentException("At least one receipt item required.", nameof(receipt));
		}

		/// <summary>
		/// Items follow the header, paragon and email. Each item sends optional text before, then
		/// FItem, then an optional item discount at the item's VAT index, then optional text after.
		/// Null items are skipped.
		/// </summary>
		protected override async Task OnAfterFtOpenAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			await base.OnAfterFtOpenAsync(service, cancellationToken).ConfigureAwait(false);

			foreach (var item in receipt.Items)
			{
                if (item == null) continue;

				if (item.TextBefore != null)
					await service.FTextAsync(item.TextBefore, cancellationToken).ConfigureAwait(false);

				var totalPrice = item.GetTotalBruttoPriceWithVat();

				// This flag is the negation of IsDiscountAllowed, so an item that allows discounts
				// sends false.
				await service.FItemAsync(
					item.Type,
					item.Name,
					item.Quantity,
					item.UnitPriceWithVat,
					totalPrice,
					(short)item.VatIndex,
					!item.IsDiscountAllowed,
					item.ExternalId,
					item.ExternalBarcode,
					item.ExternalSerialNumber,
					item.MeasurementUnit,
					item.ReferenceReceiptId,
					item.SpecialRegulation,
					cancellationToken).ConfigureAwait(false);

				var itemDiscount = item.Discount;
				if (itemDiscount != null)
					await service.FiDisAsync(itemDiscount.Text, itemDiscount.Amount, (short)item.VatIndex, cancellationToken).ConfigureAwait(false);

				if (item.TextAfter != null)
					await service.FTextAsync(item.TextAfter, cancellationToken).ConfigureAwait(false);
			}

			// FSuba is sent whenever the total discount is above zero, even if receipt.Discount is
			// null, and FdDis follows only when a receipt-level discount exists. A total of 0.00
			// skips both.
			decimal receiptDiscountAmount = (decimal)receipt.GetTotalDiscountAmount();

			// The subtotal passed to FSuba is the receipt's brutto total with VAT.
			var beforeReceiptDiscountAmount = receipt.GetTotalBruttoPriceWithVat();

			// the subtotal command must be executed only if discounts are provided;
			// total SDK requires subtotal command to be issued, when discounts are applied;
			if (receiptDiscountAmount > 0.00M)
			{
				await service.FSubaAsync(beforeReceiptDiscountAmount, cancellationToken).ConfigureAwait(false);

				var receiptDiscount = receipt.Discount;
				if (receiptDiscount != null)
					await service.FdDisAsync(receiptDiscount.Text, receiptDiscount.Amount, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Sealed so no further subclass can change the result; reads document info and then VAT
		/// info, both after close.
		/// </summary>
		protected sealed override async Task<SaleReceiptRegistrationResult> OnGetResultAsync(CalveTecService service, CancellationToken cancellationToken)
		{
			if (service == null) throw new ArgumentNullException(nameof(service));

			var receiptInfo = await service.FtDocInfoAsync(cancellationToken).ConfigureAwait(false);
			var vatInfo = await service.FtVatInfoAsync(cancellationToken).ConfigureAwait(false);

			return new SaleReceiptRegistrationResult(receiptInfo, vatInfo);
		}
	}
}
