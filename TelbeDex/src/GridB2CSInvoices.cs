/*
 * Holds one grid row of invoice data with place, rate and tax splits in settable properties.
 * Amounts are stored as given and never totalled here.
 */
using TelsaRix.Schema;
using System;

namespace TelbeDex
{
    public class GridB2CSInvoices
    {
        public int VType { get; set; }
        public string InvNo { get; set; }
        public string Type { get; set; }
        public string PlaceofSupply { get; set; }
        /// <summary>
        /// POSCode is stored beside PlaceofSupply with no conversion between them, so each must be
        /// set on its own.
        /// </summary>
        public string POSCode { get; set; }
        public double Rate { get; set; }
        public double TaxableValue { get; set; }
        public double Cess { get; set; }
        public string EcomTIN { get; set; }
        public string Document { get; set; }
        public double RoundOff { get; set; }
        public double OtherCharges { get; set; }
        public double Discount { get; set; }
        public string InvDate { get; set; }
        public double InvValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public string BusinessType { get; set; }     
    }
}
