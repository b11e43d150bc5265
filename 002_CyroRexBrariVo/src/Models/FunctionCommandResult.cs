/*
 * Reads transaction type, transaction id and response code from fixed offsets of the response's
 * fixed-length data, and turns a non-success code into an exception that carries this result.
 */
namespace CyroRex.BrariVo.Models
{
    public abstract class FunctionCommandResult : CommandResult
    {
        internal FunctionCommandResult(ResponsePacket response)
            : base(response)
        {
        }

        public TransactionType TransactionType
            => Response.GetTransactionType(0);

        public TransactionId TransactionId
            => Response.GetTransactionId(2);

        /// <summary>
        /// Reads characters 7 to 9; together with type at 0 to 1 and id at 2 to 6, the fixed data
        /// needs at least 10 characters, or GetFixedLengthParam throws.
        /// </summary>
        public ResponseCode ResponseCode
            => Response.GetResponseCode(7);

        public bool IsSuccess => this.ResponseCode.IsSuccess();

        internal void ThrowOnNonSuccess()
        {
            var responseCode = this.ResponseCode;

            if (!responseCode.IsSuccess())
            {
                throw new AxaTerminalCommandException("Operation failed.", responseCode, this);
            }
        }
    }
}
