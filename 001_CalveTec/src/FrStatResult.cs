/*
 * Parses four status fields by position into a document status code, Z-report and training-mode
 * flags, and a printer status code.
 */
using System;

namespace CalveTec
{
    public class FrStatResult
    {
        public FrStatResult(string[] data)
        {
            DocumentStatus = Convert.ToInt16(data[0]);
            // Flags go through Int16 first, so "0" gives false and any other number, such as "2",
            // gives true, while text like "true" throws FormatException.
            ZReport = Convert.ToBoolean(Convert.ToInt16(data[1]));
            TrainingMode = Convert.ToBoolean(Convert.ToInt16(data[2]));
            PrinterStatus = Convert.ToInt16(data[3]);
        }
        public Int16 DocumentStatus {get;set;}
        public bool ZReport {get;set;}
        public bool TrainingMode {get;set;}
        public Int16 PrinterStatus {get;set;}
    }
}
