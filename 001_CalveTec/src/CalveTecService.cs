/*
 * Drives a fiscal memory printer over either a serial port or a TCP connection by sending short
 * text commands in a framed binary protocol and reading framed replies. Every public command
 * method, blocking or async, builds a command string and hands it to SendData or SendDataAsync.
 * Those frame it with PrepareSendData, clear stale input with DiscardBuffers, exchange bytes
 * through the one shared dataStream and verify an XOR checksum, retrying once on a mismatch. Open
 * must run before any command because it creates the port or client and sets dataStream; Close and
 * Dispose release them. Multi-step operations such as an item or a payment are fixed sequences of
 * separate commands, and each reply is checked before the next command is sent.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CalveTec
{
    /// <summary>
    /// All methods use the same stream with no locking, so a caller must finish one call before
    /// starting another, or frames from two commands could interleave on the wire.
    /// </summary>
    public class CalveTecService : IDisposable
    {
        /// <summary>
        /// Created lazily by Open in serial mode and set to null by Close, so the next Open builds
        /// a fresh port object.
        /// </summary>
        SerialPort serialPort;
        /// <summary>
        /// TCP counterpart of serialPort: Open creates it, Connect replaces it when DiscardBuffers
        /// finds the peer closed, and Close sets it to null.
        /// </summary>
        TcpClient tcpClient;

        /// <summary>
        /// Never null after construction, because a null logger passed in is replaced with a no-op
        /// logger.
        /// </summary>
        readonly ILogger logger;
        /// <summary>
        /// Set only by the serial constructor and left null in TCP mode.
        /// </summary>
        readonly string portName;
        /// <summary>
        /// hostName and port are set only by the TCP constructor and are used again by Connect when
        /// it reconnects.
        /// </summary>
        readonly string hostName;
        readonly int port;

        /// <summary>
        /// Stream that every exchange reads and writes: the serial port's BaseStream or the TCP
        /// NetworkStream. It is assigned in Open and Connect, so any command sent before Open fails
        /// on it.
        /// </summary>
        Stream dataStream;

        /// <summary>
        /// Fixed by whichever constructor ran; Open, Close and DiscardBuffers branch on it.
        /// </summary>
        public CommunicationType CommunicationType { get; private set; }

        /// <summary>
        /// Serial mode: only the port name is stored here, and the port is not opened until Open.
        /// </summary>
        public CalveTecService(string portName, ILogger logger)
            : this(logger)
        {
            this.portName = portName;
            CommunicationType = CommunicationType.SerialPort;
        }

        /// <summary>
        /// TCP mode: the connection to hostName and port is made in Open, not here.
        /// </summary>
        public CalveTecService(string hostName, int port, ILogger logger)
            : this(logger)
        {
            this.hostName = hostName;
            this.port = port;
            CommunicationType = CommunicationType.TCP;
        }

        /// <summary>
        /// Shared setup that both public constructors run first.
        /// </summary>
        private CalveTecService(ILogger logger)
        {
            // Code page 1250, used for all command and reply text, is not among .NET Core's
            // built-in encodings. Registering the code-pages provider makes
            // Encoding.GetEncoding(1250) work, and registering again on each construction is
            // allowed.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            if (logger == null)
                this.logger = NullLogger<CalveTecService>.Instance;
            else
                this.logger = logger;
        }

        /// <summary>
        /// Otevři spojení s fiskální tiskárnou
        /// </summary>
        public void Open()
        {
            // Open can be called more than once: a port that is already open or a client that is
            // already connected is left as is, and dataStream is not reassigned.
            if (CommunicationType == CommunicationType.SerialPort)
            {
                if (serialPort == null)
                    serialPort = new SerialPort(portName);

                if (!serialPort.IsOpen)
                {
                    // dataStream is taken only after the port opens successfully; if Open throws,
                    // the field keeps its previous value.
                    serialPort.Open();
                    dataStream = serialPort.BaseStream;
                }
            }

            if (CommunicationType == CommunicationType.TCP)
            {
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient();
                    // Nagle's algorithm is turned off on both the client and its socket, so each
                    // small command frame goes out immediately instead of being held back for
                    // coalescing.
                    tcpClient.NoDelay = true;
                    tcpClient.Client.NoDelay = true;
                    // Receive waits up to 60 seconds and send up to 30 seconds. These values apply
                    // only to this client; a reconnect through Connect builds a new client.
                    tcpClient.ReceiveTimeout = 60 * 1000;
                    tcpClient.SendTimeout = 30 * 1000;
                }
                if (!tcpClient.Connected)
                {
                    // The same 60 and 30 second limits are set again on the NetworkStream, which
                    // is what the Read and Write calls in SendDataInternal go through.
                    tcpClient.Connect(hostName, port);
                    dataStream = tcpClient.GetStream();
                    ((NetworkStream)dataStream).ReadTimeout = 60 * 1000;
                    ((NetworkStream)dataStream).WriteTimeout = 30 * 1000;
                }
            }
        }

        /// <summary>
        /// Zavři spojení s fiskální tiskárnou
        /// </summary>
        public void Close()
        {
            // Close may be called repeatedly or before Open. It sets the handle to null so that a
            // later Open starts from scratch.
            if (CommunicationType == CommunicationType.SerialPort)
            {
                // dataStream keeps pointing at the closed port's stream until the next Open
                // replaces it.
                if (serialPort != null)
                    serialPort.Close();
                serialPort = null;
            }
            else if (CommunicationType == CommunicationType.TCP)
            {
                if (tcpClient != null)
                    tcpClient.Close();
                // In TCP mode the stream is also closed explicitly. dataStream itself is not set
                // to null; the next Open replaces it once the new client connects.
                if (dataStream != null)
                    dataStream.Close();
                tcpClient = null;
            }
        }

        /// <summary>
        /// 2.9.9	Vrací datum a čas vytvoření výsledku poslední odpovědi na příkaz přes rozhraní
        /// </summary>
        public string FrDPK() => SendData("FRDPK", readData: true);
        /// <inheritdoc cref="FrDPK()"/>
        public async Task<string> FrDPKAsync(CancellationToken cancellationToken) => await SendDataAsync("FRDPK", readData: true, cancellationToken);

        /// <summary>
        /// Zapíše text na pomocnou tiskárnu, řádkovou tiskárnu nebo programovatelný displej
        /// </summary>
        public void FsBon(short line, string text, short font)
        {
            SendData($"FSBON{line}T{text}", readData: false);
            SendData($"FSBON{line}F{font}", readData: false);
        }
        /// <inheritdoc cref="FsBon(short, string, short)"/>
        public async Task FsBonAsync(short line, string text, short font, CancellationToken cancellationToken)
        {
            await SendDataAsync($"FSBON{line}T{text}", readData: false, cancellationToken);
            await SendDataAsync($"FSBON{line}F{font}", readData: false, cancellationToken);
        }

        /// <summary>
        /// Vrací aktuální datum a čas, který je nastaven v hodinách reálného času v FM
        /// </summary>
        public DateTime FrRtc() => DateTime.ParseExact(SendData("FRRTC", readData: true).Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        /// <inheritdoc cref="FrRtc()"/>
        public async Task<DateTime> FrRtcAsync(CancellationToken cancellationToken) => DateTime.ParseExact((await SendDataAsync("FRRTC", readData: true, cancellationToken)).Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

        /// <summary>
        /// Vrací aktuální stav fiskální paměti
        /// </summary>
        public FrStatResult FrStat()
        {
            // The FRSTAT reply goes through SplitToLines, so both CRLF and LF line endings are
            // removed before FrStatResult receives the lines. The other result types here split on
            // '\n' only.
            var input = SendData("FRSTAT", readData: true);
            return new FrStatResult(SplitToLines(input));
        }
        /// <inheritdoc cref="FrStat()"/>
        public async Task<FrStatResult> FrStatAsync(CancellationToken cancellationToken)
        {
            var input = await SendDataAsync("FRSTAT", readData: true, cancellationToken);
            return new FrStatResult(SplitToLines(input));
        }

        /// <summary>
        /// Vrací verzi FM a další informace
        /// </summary>
        public FrInfoResult FrInfo() => new FrInfoResult(SendData("FRINFO", readData: true).Split('\n'));
        /// <inheritdoc cref="FrInfo()"/>
        public async Task<FrInfoResult> FrInfoAsync(CancellationToken cancellationToken) => new FrInfoResult((await SendDataAsync("FRINFO", readData: true, cancellationToken)).Split('\n'));

        /// <summary>
        /// Vrací informace o stavu komunikace FM s FS 
        /// </summary>
        public FtFisStateResult FtFisState() => new FtFisStateResult(SendData("FTFISSTATE", readData: true));
        /// <inheritdoc cref="FtFisState()"/>
        public async Task<FtFisStateResult> FtFisStateAsync(CancellationToken cancellationToken) => new FtFisStateResult(await SendDataAsync("FTFISSTATE", readData: true, cancellationToken));

        /// <summary>
        /// Zruší uložená data z posledním nezpracovaným dokumentem
        /// </summary>
        public void FtUid(Guid guid) => SendData($"FTUID{guid}", readData: false);
        /// <inheritdoc cref="FtUid(Guid)"/>
        public async Task FtUidAsync(Guid guid, CancellationToken cancellationToken) => await SendDataAsync($"FTUID{guid}", readData: false, cancellationToken);

        /// <summary>
        /// Zahajuje registrační dokument
        /// </summary>
        public void FtOpen(TransactionType transactionType) => SendData($"FTOPEN{(int)transactionType}", readData: false);
        /// <inheritdoc cref="FtOpen(TransactionType)"/>
        public async Task FtOpenAsync(TransactionType transactionType, CancellationToken cancellationToken) => await SendDataAsync($"FTOPEN{(int)transactionType}", readData: false, cancellationToken);

        /// <summary>
        /// Zapíše hlavičku účtenky
        /// </summary>
        public void FtHead(string text)
        {
            // Null or empty text sends nothing. Otherwise each '\n'-separated line becomes its own
            // FTHEAD command, so "A\nB" sends "FTHEADA" and then "FTHEADB". A '\r' before a '\n'
            // stays at the end of its line.
            if (string.IsNullOrEmpty(text))
                return;
            string[] lines = text.Split('\n');
            // Empty lines, such as the middle one in "A\n\nB", are still sent as a bare "FTHEAD".
            foreach (var line in lines)
                SendData("FTHEAD" + line, readData: false);
        }
        /// <inheritdoc cref="FtHead(string)"/>
        public async Task FtHeadAsync(string text, CancellationToken cancellationToken)
        {
            // Same per-line behaviour as FtHead, with each command awaited before the next.
            if (string.IsNullOrEmpty(text))
                return; ;
            string[] lines = text.Split('\n');
            foreach (var line in lines)
                await SendDataAsync("FTHEAD" + line, readData: false, cancellationToken);
        }

        /// <summary>
        /// Nastaví externí číslo dokumentu pro Korelaci
        /// </summary>
        public void FtDocNr(string extDocumentNumber) => SendData("FTDOCNR" + extDocumentNumber, readData: false);
        /// <inheritdoc cref="FtDocNr(string)"/>
        public async Task FtDocNrAsync(string extDocumentNumber, CancellationToken cancellationToken) => await SendDataAsync("FTDOCNR" + extDocumentNumber, readData: false, cancellationToken);

        /// <summary>
        /// Nastaví externí číslo pobočky pro Korelaci
        /// </summary>
        public void FtDocBr(int branchNumber) => SendData($"FTDOCBR{branchNumber}", readData: false);
        /// <inheritdoc cref="FtDocBr(int)"/>
        public async Task FtDocBrAsync(int branchNumber, CancellationToken cancellationToken) => await SendDataAsync($"FTDOCBR{branchNumber}", readData: false, cancellationToken);

        /// <summary>
        /// Nastaví externí číslo pokladny pro Korelaci
        /// </summary>
        public void FtDocPo(int posNumber) => SendData($"FTDOCPO{posNumber}", readData: false);
        /// <inheritdoc cref="FtDocPo(int)"/>
        public async Task FtDocPoAsync(int posNumber, CancellationToken cancellationToken) => await SendDataAsync($"FTDOCPO{posNumber}", readData: false, cancellationToken);

        /// <summary>
        /// Nastaví externí číslo obsluhy
        /// </summary>
        public void FtDocCa(int sellerNumber) => SendData($"FTDOCCA{sellerNumber}", readData: false);
        /// <inheritdoc cref="FtDocCa(int)"/>
        public async Task FtDocCaAsync(int sellerNumber, CancellationToken cancellationToken) => await SendDataAsync($"FTDOCCA{sellerNumber}", readData: false, cancellationToken);

        /// <summary>
        /// Zapíše textový komentář
        /// </summary>
        public void FText(string text) => SendData("FTEXT" + text, readData: false);
        /// <inheritdoc cref="FText(string)"/>
        public async Task FTextAsync(string text, CancellationToken cancellationToken) => await SendDataAsync("FTEXT" + text, readData: false, cancellationToken);

        /// <summary>
        /// Zapíše položku do registrační pokladny, popřípadě jednoduchou položku s textem
        /// </summary>
        public void FItem(
            FtItemType type, string text, decimal quantity, decimal unitPrice, decimal totalPrice,
            short vatIndex, bool netto, string goodsNumber, string barcode, string serialNumber, string measureUnit, string reference,
            FtItemSpecialRegulation specialRegulation)
        {
            // Returned and Correction items must carry a reference of at most 44 characters. The
            // checks run before anything is sent, so a rejected item leaves the printer untouched.
            // For other types the reference is optional and is sent only when it is non-empty.
            if (type == FtItemType.Returned || type == FtItemType.Correction)
            {
                if (string.IsNullOrEmpty(reference))
                    throw new ArgumentException("Parameter je povinný !", nameof(reference));

                if (reference.Length < 0 || reference.Length > 44)
                    throw new ArgumentOutOfRangeException(nameof(reference), "Nepovolený počet znakov (1-44)");
            }

            // The item commands go in a fixed order. Total, unit price, type code, text, quantity
            // and net flag are always sent, then the optional fields, then the VAT index, then the
            // special regulation. Decimals go through InvariantValue, so 12.50m is sent as "12.50"
            // under any thread culture.
            SendData("FITEMA" + InvariantValue(totalPrice), readData: false);
            SendData("FITEMP" + InvariantValue(unitPrice), readData: false);
            SendData("FITEMH" + type.ToCustomString(), readData: false);
            SendData("FITEMT" + text, readData: false);
            SendData("FITEMQ" + InvariantValue(quantity), readData: false);
            // The net flag is sent as 1 for true and 0 for false.
            SendData($"FITEMN{Convert.ToInt32(netto, CultureInfo.InvariantCulture)}", readData: false);

            // Each optional field is skipped when it is null or empty, so no empty FITEMI, FITEMB,
            // FITEMS, FITEMU or FITEMO command is ever sent.
            if (!string.IsNullOrEmpty(goodsNumber))
                SendData("FITEMI" + goodsNumber, readData: false);
            if (!string.IsNullOrEmpty(barcode))
                SendData("FITEMB" + barcode, readData: false);
            if (!string.IsNullOrEmpty(serialNumber))
                SendData("FITEMS" + serialNumber, readData: false);
            if (!string.IsNullOrEmpty(measureUnit))
                SendData("FITEMU" + measureUnit, readData: false);
            if (!string.IsNullOrEmpty(reference))
                SendData("FITEMO" + reference, readData: false);

            SendData($"FITEMV{vatIndex}", readData: false);

            // None sends no FITEMG command at all.
            if (specialRegulation != FtItemSpecialRegulation.None)
                SendData("FITEMG" + specialRegulation.ToCustomString(), readData: false);
        }
        /// <inheritdoc cref="FItem(FtItemType, string, decimal, decimal, decimal, short, bool, string, string, string, string, string, FtItemSpecialRegulation)"/>
        public async Task FItemAsync(
           FtItemType type, string text, decimal quantity, decimal unitPrice, decimal totalPrice,
           short vatIndex, bool netto, string goodsNumber, string barcode, string serialNumber, string measureUnit, string reference,
           FtItemSpecialRegulation specialRegulation,
           CancellationToken cancellationToken)
        {
            // Same validation as FItem, run before the first await, so a rejected item fails the
            // returned task before any command is sent.
            if (type == FtItemType.Returned || type == FtItemType.Correction)
            {
                if (string.IsNullOrEmpty(reference))
                    throw new ArgumentException("Parameter je povinný !", nameof(reference));

                if (reference.Length < 0 || reference.Length > 44)
                    throw new ArgumentOutOfRangeException(nameof(reference), "Nepovolený počet znakov (1-44)");
            }

            // Same command order as FItem, with each command awaited in turn.
            await SendDataAsync("FITEMA" + InvariantValue(totalPrice), readData: false, cancellationToken);
            await SendDataAsync("FITEMP" + InvariantValue(unitPrice), readData: false, cancellationToken);
            await SendDataAsync("FITEMH" + type.ToCustomString(), readData: false, cancellationToken);
            await SendDataAsync("FITEMT" + text, readData: false, cancellationToken);
            await SendDataAsync("FITEMQ" + InvariantValue(quantity), readData: false, cancellationToken);
            await SendDataAsync($"FITEMN{Convert.ToInt32(netto, CultureInfo.InvariantCulture)}", readData: false, cancellationToken);

            if (!string.IsNullOrEmpty(goodsNumber))
                await SendDataAsync("FITEMI" + goodsNumber, readData: false, cancellationToken);
            if (!string.IsNullOrEmpty(barcode))
                await SendDataAsync("FITEMB" + barcode, readData: false, cancellationToken);
            if (!string.IsNullOrEmpty(serialNumber))
                await SendDataAsync("FITEMS" + serialNumber, readData: false, cancellationToken);
            if (!string.IsNullOrEmpty(measureUnit))
                await SendDataAsync("FITEMU" + measureUnit, readData: false, cancellationToken);
            if (!string.IsNullOrEmpty(reference))
                await SendDataAsync("FITEMO" + reference, readData: false, cancellationToken);

            await SendDataAsync($"FITEMV{vatIndex}", readData: false, cancellationToken);

            if (specialRegulation != FtItemSpecialRegulation.None)
                await SendDataAsync("FITEMG" + specialRegulation.ToCustomString(), readData: false, cancellationToken);
        }

        /// <summary>
        /// Zapíše slevu na předchozí nezdaněnou položku nebo subtotal
        /// </summary>
        public void FiDis(string text, decimal discountValue, short vatIndex)
        {
            // A discount is three commands: text, amount and VAT index. For example, "Promo", 5m
            // and index 1 send "FIDISTPromo", "FIDISA5" and "FIDISV1".
            SendData("FIDIST" + text, readData: false);
            SendData("FIDISA" + InvariantValue(discountValue), readData: false);
            SendData($"FIDISV{vatIndex}", readData: false);
        }
        /// <inheritdoc cref="FiDis(string, decimal, short)"/>
        public async Task FiDisAsync(string text, decimal discountValue, short vatIndex, CancellationToken cancellationToken)
        {
            await SendDataAsync("FIDIST" + text, readData: false, cancellationToken);
            await SendDataAsync("FIDISA" + InvariantValue(discountValue), readData: false, cancellationToken);
            await SendDataAsync($"FIDISV{vatIndex}", readData: false, cancellationToken);
        }

        /// <summary>
        /// Vypíše subtotal účtenky
        /// </summary>
        public void FSuba(decimal subTotal) => SendData("FSUBA" + InvariantValue(subTotal), readData: false);
        /// <inheritdoc cref="FSuba(decimal)"/>
        public async Task FSubaAsync(decimal subTotal, CancellationToken cancellationToken) => await SendDataAsync("FSUBA" + InvariantValue(subTotal), readData: false, cancellationToken);

        /// <summary>
        /// Zapíše slevu na předchozí nezdaněnou položku nebo subtotal
        /// </summary>
        public void FdDis(string text, decimal discountValue)
        {
            // Like FiDis but with no VAT index: only the text and the invariant-formatted amount
            // are sent.
            SendData("FDDIST" + text, readData: false);
            SendData("FDDISA" + InvariantValue(discountValue), readData: false);
        }
        /// <inheritdoc cref="FdDis(string, decimal)"/>
        public async Task FdDisAsync(string text, decimal discountValue, CancellationToken cancellationToken)
        {
            await SendDataAsync("FDDIST" + text, readData: false, cancellationToken);
            await SendDataAsync("FDDISA" + InvariantValue(discountValue), readData: false, cancellationToken);
        }

        /// <summary>
        /// Uloží vypočítanou celkovou částku dokladu
        /// </summary>
        public void FTota(decimal total) => SendData("FTOTA" + InvariantValue(total), readData: false);
        /// <inheritdoc cref="FTota(decimal)"/>
        public async Task FTotaAsync(decimal total, CancellationToken cancellationToken) => await SendDataAsync("FTOTA" + InvariantValue(total), readData: false, cancellationToken);

        /// <summary>
        /// Zapíše platby v dokladu
        /// </summary>
        public void FPay(short paymentIndex, decimal documentTotal, FPayType type, string reference, string cardReference)
        {
            // Either reference is sent only when it is non-empty, and always ahead of the payment
            // index and amount of the same payment.
            if (!string.IsNullOrEmpty(reference))
                SendData("FPAYR" + reference, readData: false);
            if (!string.IsNullOrEmpty(cardReference))
                SendData("FPAYC" + cardReference, readData: false);

            // The index is sent as its plain digits and the amount in invariant format.
            SendData("FPAYI" + paymentIndex, readData: false);
            SendData("FPAYA" + InvariantValue(documentTotal), readData: false);

            // Only a Refund adds another FPAYB command carrying the enum's integer value; other
            // payment types end after the amount.
            if (type == FPayType.Refund)
                SendData("FPAYB" + (int)type, readData: false);
        }
        /// <inheritdoc cref="FPay(short, decimal, FPayType, string, string)"/>
        public async Task FPayAsync(short paymentIndex, decimal documentTotal, FPayType type, string reference, string cardReference, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(reference))
                await SendDataAsync("FPAYR" + reference, readData: false, cancellationToken);
            if (!string.IsNullOrEmpty(cardReference))
                await SendDataAsync("FPAYC" + cardReference, readData: false, cancellationToken);

            await SendDataAsync("FPAYI" + paymentIndex, readData: false, cancellationToken);
            await SendDataAsync("FPAYA" + InvariantValue(documentTotal), readData: false, cancellationToken);

            if (type == FPayType.Refund)
                await SendDataAsync("FPAYB" + (int)type, readData: false, cancellationToken);
        }

        /// <summary>
        /// Zapíše pätku účtenky
        /// </summary>
        public void FtFooter(string footerText)
        {
            // Unlike FtHead, footer lines carry a line number starting at 1, so "X\nY" sends
            // "FTFOOTER1X" and then "FTFOOTER2Y". The number is not padded, so a tenth line
            // becomes "FTFOOTER10" followed by its text.
            if (string.IsNullOrEmpty(footerText))
                return;

            string[] lines = footerText.Split('\n');
            int lineCount = 1;
            foreach (var line in lines)
            {
                SendData($"FTFOOTER{lineCount}" + line, readData: false);
                lineCount++;
            }
        }

        /// <inheritdoc cref="FtFooter(string)"/>
        public async Task FtFooterAsync(string footerText, CancellationToken cancellationToken)
        {
            // Same numbering as FtFooter, awaited line by line.
            if (string.IsNullOrEmpty(footerText))
                return;

            string[] lines = footerText.Split('\n');
            var index = 1;
            foreach (var line in lines)
            {
                await SendDataAsync($"FTFOOTER{index}" + line, readData: false, cancellationToken);
                index++;
            }
        }

        /// <summary>
        /// Uzavírá již založený platební doklad
        /// </summary>
        public void FtClose() => SendData("FTCLOSE", readData: false);
        /// <inheritdoc cref="FtClose()"/>
        public async Task FtCloseAsync(CancellationToken cancellationToken) => await SendDataAsync("FTCLOSE", readData: false, cancellationToken);

        /// <summary>
        /// Vrací informace o posledním uzavřeném dokledu
        /// </summary>
        public FtDocInfoResult FtDocInfo() => new FtDocInfoResult(SendData("FTDOCINFO", readData: true).Split('\n'));
        /// <inheritdoc cref="FtDocInfo()"/>
        public async Task<FtDocInfoResult> FtDocInfoAsync(CancellationToken cancellationToken) => new FtDocInfoResult((await SendDataAsync("FTDOCINFO", readData: true, cancellationToken)).Split('\n'));

        /// <summary>
        /// Vrací informace o DPH v posledním uzavřeném dokledu
        /// </summary>
        public FtVatInfoResult FtVatInfo() => new FtVatInfoResult(SendData("FTVATINFO", readData: true).Split('\n'));
        /// <inheritdoc cref="FtVatInfo()"/>
        public async Task<FtVatInfoResult> FtVatInfoAsync(CancellationToken cancellationToken) => new FtVatInfoResult((await SendDataAsync("FTVATINFO", readData: true, cancellationToken)).Split('\n'));

        /// <summary>
        /// Provede zkrácenou kopii posledního uzavřeného dokladu
        /// </summary>
        public void FdCopy() => SendData("FDCOPY", readData: false);
        /// <inheritdoc cref="FdCopy()"/>
        public async Task FdCopyAsync(CancellationToken cancellationToken) => await SendDataAsync("FDCOPY", readData: false, cancellationToken);

        /// <summary>
        /// Provede platbu platební kartou APY a vrací informaci o stavu platby
        /// </summary>
        public CardPayStatus FtCardPay(string uid)
        {
            // The reply is compared as a whole string, so it must match exactly. Control character
            // 0x12 or "2" maps to UnSuccessful, 0x11 or "1" to Successful, and 0x10 to InProgress;
            // any other reply, including longer text, gives None.
            var result = SendData("FTCARDPAY" + uid, readData: true);
            result = result.ToString();
            if (result == ((char)0x12).ToString() || result == "2")
                return CardPayStatus.UnSuccessful;
            if (result == ((char)0x11).ToString() || result == "1")
                return CardPayStatus.Successful;
            if (result == ((char)0x10).ToString())
                return CardPayStatus.InProgress;

            return CardPayStatus.None;
        }
        /// <inheritdoc cref="FtCardPay(string)"/>
        public async Task<CardPayStatus> FtCardPayAsync(string uid, CancellationToken cancellationToken)
        {
            // Same whole-string mapping as FtCardPay.
            var result = await SendDataAsync("FTCARDPAY" + uid, readData: true, cancellationToken);
            result = result.ToString();
            if (result == ((char)0x12).ToString() || result == "2")
                return CardPayStatus.UnSuccessful;
            if (result == ((char)0x11).ToString() || result == "1")
                return CardPayStatus.Successful;
            if (result == ((char)0x10).ToString())
                return CardPayStatus.InProgress;

            return CardPayStatus.None;
        }

        /// <summary>
        /// Inicializace fiskální požadavky v základním módu
        /// </summary>
        public void FxRepContinuous() => SendData("FXREPF", readData: false);
        /// <inheritdoc cref="FxRepContinuous()"/>
        public async Task FxRepContinuousAsync(CancellationToken cancellationToken) => await SendDataAsync("FXREPF", readData: false, cancellationToken);

        /// <summary>
        /// Inicializace fiskální požadavky v intervalovém módu
        /// příznak pro intervalovou požadavku
        /// </summary>
        public void FxRepInterval(DateTime from, DateTime to)
        {
            // The interval is sent as two commands, start date then end date, each formatted as
            // eight digits of year, month and day; the time of day is dropped.
            SendData("FXREPF" + from.ToString("yyyyMMdd"), readData: false);
            SendData("FXREPT" + to.ToString("yyyyMMdd"), readData: false);
        }
        /// <inheritdoc cref="FxRepInterval(DateTime, DateTime)"/>
        public async Task FxRepIntervalAsync(DateTime from, DateTime to, CancellationToken cancellationToken)
        {
            await SendDataAsync("FXREPF" + from.ToString("yyyyMMdd"), readData: false, cancellationToken);
            await SendDataAsync("FXREPT" + to.ToString("yyyyMMdd"), readData: false, cancellationToken);
        }

        /// <summary>
        /// Tisk fiskální požadavky
        /// </summary>
        public void FzRep() => SendData("FZREP", readData: false);
        /// <inheritdoc cref="FzRep()"/>
        public async Task FzRepAsync(CancellationToken cancellationToken) => await SendDataAsync("FZREP", readData: false, cancellationToken);



        /// <summary>
        /// Zapíše text na zákaznický displej
        /// </summary>
        public void FDisp(short line, string text)
        {
            // The display row is selected with FDISPR first, and only then is the text written
            // with FDISPT.
            SendData($"FDISPR{line}", readData: false);
            SendData("FDISPT" + text, readData: false);
        }
        /// <inheritdoc cref="FDisp(short, string)"/>
        public async Task FDispAsync(short line, string text, CancellationToken cancellationToken)
        {
            await SendDataAsync($"FDISPR{line}", readData: false, cancellationToken);
            await SendDataAsync("FDISPT" + text, readData: false, cancellationToken);
        }

        /// <summary>
        /// Přehraje akustický signál o daném tónu a délce
        /// </summary>
        public void FtSignal(short signal) => SendData($"FTSIGNAL{signal}", readData: false);
        /// <inheritdoc cref="FtSignal(short)"/>
        public async Task FtSignalAsync(short signal, CancellationToken cancellationToken) => await SendDataAsync($"FTSIGNAL{signal}", readData: false, cancellationToken);

        /// <summary>
        /// Zapíše začátek platební doklad pro platbu APY, případně i se zadáním referenčního čísla platby s kartou
        /// </summary>
        public CardPayStatus FtCardStart(decimal paymentValue, string cardReference = null)
        {
            // An optional card reference goes out as its own FPAYC command before the start
            // request; FPay uses the same command.
            if (!string.IsNullOrEmpty(cardReference))
                SendData("FPAYC" + cardReference, readData: false);

            // This reply uses a different code set from FtCardPay: 0x06 is Successful, 0x10
            // InProgress, 0x12 UnSuccessful and 0x0C NotAllowed. Anything else gives None.
            var result = SendData("FTCARDSTART" + InvariantValue(paymentValue), readData: true);
            if (result == ((char)0x06).ToString())
                return CardPayStatus.Successful;
            if (result == ((char)0x10).ToString())
                return CardPayStatus.InProgress;
            if (result == ((char)0x12).ToString())
                return CardPayStatus.UnSuccessful;
            if (result == ((char)0x0C).ToString())
                return CardPayStatus.NotAllowed;

            return CardPayStatus.None;
        }
        /// <inheritdoc cref="FtCardStart(decimal, string)"/>
        public async Task<CardPayStatus> FtCardStartAsync(decimal paymentValue, string cardReference, CancellationToken cancellationToken)
        {
            // Same optional reference and the same reply codes as FtCardStart.
            if (!string.IsNullOrEmpty(cardReference))
                await SendDataAsync("FPAYC" + cardReference, readData: false, cancellationToken);

            var result = await SendDataAsync("FTCARDSTART" + InvariantValue(paymentValue), readData: true, cancellationToken);
            if (result == ((char)0x06).ToString())
                return CardPayStatus.Successful;
            if (result == ((char)0x10).ToString())
                return CardPayStatus.InProgress;
            if (result == ((char)0x12).ToString())
                return CardPayStatus.UnSuccessful;
            if (result == ((char)0x0C).ToString())
                return CardPayStatus.NotAllowed;

            return CardPayStatus.None;
        }

        /// <summary>
        /// Údaje o konci platby APY
        /// </summary>
        public FtCardInfoResult FtCardInfo(string uid)
        {
            // A one-character status reply produces a result with only Result set. Any other reply
            // is treated as data and split on '\n' for the FtCardInfoResult constructor.
            var result = SendData("FTCARDINFO" + uid, readData: true);
            if (result == ((char)0x10).ToString())
                return new FtCardInfoResult() { Result = CardPayStatus.InProgress };
            if (result == ((char)0x11).ToString())
                return new FtCardInfoResult() { Result = CardPayStatus.Successful };
            if (result == ((char)0x12).ToString())
                return new FtCardInfoResult() { Result = CardPayStatus.UnSuccessful };

            return new FtCardInfoResult(result.Split('\n'));
        }

        /// <inheritdoc cref="FtCardInfo(string)"/>
        public async Task<FtCardInfoResult> FtCardInfoAsync(string uid, CancellationToken cancellationToken)
        {
            // Same status checks as FtCardInfo, applied to the awaited reply.
            var result = await SendDataAsync("FTCARDINFO" + uid, readData: true, cancellationToken);
            if (result == ((char)0x10).ToString())
                return new FtCardInfoResult() { Result = CardPayStatus.InProgress };
            if (result == ((char)0x11).ToString())
                return new FtCardInfoResult() { Result = CardPayStatus.Successful };
            if (result == ((char)0x12).ToString())
                return new FtCardInfoResult() { Result = CardPayStatus.UnSuccessful };

            return new FtCardInfoResult(result.Split('\n'));
        }

        /// <summary>
        /// Předá informace o související účtence mimo portál dane online.
        /// </summary>
        public void FtEKasaDoc(string paragonNumber, DateTime date)
        {
            // A null or empty number throws ArgumentNullException before anything is sent.
            if (string.IsNullOrEmpty(paragonNumber))
                throw new ArgumentNullException(nameof(paragonNumber));

            SendData("FTEKASADOCNR" + paragonNumber, readData: false);
            // The related receipt's date is sent to the minute, as yyyyMMddHHmm, so seconds are
            // dropped.
            SendData("FTEKASADOCDT" + date.ToString("yyyyMMddHHmm"), readData: false);
        }
        /// <inheritdoc cref="FtEKasaDoc(string, DateTime)"/>
        public async Task FtEKasaDocAsync(string paragonNumber, DateTime date, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(paragonNumber))
                throw new ArgumentNullException(nameof(paragonNumber));

            await SendDataAsync("FTEKASADOCNR" + paragonNumber, readData: false, cancellationToken);
            await SendDataAsync("FTEKASADOCDT" + date.ToString("yyyyMMddHHmm"), readData: false, cancellationToken);
        }

        /// <summary>
        /// Předá informace o referenčním čísle dokladu mimo portál dane online.
        /// </summary>
        public void FtRef(string reference)
        {
            // The reference is sent as is, with no check or trimming; a null reference sends a
            // bare "FTREFNR".
            SendData("FTREFNR" + reference, readData: false);
        }

        /// <inheritdoc cref="FtRef(string)"/>
        public async Task FtRefAsync(string reference, CancellationToken cancellationToken)
        {
            await SendDataAsync("FTREFNR" + reference, readData: false, cancellationToken);
        }

        /// <summary>
        /// Vrací informace o stavu technického zařízení a jeho služeb. Vrací ve dvou variantách: standardní a rozšířené.
        /// </summary>
        public FtEKasaState FtEKasaState() => new FtEKasaState(SendData("FTEKASASTATE", readData: true).Split('\\'));
        /// <inheritdoc cref="FtEKasaState()"/>
        public async Task<FtEKasaState> FtEKasaStateAsync(CancellationToken cancellationToken) => new FtEKasaState((await SendDataAsync("FTEKASASTATE", readData: true, cancellationToken)).Split('\\'));

        /// <summary>
        /// Vráti informace o poslednej chybe vráenej e-kasou.
        /// </summary>
        public FtErrUidResult FtErrUid() => new FtErrUidResult(SendData("FTERRUID", readData: true).Split('\\'));
        /// <inheritdoc cref="FtErrUid()"/>
        public async Task<FtErrUidResult> FtErrUidAsync(CancellationToken cancellationToken) => new FtErrUidResult((await SendDataAsync("FTERRUID", readData: true, cancellationToken)).Split('\\'));

        /// <summary>
        /// Predá informace o identifikátore odberateľa (IDDB, RČ, pasu, pasu iného štátu) do e-kasy.
        /// </summary>
        public void FtCustomer(FtCustomerIdType type, string customerId)
        {
            // A null or empty ID throws before any command is sent.
            if (string.IsNullOrEmpty(customerId))
                throw new ArgumentNullException(nameof(customerId));

            // The ID type is sent first and the ID second. TrimText cuts the ID to 20 characters,
            // so a 25-character ID is sent as its first 20.
            SendData("FTCUSTID" + type.ToCustomString(), readData: false);
            SendData("FTCUSTOMER" + TrimText(customerId, 20), readData: false);
        }
        /// <inheritdoc cref="FtCustomer(FtCustomerIdType, string)"/>
        public async Task FtCustomerAsync(FtCustomerIdType type, string customerId, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(customerId))
                throw new ArgumentNullException(nameof(customerId));

            await SendDataAsync("FTCUSTID" + type.ToCustomString(), readData: false, cancellationToken);
            await SendDataAsync("FTCUSTOMER" + TrimText(customerId, 20), readData: false, cancellationToken);
        }

        /// <summary>
        /// Predá informace o e-mail odberateľa do e-kasy.
        /// </summary>
        public void FtEKasaEMail(string email)
        {
            // The address is required and is cut to 64 characters before it is sent.
            if (string.IsNullOrEmpty(email))
                throw new ArgumentNullException(nameof(email));

            SendData("FTEKASAEMAIL" + TrimText(email, 64), readData: false);
        }
        /// <inheritdoc cref="FtEKasaEMail(string)"/>
        public async Task FtEKasaEMailAsync(string email, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(email))
                throw new ArgumentNullException(nameof(email));

            await SendDataAsync("FTEKASAEMAIL" + TrimText(email, 64), readData: false, cancellationToken);
        }

        /// <summary>
        /// Zaznamenaný OKP pre všetky prvky evidované vo FM od posledného logu. Parameter sa vzťahuje pre posledný internal UID
        /// </summary>
        public FtEKasaGetOKPResult FtEKasaGetOKPC(string internalDocUid) => new FtEKasaGetOKPResult(SendData("FTEKASAGETOKPC" + internalDocUid, readData: true).Split('\\'));
        /// <inheritdoc cref="FtEKasaGetOKPC(string)"/>
        public async Task<FtEKasaGetOKPResult> FtEKasaGetOKPCAsync(string internalDocUid, CancellationToken cancellationToken) => new FtEKasaGetOKPResult((await SendDataAsync("FTEKASAGETOKPC" + internalDocUid, readData: true, cancellationToken)).Split('\\'));

        /// <summary>
        /// Zaznamenaný OKP pre poslednú operáciu evidovanú vo FM. Parameter sa vzťahuje pre posledný internal UID.
        /// </summary>
        public FtEKasaGetOKPResult FtEKasaGetOKPF(string internalDocUid) => new FtEKasaGetOKPResult(SendData("FTEKASAGETOKPF" + internalDocUid, readData: true).Split('\\'));
        /// <inheritdoc cref="FtEKasaGetOKPF(string)"/>
        public async Task<FtEKasaGetOKPResult> FtEKasaGetOKPFAsync(string internalDocUid, CancellationToken cancellationToken) => new FtEKasaGetOKPResult((await SendDataAsync("FTEKASAGETOKPF" + internalDocUid, readData: true, cancellationToken)).Split('\\'));

        /// <summary>
        /// Vrati číslo posledného zopsaného dokladu, dátum vykonania Z tlače dokladu z FM a dátum zápisu Z dokladu do fiskálnej pamäte
        /// </summary>
        public FtGetLastZDataResult FtGetLastZData() => new FtGetLastZDataResult(SendData("FTGETLASTZDATA", readData: true).Split(';'));
        /// <inheritdoc cref="FtGetLastZData()"/>
        public async Task<FtGetLastZDataResult> FtGetLastZDataAsync(CancellationToken cancellationToken) => new FtGetLastZDataResult((await SendDataAsync("FTGETLASTZDATA", readData: true, cancellationToken)).Split(';'));

        /// <summary>
        /// XOR of every byte. It is the checksum appended to outgoing frames and the one used to
        /// verify replies. Empty input gives 0; the bytes 0x41 and 0x43 give 0x02.
        /// </summary>
        byte LRC(byte[] bytes)
        {
            byte lrc = 0;
            for (int i = 0; i < bytes.Length; i++)
                lrc = (byte)(lrc ^ bytes[i]);
            return lrc;
        }

        /// <summary>
        /// Odosielanie dát do FM
        /// </summary>
        public string SendData(string data, bool readData)
        {
            // The command is logged before framing, and the frame is built once and reused for
            // every attempt.
            logger.LogDebug("SEND DATA: {data}", data);
            byte[] sendData = PrepareSendData(data);

            // Ked mame odpoved avsak vrazi LRC nesedi -> pokuste sa o opatovanie pokusu
            int attempts = 2;
            // There are two attempts in total, and only a checksum mismatch (code -2) earns the
            // second one. The first -2 lowers attempts to 1 and loops; a second -2 is logged and
            // rethrown. Any other CalveTecException is logged and rethrown at once. Exceptions of
            // other types, such as IO or timeout errors, are not caught here and propagate
            // unlogged.
            do
            {
                try
                {
                    // A retry resends the complete frame, and the DiscardBuffers call inside
                    // SendDataInternal first drops whatever is left of the bad reply.
                    return SendDataInternal(sendData, readData);
                }
                catch (CalveTecException ex)
                {
                    if (ex.Code == -2 && attempts > 1)
                        attempts--;
                    else
                    {
                        logger.LogError(ex, "Chyba FM");
                        throw ex;
                    }
                }
            }
            while (attempts > 0);

            // Not reached: the last failed attempt throws above.
            return string.Empty;
        }
        /// <inheritdoc cref="SendData(string, bool)"/>
        public async Task<string> SendDataAsync(string data, bool readData, CancellationToken cancellationToken)
        {
            // Async twin of SendData, with the same two-attempt rule for code -2.
            logger.LogDebug("SEND DATA: {data}", data);
            byte[] sendData = PrepareSendData(data);

            // Ked mame odpoved avsak vrazi LRC nesedi -> pokuste sa o opatovanie pokusu
            int attempts = 2;
            do
            {
                try
                {
                    return await SendDataInternalAsync(sendData, readData, cancellationToken);
                }
                catch (CalveTecException ex)
                {
                    if (ex.Code == -2 && attempts > 1)
                        attempts--;
                    else
                    {
                        logger.LogError(ex, "Chyba FM");
                        throw ex;
                    }
                }
            }
            while (attempts > 0);

            // The loop is left only by returning or throwing, so this line is not reached.
            return string.Empty;
        }

        /// <summary>
        /// One request-response exchange. The reply is two length bytes (high, then low), that many
        /// payload bytes, and one XOR checksum byte over the payload.
        /// </summary>
        string SendDataInternal(byte[] data, bool readData)
        {
            // Old input is dropped before writing, so the length bytes read below belong to this
            // command's reply.
            DiscardBuffers();

            dataStream.Flush();
            dataStream.Write(data, 0, data.Length);

            int lenHi = dataStream.ReadByte();
            int lenLo = dataStream.ReadByte();
            // Big-endian length: the bytes 0x01 and 0x2C give 1 * 256 + 44 = 300 payload bytes.
            int length = lenHi * 256 + lenLo;

            int pos = 0;
            byte[] receivedData = new byte[length];
            // Read may return fewer bytes than requested, so the loop keeps reading until the
            // whole payload is in. A zero-byte read means the peer closed, and it ends in
            // EndOfStreamException.
            while (pos < length)
            {
                int read = dataStream.Read(receivedData, pos, length - pos);
                if (read == 0)
                    throw new EndOfStreamException();
                pos += read;
            }
            int lrc = dataStream.ReadByte();

            // A mismatch throws code -2, the only code SendData retries. A -1 from ReadByte at end
            // of stream never equals a byte checksum, so it is handled the same way.
            if (LRC(receivedData) != lrc)
                throw new CalveTecException(-2);

            // With readData, the payload is returned as code page 1250 text and no status byte is
            // checked. Without it, the first payload byte must be 0x06; any other value is thrown
            // as a CalveTecException with that byte as its code.
            if (readData)
            {
                var returnString = Encoding.GetEncoding(1250).GetString(receivedData);
                logger.LogDebug("RECEIVED DATA: {returnString}", returnString);
                return returnString;
            }
            else if (receivedData[0] != 0x06)
                throw new CalveTecException(receivedData[0]);
            else
                return string.Empty;
        }

        /// <summary>
        /// Same protocol as SendDataInternal. Only the flush, the write and the payload reads take
        /// the token; the two length bytes and the checksum byte are read with blocking ReadByte,
        /// so cancellation does not interrupt those reads.
        /// </summary>
        async Task<string> SendDataInternalAsync(byte[] data, bool readData, CancellationToken cancellationToken)
        {
            DiscardBuffers();

            await dataStream.FlushAsync(cancellationToken);
            await dataStream.WriteAsync(data, 0, data.Length, cancellationToken);

            int lenHi = dataStream.ReadByte();
            int lenLo = dataStream.ReadByte();
            int length = lenHi * 256 + lenLo;

            int pos = 0;
            byte[] receivedData = new byte[length];
            while (pos < length)
            {
                int read = await dataStream.ReadAsync(receivedData, pos, length - pos, cancellationToken);
                if (read == 0)
                    throw new EndOfStreamException();
                pos += read;
            }
            int lrc = dataStream.ReadByte();

            if (LRC(receivedData) != lrc)
                throw new CalveTecException(-2);

            if (readData)
            {
                var returnString = Encoding.GetEncoding(1250).GetString(receivedData);
                logger.LogDebug("RECEIVED DATA: {returnString}", returnString);
                return returnString;
            }
            else if (receivedData[0] != 0x06)
                throw new CalveTecException(receivedData[0]);
            else
                return string.Empty;
        }

        /// <summary>
        /// Builds the request frame: two bytes of value 1, the length as high and low byte, the
        /// payload in code page 1250, then the payload's XOR. For example, "FZREP" is 5 bytes, so
        /// the frame starts 01 01 00 05 and is 10 bytes long.
        /// </summary>
        byte[] PrepareSendData(string data)
        {
            MemoryStream resultStream = new MemoryStream();

            byte[] writeBytes = Encoding.GetEncoding(1250).GetBytes(data);
            resultStream.WriteByte(1);
            resultStream.WriteByte(1);
            // The length counts encoded bytes, not string characters, so it matches what is
            // actually written below.
            resultStream.WriteByte((byte)(writeBytes.Length / 256));
            resultStream.WriteByte((byte)(writeBytes.Length % 256));
            resultStream.Write(writeBytes, 0, writeBytes.Length);
            // The checksum covers only the payload, not the four header bytes.
            resultStream.WriteByte(LRC(writeBytes));

            var result = resultStream.ToArray();
            resultStream.Dispose();
            return result;
        }

        /// <summary>
        /// Vymaž vstupný a výstupný buffer
        /// </summary>
        private void DiscardBuffers()
        {
            // Serial mode empties both driver buffers, dropping any unread reply bytes and any
            // bytes not yet transmitted.
            if (CommunicationType == CommunicationType.SerialPort)
            {
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
            }
            else if (CommunicationType == CommunicationType.TCP)
            {
                // select method will return true also when connecion is closed
                // this causes read method to immediately returns 0
                // check is there any data to be read
                // if 0 -> connection has been closed -> reconnect
                if (tcpClient.Client.Poll(0, SelectMode.SelectRead))
                {
                    // Nothing has been sent yet, so any pending bytes are left over from an
                    // earlier exchange and are read and dropped here.
                    byte[] bytes = new byte[1];
                    // Poll also reports readable when the peer has closed. Peek reads without
                    // consuming, so a result of 0 separates a closed peer from pending data. A
                    // closed peer triggers Connect, and the command is then written on the new
                    // connection.
                    if (tcpClient.Client.Receive(bytes, SocketFlags.Peek) == 0)
                        Connect();
                    else
                    {
                        // Only bytes already received are drained; Available does not include
                        // anything that arrives afterwards.
                        byte[] stale = new byte[tcpClient.Available];
                        tcpClient.Client.Receive(stale);
                    }
                }
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose only calls Close, so a disposed instance can be opened again with Open.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        #endregion IDisposable Support

        /// <summary>
        /// Reconnect used by DiscardBuffers. It builds a new client with the same 60 and 30 second
        /// timeouts, connects, closes the old stream and points dataStream at the new one. It casts
        /// dataStream to NetworkStream, so it must run only in TCP mode after Open.
        /// </summary>
        private void Connect()
        {
            // The old client is closed only if it still reports being connected.
            if (tcpClient != null && tcpClient.Connected)
                tcpClient.Close();

            tcpClient = new TcpClient();
            tcpClient.ReceiveTimeout = 60 * 1000;
            tcpClient.SendTimeout = 30 * 1000;

            tcpClient.Connect(hostName, port);
            ((NetworkStream)dataStream).Close();
            ((NetworkStream)dataStream).Dispose();
            dataStream = tcpClient.GetStream();
            ((NetworkStream)dataStream).ReadTimeout = 60 * 1000;
            ((NetworkStream)dataStream).WriteTimeout = 30 * 1000;
        }

        /// <summary>
        /// Formats decimals with the invariant culture, so the separator is always '.' and there
        /// are no group separators; 1234.5m gives "1234.5".
        /// </summary>
        private string InvariantValue(decimal value) => System.Convert.ToString(value, CultureInfo.InvariantCulture);

        private string TrimText(string text, int maxLength)
        {
            // Null, empty and short strings come back unchanged; longer ones are cut to their
            // first maxLength characters.
            return !string.IsNullOrEmpty(text) && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
        private string[] SplitToLines(string input)
        {
            // CRLF is listed before LF, so "a\r\nb" splits into "a" and "b" rather than "a\r" and
            // "b". Empty entries are kept, so a trailing newline produces a final empty string.
            return input.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        }
    }
}
