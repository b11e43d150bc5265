/*
 * Pairs a one-byte code with a string of data, both settable.
 */
using System;

namespace CalveTec
{
    public class ResultData
    {
        public Byte Code { get; set; }
        public string Data { get; set; }
    }
}
