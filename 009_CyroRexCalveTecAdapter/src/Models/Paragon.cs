using System;

namespace CyroRex.CalveTecAdapter.Models
{
    /// <summary>
    /// A paragon (a receipt written by hand while the register was out of order) that the receipt registers.
    /// </summary>
    public sealed class Paragon
    {
        public Paragon(ParagonNumber number, DateTime issueDate)
        {
            Number = number;
            IssueDate = issueDate;
        }

        public ParagonNumber Number { get; }

        public DateTime IssueDate { get; }
    }
}
