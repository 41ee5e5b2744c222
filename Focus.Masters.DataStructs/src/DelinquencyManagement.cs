/*
 * Bundles what is shown about one customer's credit into one serializable object: scalar terms and
 * figures, arrays of child records and one questionnaire object. Each term is an int id with a
 * matching Name string, so the display text travels with the id, and nothing here keeps the two
 * consistent. The arrays are null until filled, not empty, so check them before iterating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A customer's credit profile (manage credit): terms, limit and use, turnover, last invoices, pending orders, comments and questionnaire.
    /// </summary>
    [Serializable, DataContract]
    public class DelinquencyManagement
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public int PaymentTerms { get; set; }

        [DataMember]
        public string PaymentTermsName { get; set; }

        [DataMember]
        public int ReminderTerms { get; set; }

        [DataMember]
        public string ReminderTermsName { get; set; }

        [DataMember]
        public int FinanceTerms { get; set; }

        [DataMember]
        public string FinanceTermsName { get; set; }

        /// <summary>
        /// This decimal property has the same name as the CreditLimit type used by CreditLimitBody;
        /// they are separate things.
        /// </summary>
        [DataMember]
        public decimal CreditLimit { get; set; }

        [DataMember]
        public int CreditDays { get; set; }

        [DataMember]
        public decimal CreditUsed { get; set; }

        [DataMember]
        public byte Status { get; set; }

        /// <summary>
        /// An int, not a DateTime, like the other dates in these structures.
        /// </summary>
        [DataMember]
        public int Date { get; set; }

        [DataMember]
        public decimal LastPaymentAmount { get; set; }

        [DataMember]
        public int NoOfTimeCustomerDefault { get; set; }

        [DataMember]
        public int AverageTimeTakenToClearBill { get; set; }

        [DataMember]
        public int AverageDeviationFromDueDate { get; set; }

        [DataMember]
        public decimal TurnOver { get; set; }

        [DataMember]
        public decimal PreviousYearTurnOver { get; set; }

        [DataMember]
        public int NoOfTimesChequeBounced { get; set; }

        [DataMember]
        public LastInvoices[] LastInvoices { get; set; }

        [DataMember]
        public PendingOrders[] PendingOrders { get; set; }

        [DataMember]
        public CommentsStruct[] Comments { get; set; }

        [DataMember]
        public CreditLimit[] CreditLimitBody { get; set; }

        /// <summary>
        /// A single object, not an array like the other child members, and null until set.
        /// </summary>
        [DataMember]
        public QuestionareDtls QuestionareDtls { get; set; }
    }
}
