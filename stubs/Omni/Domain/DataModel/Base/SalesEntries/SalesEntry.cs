// Stand-in for the maker's client framework: a finished sale or customer order (purchase history, receipts).
using System;
using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.Base.SalesEntries
{
    public enum DocumentIdType
    {
        Receipt = 0,
        Order = 1
    }

    public enum SalesEntryStatus
    {
        Pending = 0,
        Complete = 1,
        Canceled = 2
    }

    public enum PaymentType
    {
        Payment = 0,
        Income = 1
    }

    public class SalesEntry
    {
        public string Id { get; set; }
        public DocumentIdType IdType { get; set; }
        public string StoreId { get; set; }
        public string CustomerOrderNo { get; set; }
        public DateTime DocumentRegTime { get; set; }
        public SalesEntryStatus Status { get; set; }

        /// <summary>
        /// Number of lines of the sale; the history list gets it without the lines themselves.
        /// </summary>
        public int LineCount { get; set; }
        public decimal TotalAmount { get; set; }
        public List<SalesEntryLine> Lines { get; set; } = new List<SalesEntryLine>();
    }
}
