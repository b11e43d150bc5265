/*
 * Defines an error that carries a numeric code and fixes Message at construction: code -2 gets its
 * own fixed text, and any other code gets formatted text.
 */
using System;

namespace CalveTec
{
    public class CalveTecException : Exception
    {
        private string message = null;

        public override string Message
        {
            get
            {
                return message;
            }
        }

        public int Code { get; set; }


        public CalveTecException(int code)
        {
            Code = code;
            // Example: code 7 yields "Chyba (Code: 7)".
            switch (code)
            {
                case -2:
                    message = "Chyba LRC";
                    break;
                default:
                    message = string.Format("Chyba (Code: {0})", code);
                    break;
            }
        }
    }
}
