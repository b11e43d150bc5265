/*
 * Builds a PRTC02 request by writing the header's eight values into the fixed parameters in a set
 * order. Protocol name gets width 4, version two digits, command one character, then the
 * subcommand description, source id width 16, destination width 16, session width 4 and packet
 * width 4. Amounts and codes go into optional fields afterwards through the properties.
 */
using System;
using CyroRex.PosTerminal.Extensions;
using CyroRex.PosTerminal.Models;

namespace CyroRex.PosTerminal.Protocols.Prtc02.Models
{
    public class Prtc02RequestMessage : Prtc02Message
    {
        /// <summary>
        /// The space character fills short fixed-width header fields on the right.
        /// </summary>
        private static readonly char paddingChar = ' ';

        public Prtc02RequestMessage(Prtc02RequestMessageHeader header)
        {
            if (header == null)
            {
                throw new ArgumentNullException(nameof(header));
            }

            // The order of these eight Add calls is the order of entries in FixedParameters.
            // Moving one would shift every field after it.
            this.FixedParameters.Add(
                header.ProtocolName.CropAndPadRight(4, paddingChar));

            this.FixedParameters.Add(
                header.ProtocolVersion
                    .ToString("D2"));

            this.FixedParameters.Add(
                Convert.ToString((char)header.Command));

            this.FixedParameters.Add(
                header.Subcommand
                    .GetDescription());

            this.FixedParameters.Add(
                header.SourceId
                    .CropAndPadRight(16, paddingChar));

            this.FixedParameters.Add(
                header.DestinationId.ToString()
                    .CropAndPadRight(16, paddingChar));

            this.FixedParameters.Add(
                header.SessionId.ToString()
                    .CropAndPadRight(4, paddingChar));

            this.FixedParameters.Add(
                header.PacketId.ToString()
                    .CropAndPadRight(4, paddingChar));
        }

        public ulong? Amount
        {
            get { return this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.Amount); }
            // D1 sets no minimum beyond one digit, so an amount of 1250 is stored as 1250. The two
            // amounts below use the same format.
            set { this.SetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.Amount, value, "D1"); }
        }

        public ulong? MealAmount
        {
            get { return this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.MealAmount); }
            set { this.SetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.MealAmount, value, "D1"); }
        }

        public ulong? CashBackAmount
        {
            get { return this.GetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.CashBackAmount); }
            set { this.SetNumericOptionalParameter(Prtc02OptionalFieldIdentifier.CashBackAmount, value, "D1"); }
        }

        public string AuthorizationCode
        {
            get { return this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.AuthorizationCode); }
            set { this.SetOptionalParameter(Prtc02OptionalFieldIdentifier.AuthorizationCode, value); }
        }

        public string ElectronicCode
        {
            get { return this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.ElectronicCode); }
            set { this.SetOptionalParameter(Prtc02OptionalFieldIdentifier.ElectronicCode, value); }
        }

        public string OriginalTerminalId
        {
            get { return this.GetOptionalParameter(Prtc02OptionalFieldIdentifier.OriginalTerminalId); }
            set { this.SetOptionalParameter(Prtc02OptionalFieldIdentifier.OriginalTerminalId, value); }
        }
    }
}
