/*
 * Groups plain data types used around GST API calls: session and access-token records, a per-call
 * log row, tax totals, a request payload, XML-mapped return lists and former-GSTIN details. Times
 * in the session, token and log types are Int64 values rather than DateTime, and none of these
 * types converts or checks them. Returns relies on an XmlSerializer attribute so that its list
 * maps onto repeated elements, each read as an IDNameTag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TelbeDex
{
    /// <summary>
    /// iExpiryTimeMinutes and iExpiryDateTime are stored separately; nothing here derives the
    /// expiry from the creation time plus the minutes, so callers must keep them consistent.
    /// </summary>
    public class SessionInfo
    {
        public string sGSTN { get; set; }
        public string sGSTNUserName { get; set; }
        public string Appkeyhex { get; set; }
        public string sAuthtoken { get; set; }
        public string sSecurekey { get; set; }
        public Int32 iNumberofvisits { get; set; }
        public Int64 iCreationDateTime { get; set; }
        public int iExpiryTimeMinutes { get; set; }
        public Int64 iExpiryDateTime { get; set; }
        public Int64 iDateTimeofLastAccess { get; set; }
        public Int32 iAPIType { get; set; }

        public SessionInfo()
        { }
    }


    /// <summary>
    /// Shares the visit count, creation, expiry and iAPIType fields of SessionInfo. In place of the
    /// key and last-access fields it has a refresh token and a modified time.
    /// </summary>
    public class ASPAccessToken
    {
        public string sAccessToken { get; set; }
        public string sRefreshToken { get; set; }
        public string sGSTNUserName { get; set; }
        public string sGSTN { get; set; }
        public Int32 iNumberofvisits { get; set; }
        public Int64 iCreationDateTime { get; set; }
        public Int64 iModifiedDateTime { get; set; }
        public int iExpiryTimeMinutes { get; set; }
        public Int64 iExpiryDateTime { get; set; }
        public Int32 iAPIType { get; set; }

        public ASPAccessToken()
        {
        }
    }
    public class PayloadAPIDetails
    {
        public int Pid { get; set; }
        public string sGSTN { get; set; }
        public string sGSTNUserName { get; set; }
        public string RetPeriod { get; set; }
        public string APIName { get; set; }
        public string APIAction { get; set; }
        public string ReferenceId { get; set; }
        public string Status { get; set; }
        public string MachineName { get; set; }
        public Int64 iCreatedDateTime { get; set; }
        public Int64 iModifiedDateTime { get; set; }

        public PayloadAPIDetails()
        { }
    }
    /// <summary>
    /// Uses double, unlike the decimal amounts elsewhere, so sums of these values can pick up
    /// binary rounding error; Type is a single char.
    /// </summary>
    public class GSTMetrics
    {
        public char Type { get; set; }
        public double TaxableValue { get; set; }
        public double CGST { get; set; }
        public double SGST { get; set; }
        public double IGST { get; set; }
        public double Cess { get; set; }

        public GSTMetrics() { }
    }

    public class ReturnsAPIPayload
    {
        public long iDravaLia { get; set; }
        public string gstin { get; set; }
        public string userid { get; set; }
        public string jsondata { get; set; }
        public string apiaction { get; set; }
        public string otp { get; set; }
        public string statecd { get; set; }
        public string accesstoken { get; set; }
        public string retperiod { get; set; }
        /// <summary>
        /// Typed object, so it can hold any value or structure; a reader must check its runtime
        /// type before using it.
        /// </summary>
        public object error { get; set; }
        public string pan { get; set; }
        public string formtype { get; set; }

        public ReturnsAPIPayload() { }

    }
    public class Returns
    {
        /// <summary>
        /// XmlElement on a list makes XmlSerializer write each item as its own Return element
        /// directly under Returns, with no wrapping element; the list is null until assigned.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Return")]
        public List<IDNameTag> Return { get; set; }
        
    }
    /// <summary>
    /// Both the action and the response are raw strings; nothing here parses the response.
    /// </summary>
    public class ReturnsGETAPI
    {
        public string apiaction { get; set; }
        public string apiresponse { get; set; }
    }

    public class OLDGSTINDetails
    {
        public string oldgstin { get; set; }
        public string oldstatename { get; set; }
        public string oldstatecd { get; set; }

        public OLDGSTINDetails() { }
    }
}
