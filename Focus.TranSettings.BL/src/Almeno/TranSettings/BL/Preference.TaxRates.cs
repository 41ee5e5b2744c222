/*
 * Adds to Preference one private step that fills mCore_TaxRate with a fixed set of default rows
 * for one VAT country. It first turns the country enum into a master id by looking up a code in
 * mCore_Country. It then inserts either the Nepal statement or the two Gulf statements, with that
 * id formatted into every row and iAffectDate left empty. Next it reads iAccountingDate for the
 * given year from tCore_Company_Details and writes it into every row whose iAffectDate is still
 * null. Only for Saudi Arabia does a last stage follow: it either raises the 5% rows to 15% or
 * copies the set under a fixed date, and then appends four rows that already carry the accounting
 * date.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using Focus.DatabaseFactory;
using Focus.DataLayer;
using Focus.TranSettings.DataStructs;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;


namespace Focus.TranSettings.BL
{
    public partial class Preference:FBase,IPreference
    {
        /// <summary>
        /// This method seeds the default VAT rate rows for one country and dates them with the
        /// accounting date of iYearId. Apart from the Saudi threshold copy, nothing checks for
        /// existing rows, so calling it twice for the same company inserts the same rows again. All
        /// statements run through objDB in the order written.
        /// </summary>
        private void InsertTaxRates(Database objDB,VATCountries cnt,int iYearId)
        {
            // iCountryId is formatted into the last column of every inserted row, and it is also
            // the filter of both Saudi steps at the end. The inserts and the later update or copy
            // act on the same rows only because this one variable feeds them all. When it stays 0,
            // the Saudi update and copy select the rows stored with country 0.
            int iCountryId=0;

            // Any country value without a case here leaves iCountryId at 0. Such a value still
            // reaches the Gulf branch below, because only Nepal is treated differently.
            switch(cnt)
            {
                // Each case below issues one scalar query and keeps the first column of the first
                // row returned. If several country rows shared a code, whichever the server
                // returned first would be used. All lookups run before any insert, and nothing
                // here catches exceptions, so a failing query stops the method before any rate row
                // is written.
                case VATCountries.Bahrain:
                    // When no country row has the code, ExecuteScalar returns null,
                    // Convert.ToInt32 turns it into 0, and the rows are then inserted with country
                    // 0.
                    iCountryId=Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text,"select iMasterId from mCore_Country where sCode = 'BHR'"));
                    break;
                // Oman takes the same single-lookup path as Bahrain. Its rows go through both Gulf
                // statements with iType 0, and since it is not Saudi Arabia they are only dated,
                // never raised or copied.
                case VATCountries.Oman:
                    iCountryId=Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text,"select iMasterId from mCore_Country where sCode = 'OMN'"));
                    break;
                // Saudi Arabia differs from the other Gulf values in more than its lookup code.
                // The same enum check fills the second Gulf statement's extra argument with 15
                // instead of 2, and it selects the final rate step and the four closing rows.
                case VATCountries.Saudi:
                    iCountryId=Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text,"select iMasterId from mCore_Country where sCode = 'SAU'"));
                    break;
                case VATCountries.UAE:
                    // ARE is tried first, so when a table holds both codes the ARE row's id is
                    // used and the UAE query never runs.
                    iCountryId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iMasterId from mCore_Country where sCode = 'ARE'"));
                    // Some country tables hold the ARE code and others the UAE code. The second
                    // lookup runs only when the first finds no row, because Convert.ToInt32 turns
                    // the null from ExecuteScalar into 0. If neither code exists, the rows are
                    // inserted with country 0.
                    if(iCountryId==0)
                        iCountryId=Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text,"select iMasterId from mCore_Country where sCode = 'UAE'"));
                    break;
                // Nepal's id goes into the Nepal statement only. After the switch the branch is
                // chosen by cnt, not by the id, so Nepal never reaches the Gulf statements or the
                // Saudi steps, whatever its lookup returned.
                case VATCountries.Nepal:
                    // NPL is looked up like the Gulf codes. With no match, the Nepal rows are
                    // written with country 0 and are still dated by the update further down.
                    iCountryId = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, "select iMasterId from mCore_Country where sCode = 'NPL'"));
                    break;
            }

            // Nepal uses its own jurisdiction (54) and places 62 to 82 and 28, a 13% rate, and
            // iType values 1 and 2. Every row in the first two Gulf inserts uses iType 0. For
            // iType 2, codes 18 and 13 carry the 13% rate that code 1 carries for iType 1.
            if (cnt == VATCountries.Nepal)
            {
                // {0} is the only placeholder, so string.Format puts the same country id into all
                // 126 rows, and the text has no literal braces that would need escaping. Each
                // iType block holds 63 rows, 21 per tax code. The first and third codes get one
                // row for each place from 62 to 82, and the middle code (2 for iType 1, 13 for
                // iType 2) gets 21 rows, all at place 28. The 126 rows stay well inside SQL
                // Server's limit of 1000 row values in one VALUES list.
                string strSQL = string.Format(@"insert into mCore_TaxRate (iTaxCode, iTaxCat, iJuris, iPlaceSupply, fPerc, iType, iCountryId) values
                            (1,	0,	54	,	62	,13,1, {0}),
                            (1,	0,	54	,	63	,13,1, {0}),
                            (1,	0,	54	,	64	,13,1, {0}),
                            (1,	0,	54	,	65	,13,1, {0}),
                            (1,	0,	54	,	66	,13,1, {0}),
                            (1,	0,	54	,	67	,13,1, {0}),
                            (1,	0,	54	,	68	,13,1, {0}),
                            (1,	0,	54	,	69	,13,1, {0}),
                            (1,	0,	54	,	70	,13,1, {0}),
                            (1,	0,	54	,	71	,13,1, {0}),
                           
                            (1,	0,	54	,	72	,13,1, {0}),
                            (1,	0,	54	,	73	,13,1, {0}),
                            (1,	0,	54	,	74	,13,1, {0}),
                            (1,	0,	54	,	75	,13,1, {0}),
                            (1,	0,	54	,	76	,13,1, {0}),
                            (1,	0,	54	,	77	,13,1, {0}),
                            (1,	0,	54	,	78	,13,1, {0}),
                            (1,	0,	54	,	79	,13,1, {0}),
                            (1,	0,	54	,	80	,13,1, {0}),
                            (1,	0,	54	,	81	,13,1, {0}),
                            
                            (1,	0,	54	,	82	,13,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),

                            (2,	1,	54	,	28	,0,1, {0}),
                            (2,	1,	54	,	28	,0,1, {0}),
                            (3,	2,	54	,	62	,0,1, {0}),
                            (3,	2,	54	,	63	,0,1, {0}),
                            (3,	2,	54	,	64	,0,1, {0}),
                            (3,	2,	54	,	65	,0,1, {0}),
                            (3,	2,	54	,	66	,0,1, {0}),
                            (3,	2,	54	,	67	,0,1, {0}),
                            (3,	2,	54	,	68	,0,1, {0}),
                            (3,	2,	54	,	69	,0,1, {0}),
                            
                            (3,	2,	54	,	70	,0,1, {0}),
                            (3,	2,	54	,	71	,0,1, {0}),
                            (3,	2,	54	,	72	,0,1, {0}),
                            (3,	2,	54	,	73	,0,1, {0}),
                            (3,	2,	54	,	74	,0,1, {0}),
                            (3,	2,	54	,	75	,0,1, {0}),
                            (3,	2,	54	,	76	,0,1, {0}),
                            (3,	2,	54	,	77	,0,1, {0}),
                            (3,	2,	54	,	78	,0,1, {0}),
                            (3,	2,	54	,	79	,0,1, {0}),
                            
                            (3,	2,	54	,	80	,0,1, {0}),
                            (3,	2,	54	,	81	,0,1, {0}),
                            (3,	2,	54	,	82	,0,1, {0}),




                            (18,	0,	54	,	62	,13,2, {0}),
                            (18,	0,	54	,	63	,13,2, {0}),
                            (18,	0,	54	,	64	,13,2, {0}),
                            (18,	0,	54	,	65	,13,2, {0}),
                            (18,	0,	54	,	66	,13,2, {0}),
                            (18,	0,	54	,	67	,13,2, {0}),
                            (18,	0,	54	,	68	,13,2, {0}),
                            (18,	0,	54	,	69	,13,2, {0}),
                            (18,	0,	54	,	70	,13,2, {0}),
                            (18,	0,	54	,	71	,13,2, {0}),
                           
                            (18,	0,	54	,	72	,13,2, {0}),
                            (18,	0,	54	,	73	,13,2, {0}),
                            (18,	0,	54	,	74	,13,2, {0}),
                            (18,	0,	54	,	75	,13,2, {0}),
                            (18,	0,	54	,	76	,13,2, {0}),
                            (18,	0,	54	,	77	,13,2, {0}),
                            (18,	0,	54	,	78	,13,2, {0}),
                            (18,	0,	54	,	79	,13,2, {0}),
                            (18,	0,	54	,	80	,13,2, {0}),
                            (18,	0,	54	,	81	,13,2, {0}),
                            
                            (18,	0,	54	,	82	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),

                            (13,	0,	54	,	28	,13,2, {0}),
                            (13,	0,	54	,	28	,13,2, {0}),
                            (3,	2,	54	,	62	,0,2, {0}),
                            (3,	2,	54	,	63	,0,2, {0}),
                            (3,	2,	54	,	64	,0,2, {0}),
                            (3,	2,	54	,	65	,0,2, {0}),
                            (3,	2,	54	,	66	,0,2, {0}),
                            (3,	2,	54	,	67	,0,2, {0}),
                            (3,	2,	54	,	68	,0,2, {0}),
                            (3,	2,	54	,	69	,0,2, {0}),
                            
                            (3,	2,	54	,	70	,0,2, {0}),
                            (3,	2,	54	,	71	,0,2, {0}),
                            (3,	2,	54	,	72	,0,2, {0}),
                            (3,	2,	54	,	73	,0,2, {0}),
                            (3,	2,	54	,	74	,0,2, {0}),
                            (3,	2,	54	,	75	,0,2, {0}),
                            (3,	2,	54	,	76	,0,2, {0}),
                            (3,	2,	54	,	77	,0,2, {0}),
                            (3,	2,	54	,	78	,0,2, {0}),
                            (3,	2,	54	,	79	,0,2, {0}),
                            
                            (3,	2,	54	,	80	,0,2, {0}),
                            (3,	2,	54	,	81	,0,2, {0}),
                            (3,	2,	54	,	82	,0,2, {0})", iCountryId);
                // The Nepal set is a single statement, and its rows are written only after every
                // row value above has been formatted with iCountryId.
                objDB.ExecuteNonQuery(CommandType.Text, strSQL);
            }       
            else
            {      
                // This is the Gulf grid for jurisdictions 3, 1, 2, 7, 5, 4, 6 and 31. Code 1
                // charges 5% on each of these with places 3, 1, 2, 7, 5, 4 and 6, which is 8 × 7 =
                // 56 rows. Codes 2 and 3 repeat the grid at 0% under categories 1 and 2, and also
                // cover places 30, 28 and 32. Code 4 is 0% at place 30 only.
                string strSQL = string.Format(@"insert into mCore_TaxRate (iTaxCode, iTaxCat, iJuris, iPlaceSupply, fPerc, iType, iCountryId) values
                            (1,	0,	3	,	3	,5,0, {0}),
                            (1,	0,	3	,	1	,5,0, {0}),
                            (1,	0,	3	,	2	,5,0, {0}),
                            (1,	0,	3	,	7	,5,0, {0}),
                            (1,	0,	3	,	5	,5,0, {0}),
                            (1,	0,	3	,	4	,5,0, {0}),
                            (1,	0,	3	,	6	,5,0, {0}),
                            (1,	0,	1	,	3	,5,0, {0}),
                            (1,	0,	1	,	1	,5,0, {0}),
                            (1,	0,	1	,	2	,5,0, {0}),
                            (1,	0,	1	,	7	,5,0, {0}),
                            (1,	0,	1	,	5	,5,0, {0}),
                            (1,	0,	1	,	4	,5,0, {0}),
                            (1,	0,	1	,	6	,5,0, {0}),
                            (1,	0,	2	,	3	,5,0, {0}),
                            (1,	0,	2	,	1	,5,0, {0}),
                            (1,	0,	2	,	2	,5,0, {0}),
                            (1,	0,	2	,	7	,5,0, {0}),
                            (1,	0,	2	,	5	,5,0, {0}),
                            (1,	0,	2	,	4	,5,0, {0}),
                            (1,	0,	2	,	6	,5,0, {0}),
                            (1,	0,	7	,	3	,5,0, {0}),
                            (1,	0,	7	,	1	,5,0, {0}),
                            (1,	0,	7	,	2	,5,0, {0}),
                            (1,	0,	7	,	7	,5,0, {0}),
                            (1,	0,	7	,	5	,5,0, {0}),
                            (1,	0,	7	,	4	,5,0, {0}),
                            (1,	0,	7	,	6	,5,0, {0}),
                            (1,	0,	5	,	3	,5,0, {0}),
                            (1,	0,	5	,	1	,5,0, {0}),
                            (1,	0,	5	,	2	,5,0, {0}),
                            (1,	0,	5	,	7	,5,0, {0}),
                            (1,	0,	5	,	5	,5,0, {0}),
                            (1,	0,	5	,	4	,5,0, {0}),
                            (1,	0,	5	,	6	,5,0, {0}),
                            (1,	0,	4	,	3	,5,0, {0}),
                            (1,	0,	4	,	1	,5,0, {0}),
                            (1,	0,	4	,	2	,5,0, {0}),
                            (1,	0,	4	,	7	,5,0, {0}),
                            (1,	0,	4	,	5	,5,0, {0}),
                            (1,	0,	4	,	4	,5,0, {0}),
                            (1,	0,	4	,	6	,5,0, {0}),
                            (1,	0,	6	,	3	,5,0, {0}),
                            (1,	0,	6	,	1	,5,0, {0}),
                            (1,	0,	6	,	2	,5,0, {0}),
                            (1,	0,	6	,	7	,5,0, {0}),
                            (1,	0,	6	,	5	,5,0, {0}),
                            (1,	0,	6	,	4	,5,0, {0}),
                            (1,	0,	6	,	6	,5,0, {0}),
                            (1,	0,	31	,	3	,5,0, {0}),
                            (1,	0,	31	,	1	,5,0, {0}),
                            (1,	0,	31	,	2	,5,0, {0}),
                            (1,	0,	31	,	7	,5,0, {0}),
                            (1,	0,	31	,	5	,5,0, {0}),
                            (1,	0,	31	,	4	,5,0, {0}),
                            (1,	0,	31	,	6	,5,0, {0}),
                            (2,	1,	3	,	3	,0,0, {0}),
                            (2,	1,	3	,	1	,0,0, {0}),
                            (2,	1,	3	,	2	,0,0, {0}),
                            (2,	1,	3	,	7	,0,0, {0}),
                            (2,	1,	3	,	5	,0,0, {0}),
                            (2,	1,	3	,	4	,0,0, {0}),
                            (2,	1,	3	,	6	,0,0, {0}),
                            (2,	1,	1	,	3	,0,0, {0}),
                            (2,	1,	1	,	1	,0,0, {0}),
                            (2,	1,	1	,	2	,0,0, {0}),
                            (2,	1,	1	,	7	,0,0, {0}),
                            (2,	1,	1	,	5	,0,0, {0}),
                            (2,	1,	1	,	4	,0,0, {0}),
                            (2,	1,	1	,	6	,0,0, {0}),
                            (2,	1,	2	,	3	,0,0, {0}),
                            (2,	1,	2	,	1	,0,0, {0}),
                            (2,	1,	2	,	2	,0,0, {0}),
                            (2,	1,	2	,	7	,0,0, {0}),
                            (2,	1,	2	,	5	,0,0, {0}),
                            (2,	1,	2	,	4	,0,0, {0}),
                            (2,	1,	2	,	6	,0,0, {0}),
                            (2,	1,	7	,	3	,0,0, {0}),
                            (2,	1,	7	,	1	,0,0, {0}),
                            (2,	1,	7	,	2	,0,0, {0}),
                            (2,	1,	7	,	7	,0,0, {0}),
                            (2,	1,	7	,	5	,0,0, {0}),
                            (2,	1,	7	,	4	,0,0, {0}),
                            (2,	1,	7	,	6	,0,0, {0}),
                            (2,	1,	5	,	3	,0,0, {0}),
                            (2,	1,	5	,	1	,0,0, {0}),
                            (2,	1,	5	,	2	,0,0, {0}),
                            (2,	1,	5	,	7	,0,0, {0}),
                            (2,	1,	5	,	5	,0,0, {0}),
                            (2,	1,	5	,	4	,0,0, {0}),
                            (2,	1,	5	,	6	,0,0, {0}),
                            (2,	1,	4	,	3	,0,0, {0}),
                            (2,	1,	4	,	1	,0,0, {0}),
                            (2,	1,	4	,	2	,0,0, {0}),
                            (2,	1,	4	,	7	,0,0, {0}),
                            (2,	1,	4	,	5	,0,0, {0}),
                            (2,	1,	4	,	4	,0,0, {0}),
                            (2,	1,	4	,	6	,0,0, {0}),
                            (2,	1,	6	,	3	,0,0, {0}),
                            (2,	1,	6	,	1	,0,0, {0}),
                            (2,	1,	6	,	2	,0,0, {0}),
                            (2,	1,	6	,	7	,0,0, {0}),
                            (2,	1,	6	,	5	,0,0, {0}),
                            (2,	1,	6	,	4	,0,0, {0}),
                            (2,	1,	6	,	6	,0,0, {0}),
                            (2,	1,	31	,	3	,0,0, {0}),
                            (2,	1,	31	,	1	,0,0, {0}),
                            (2,	1,	31	,	2	,0,0, {0}),
                            (2,	1,	31	,	7	,0,0, {0}),
                            (2,	1,	31	,	5	,0,0, {0}),
                            (2,	1,	31	,	4	,0,0, {0}),
                            (2,	1,	31	,	6	,0,0, {0}),
                            (2,	1,	3	,	30	,0,0, {0}),
                            (2,	1,	1	,	30	,0,0, {0}),
                            (2,	1,	2	,	30	,0,0, {0}),
                            (2,	1,	7	,	30	,0,0, {0}),
                            (2,	1,	5	,	30	,0,0, {0}),
                            (2,	1,	4	,	30	,0,0, {0}),
                            (2,	1,	6	,	30	,0,0, {0}),
                            (2,	1,	31	,	30	,0,0, {0}),
                            (2,	1,	31	,	28	,0,0, {0}),
                            (2,	1,	3	,	28	,0,0, {0}),
                            (2,	1,	1	,	28	,0,0, {0}),
                            (2,	1,	2	,	28	,0,0, {0}),
                            (2,	1,	7	,	28	,0,0, {0}),
                            (2,	1,	5	,	28	,0,0, {0}),
                            (2,	1,	4	,	28	,0,0, {0}),
                            (2,	1,	6	,	28	,0,0, {0}),
                            (2,	0,	3	,	28	,0,0, {0}),
                            (2,	0,	1	,	28	,0,0, {0}),
                            (2,	0,	2	,	28	,0,0, {0}),
                            (2,	0,	7	,	28	,0,0, {0}),
                            (2,	0,	5	,	28	,0,0, {0}),
                            (2,	0,	4	,	28	,0,0, {0}),
                            (2,	0,	6	,	28	,0,0, {0}),
                            (2,	0,	3	,	32	,0,0, {0}),
                            (2,	0,	1	,	32	,0,0, {0}),
                            (2,	0,	2	,	32	,0,0, {0}),
                            (2,	0,	7	,	32	,0,0, {0}),
                            (2,	0,	5	,	32	,0,0, {0}),
                            (2,	0,	4	,	32	,0,0, {0}),
                            (2,	0,	6	,	32	,0,0, {0}),
                            (2,	1,	3	,	32	,0,0, {0}),
                            (2,	1,	1	,	32	,0,0, {0}),
                            (2,	1,	2	,	32	,0,0, {0}),
                            (2,	1,	7	,	32	,0,0, {0}),
                            (2,	1,	5	,	32	,0,0, {0}),
                            (2,	1,	4	,	32	,0,0, {0}),
                            (2,	1,	6	,	32	,0,0, {0}),
                            (3,	2,	3	,	3	,0,0, {0}),
                            (3,	2,	3	,	1	,0,0, {0}),
                            (3,	2,	3	,	2	,0,0, {0}),
                            (3,	2,	3	,	7	,0,0, {0}),
                            (3,	2,	3	,	5	,0,0, {0}),
                            (3,	2,	3	,	4	,0,0, {0}),
                            (3,	2,	3	,	6	,0,0, {0}),
                            (3,	2,	1	,	3	,0,0, {0}),
                            (3,	2,	1	,	1	,0,0, {0}),
                            (3,	2,	1	,	2	,0,0, {0}),
                            (3,	2,	1	,	7	,0,0, {0}),
                            (3,	2,	1	,	5	,0,0, {0}),
                            (3,	2,	1	,	4	,0,0, {0}),
                            (3,	2,	1	,	6	,0,0, {0}),
                            (3,	2,	2	,	3	,0,0, {0}),
                            (3,	2,	2	,	1	,0,0, {0}),
                            (3,	2,	2	,	2	,0,0, {0}),
                            (3,	2,	2	,	7	,0,0, {0}),
                            (3,	2,	2	,	5	,0,0, {0}),
                            (3,	2,	2	,	4	,0,0, {0}),
                            (3,	2,	2	,	6	,0,0, {0}),
                            (3,	2,	7	,	3	,0,0, {0}),
                            (3,	2,	7	,	1	,0,0, {0}),
                            (3,	2,	7	,	2	,0,0, {0}),
                            (3,	2,	7	,	7	,0,0, {0}),
                            (3,	2,	7	,	5	,0,0, {0}),
                            (3,	2,	7	,	4	,0,0, {0}),
                            (3,	2,	7	,	6	,0,0, {0}),
                            (3,	2,	5	,	3	,0,0, {0}),
                            (3,	2,	5	,	1	,0,0, {0}),
                            (3,	2,	5	,	2	,0,0, {0}),
                            (3,	2,	5	,	7	,0,0, {0}),
                            (3,	2,	5	,	5	,0,0, {0}),
                            (3,	2,	5	,	4	,0,0, {0}),
                            (3,	2,	5	,	6	,0,0, {0}),
                            (3,	2,	4	,	3	,0,0, {0}),
                            (3,	2,	4	,	1	,0,0, {0}),
                            (3,	2,	4	,	2	,0,0, {0}),
                            (3,	2,	4	,	7	,0,0, {0}),
                            (3,	2,	4	,	5	,0,0, {0}),
                            (3,	2,	4	,	4	,0,0, {0}),
                            (3,	2,	4	,	6	,0,0, {0}),
                            (3,	2,	6	,	3	,0,0, {0}),
                            (3,	2,	6	,	1	,0,0, {0}),
                            (3,	2,	6	,	2	,0,0, {0}),
                            (3,	2,	6	,	7	,0,0, {0}),
                            (3,	2,	6	,	5	,0,0, {0}),
                            (3,	2,	6	,	4	,0,0, {0}),
                            (3,	2,	6	,	6	,0,0, {0}),
                            (3,	2,	3	,	30	,0,0, {0}),
                            (3,	2,	1	,	30	,0,0, {0}),
                            (3,	2,	2	,	30	,0,0, {0}),
                            (3,	2,	7	,	30	,0,0, {0}),
                            (3,	2,	5	,	30	,0,0, {0}),
                            (3,	2,	4	,	30	,0,0, {0}),
                            (3,	2,	6	,	30	,0,0, {0}),
                            (3,	2,	31	,	30	,0,0, {0}),
                            (3,	2,	3	,	28	,0,0, {0}),
                            (3,	2,	1	,	28	,0,0, {0}),
                            (3,	2,	2	,	28	,0,0, {0}),
                            (3,	2,	7	,	28	,0,0, {0}),
                            (3,	2,	5	,	28	,0,0, {0}),
                            (3,	2,	4	,	28	,0,0, {0}),
                            (3,	2,	6	,	28	,0,0, {0}),
                            (3,	2,	31	,	28	,0,0, {0}),
                            (3,	2,	3	,	32	,0,0, {0}),
                            (3,	2,	1	,	32	,0,0, {0}),
                            (3,	2,	2	,	32	,0,0, {0}),
                            (3,	2,	7	,	32	,0,0, {0}),
                            (3,	2,	5	,	32	,0,0, {0}),
                            (3,	2,	4	,	32	,0,0, {0}),
                            (3,	2,	6	,	32	,0,0, {0}),
                            (4,	0,	3	,	30	,0,0, {0}),
                            (4,	0,	1	,	30	,0,0, {0}),
                            (4,	0,	2	,	30	,0,0, {0}),
                            (4,	0,	7	,	30	,0,0, {0}),
                            (4,	0,	5	,	30	,0,0, {0}),
                            (4,	0,	4	,	30	,0,0, {0}),
                            (4,	0,	6	,	30	,0,0, {0}),
                            (4,	0,	31	,	30	,0,0, {0})", iCountryId);
                // The first Gulf statement holds 229 rows: 56 under code 1, 93 under code 2, 72
                // under code 3 and 8 under code 4. Code 3's grid covers only the seven
                // jurisdictions other than 31, which gives 49 rows, and 31 joins code 3 only at
                // places 30 and 28. None of these rows sets iAffectDate, so they wait for the
                // dating update below. If this statement throws, nothing after it runs, including
                // the second statement.
                objDB.ExecuteNonQuery(CommandType.Text, strSQL);

                // This second statement covers jurisdiction 33, which has its own places: 10, 29,
                // 33 to 39, 11, 9 and 40 at 5% under code 1. It also adds 0% rows from 33 to the
                // first grid's places. It is the only statement with a second format argument.
                strSQL = string.Format(@"insert into mCore_TaxRate (iTaxCode, iTaxCat, iJuris, iPlaceSupply, fPerc, iType, iCountryId) values
                            (1,	0,33,	10	,5,0, {0}),
                            (1,	0,33,	29	,5,0, {0}),
                            (1,	0,33,	33	,5,0, {0}),
                            (1,	0,33,	34	,5,0, {0}),
                            (1,	0,33,	11	,5,0, {0}),
                            (1,	0,33,	35	,5,0, {0}),
                            (1,	0,33,	36	,5,0, {0}),
                            (1,	0,33,	37	,5,0, {0}),
                            (1,	0,33,	9	,5,0, {0}),
                            (1,	0,33,	38	,5,0, {0}),
                            (1,	0,33,	39	,5,0, {0}),
                            (4,	0,33,	3	,0,0, {0}),
                            (4,	0,33,	1	,0,0, {0}),
                            (4,	0,33,	2	,0,0, {0}),
                            (4,	0,33,	7	,0,0, {0}),
                            (4,	0,33,	5	,0,0, {0}),
                            (4,	0,33,	4	,0,0, {0}),
                            (4,	0,33,	6	,0,0, {0}),
                            (4,	0,33,	31	,0,0, {0}),
                            (2,	1,33,	3	,0,0, {0}),
                            (2,	1,33,	1	,0,0, {0}),
                            (2,	1,33,	2	,0,0, {0}),
                            (2,	1,33,	7	,0,0, {0}),
                            (2,	1,33,	5	,0,0, {0}),
                            (2,	1,33,	4	,0,0, {0}),
                            (2,	1,33,	6	,0,0, {0}),
                            (2,	1,33,	10	,0,0, {0}),
                            (2,	1,33,	29	,0,0, {0}),
                            (2,	1,33,	33	,0,0, {0}),
                            (2,	1,33,	34	,0,0, {0}),
                            (2,	1,33,	11	,0,0, {0}),
                            (2,	1,33,	35	,0,0, {0}),
                            (2,	1,33,	36	,0,0, {0}),
                            (2,	1,33,	37	,0,0, {0}),
                            (2,	1,33,	9	,0,0, {0}),
                            (2,	1,33,	38	,0,0, {0}),
                            (2,	1,33,	39	,0,0, {0}),
                            (2,	1,33,	28	,0,0, {0}),
                            ({1},	0,33,	28	,0,0, {0}),
                            (2,	0,33,	32	,0,0, {0}),
                            (2,	1,33,	32	,0,0, {0}),
                            (3,	2,33,	10	,0,0, {0}),
                            (3,	2,33,	29	,0,0, {0}),
                            (3,	2,33,	33	,0,0, {0}),
                            (3,	2,33,	34	,0,0, {0}),
                            (3,	2,33,	11	,0,0, {0}),
                            (3,	2,33,	35	,0,0, {0}),
                            (3,	2,33,	36	,0,0, {0}),
                            (3,	2,33,	37	,0,0, {0}),
                            (3,	2,33,	9	,0,0, {0}),
                            (3,	2,33,	38	,0,0, {0}),
                            (3,	2,33,	39	,0,0, {0}),
                            (3,	2,33,	28	,0,0, {0}),
                            (3,	2,33,	32	,0,0, {0}),
                            (3,	2,33,	3	,0,0, {0}),
                            (3,	2,33,	1	,0,0, {0}),
                            (3,	2,33,	2	,0,0, {0}),
                            (3,	2,33,	7	,0,0, {0}),
                            (3,	2,33,	5	,0,0, {0}),
                            (3,	2,33,	4	,0,0, {0}),
                            (1,	0,33,	40	,5,0, {0}),
                            (2,	1,33,	40	,0,0, {0}),
                            (3,	2,33,	40	,0,0, {0})", iCountryId, cnt==VATCountries.Saudi?15:2);
                // The second statement adds 63 rows, all under jurisdiction 33. Its second
                // argument fills the tax code of the category 0 row at place 28. For Saudi Arabia
                // that row becomes (15, 0, 33, 28, 0, 0, id), and for every other Gulf country it
                // becomes (2, 0, 33, 28, 0, 0, id). Its rate is 0, so the later Saudi update,
                // which touches only 5% rows, leaves it at 0, and the threshold copy also writes 0
                // for it.
                objDB.ExecuteNonQuery(CommandType.Text, strSQL);
            }
            
            
            // The ReadUnCommitted hint lets this read go ahead without waiting on other sessions'
            // locks, and it can return uncommitted values. If no row matches iYearId,
            // ExecuteScalar returns null and Convert.ToInt32 gives 0. Every rate then gets affect
            // date 0, and Saudi Arabia falls into the earlier-year branch.
            int iDate = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format("select iAccountingDate from tCore_Company_Details with (ReadUnCommitted) where iYearId = {0}",iYearId)));
            
            // This stamps iAffectDate on the rows that have none yet, the rows added above. It has
            // to run after all the inserts so they get the date, and before the Saudi step. Rows
            // dated earlier, such as the threshold-dated Saudi copy of an earlier call, keep their
            // date. The last insert comes after it, so that insert supplies iAffectDate itself.
            objDB.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE mCore_TaxRate set iAffectDate = {0} where iAffectDate is null",iDate));
            // Only Saudi Arabia gets the rate increase and the extra zero-rated rows. Other
            // countries keep the single set dated iDate.
            if (cnt == VATCountries.Saudi)
            {
                // 132384513 is compared with iDate, so it is on the same scale as iAccountingDate.
                // Years on or after it get only the 15% rate. Earlier years keep 5% and get a
                // dated successor set.
                if (iDate >= 132384513)
                {
                    // Here the rates are raised in place, and only for this country. No 5% row is
                    // left for it, and no second dated set is created.
                    objDB.ExecuteNonQuery(CommandType.Text, string.Format("UPDATE mCore_TaxRate set fPerc = 15 WHERE fPerc = 5 and iCountryId = {0}",iCountryId));
                }
                else
                {
                    // The year starts before the threshold, so the current rows stay as they are.
                    // A second set dated at the threshold is added, copying every row of this country
                    // with 5 changed to 15 and any other rate changed to 0. For example,
                    // (1,0,33,10,5) gains a twin (1,0,33,10,15). If any row already carries that
                    // date, nothing is copied, so this step adds the set only once.
                    DbCommand objCopyCmd = objDB.GetSqlStringCommand(@"if not exists (select top 1 * from mCore_TaxRate where iAffectDate = 132384513)
				                    insert into mCore_TaxRate (iTaxCode, iTaxCat, iJuris, iPlaceSupply, fPerc, iType, iAffectDate, iCountryId)
				                    select iTaxCode, iTaxCat, iJuris, iPlaceSupply, case when fPerc = 5 then 15 else 0 end, iType, 132384513, iCountryId from mCore_TaxRate where iCountryId = @iCountryId");
                    // Only the country id is passed as a parameter. The threshold value sits in
                    // the SQL text, both in the guard and as the copied iAffectDate. The guard
                    // looks for that date across all countries, while the select filters by
                    // country alone, so it copies every row of this country whatever its
                    // iAffectDate. For example, the zero-rated (2, 1, 3, 3, 0) row gains a twin
                    // (2, 1, 3, 3, 0) at the threshold date, because any rate other than 5 becomes
                    // 0.
                    objDB.AddInParameter(objCopyCmd, "@iCountryId", DbType.Int32, iCountryId);
                    // The guard and the insert go to the server as one batch in this single
                    // command. It runs after the dating update, so the copies keep the threshold
                    // value instead of iDate, and the original rows they were copied from have
                    // already been stamped with iDate.
                    objDB.ExecuteNonQuery(objCopyCmd);
                }

                // These four zero-rated rows with code 4 and iType 1 go in after the date stamping
                // update, so they carry iDate explicitly. They are added after the Saudi rate step
                // and its copy, so they get neither the 5-to-15 change nor a threshold-dated twin.
                // In the earlier-year branch they exist only at iDate.
                objDB.ExecuteNonQuery(CommandType.Text, string.Format(@"insert into mCore_TaxRate (iTaxCode, iTaxCat, iJuris, iPlaceSupply, fPerc, iType, iAffectDate, iCountryId) values
                            (4,	0,33,	16	,0,1, {0}, {1}),
                            (4,	0,33,	17	,0,1, {2}, {3}),
                            (4,	0,33,	14	,0,1, {4}, {5}),
                            (4,	0,33,	15	,0,1, {6}, {7})",iDate,iCountryId,iDate,iCountryId,iDate,iCountryId,iDate,iCountryId));
            }

        }
    }
}
