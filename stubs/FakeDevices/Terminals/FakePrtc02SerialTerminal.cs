// Stand-in for a PRTC v02 card terminal on a serial line: answers session start and finish, and card payments the card can pay.
using System.Linq;

namespace FakeDevices.Terminals
{
    public sealed class FakePrtc02SerialTerminal : FakeSerialTerminal
    {
        private const int HeaderLength = 49;

        protected override string Answer(string request)
        {
            // Header: "PRTC", "02", command, subcommand (2), source (16), destination (16), session (4), packet (4).
            char command = request[6];
            string subcommand = request.Substring(7, 2);
            string source = request.Substring(9, 16);
            string destination = request.Substring(25, 16);
            string session = request.Substring(41, 4);
            int packet = int.Parse(request.Substring(45, 4).Trim());
            var fields = Fields(request.Substring(HeaderLength));

            string data;
            char replyCommand;
            switch (command)
            {
                case 'S':
                    replyCommand = 'R';
                    data = Field('r', "0") + Field('R', "1401");
                    break;
                case '0' when subcommand == "CP" && fields.TryGetValue('C', out string amountText):
                    replyCommand = '1';
                    string transaction = Charge(ulong.Parse(amountText));
                    data = transaction == null
                        ? Field('r', "1") + Field('R', "0") + Field('m', "Declined")
                        : Field('r', "0") + Field('R', "0") + Field('m', "Approved") + Field('F', transaction) + Field('A', transaction);
                    data += fields.TryGetValue('I', out string taskId) ? Field('I', taskId) : "";
                    break;
                case '0':
                    replyCommand = '1';
                    data = Field('r', "9") + Field('R', "1008") + Field('m', "Unsupported subcommand");
                    break;
                default:
                    replyCommand = 'C';
                    data = Field('r', "0") + Field('R', "0");
                    break;
            }

            return "PRTC02" + replyCommand + subcommand + destination + source + session +
                (packet + 1).ToString().PadRight(4) + data.Length.ToString("D4") + data;
        }

        private static string Field(char id, string value) => FieldSeparator + (id + value);
    }
}
