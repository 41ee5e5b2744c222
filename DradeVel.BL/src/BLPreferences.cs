/*
 * Supplies a fixed table of country names, country codes and two-letter ISO alpha-2 codes, packed
 * into an FCountryISO result for the caller. The single method builds two lists in memory on each
 * call: a full list and a short list of additions. It reads no database or settings while doing
 * so. It places the full list under both UpdateISOAlpha2 and AllCountries, and the additions under
 * Create. The short list repeats, as separate objects, the last ten entries of the full list.
 * Failures while building are written to a log file instead of being thrown, so the caller always
 * receives an object back.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.Conn;
using System.Transactions;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

using Focus.TranSettings.BL;
using DradeVel.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {


        /// <summary>
        /// Builds the result entirely from literals in the method body, so the returned data is the
        /// same on every call and does not vary with the argument. Each call allocates new
        /// ISOAlpha2 objects and new lists, so a caller can change the returned lists without
        /// affecting later calls. The method does not let exceptions escape from its own work:
        /// anything thrown inside the try block is logged, and the result is returned as far as it
        /// was filled. The only trace of such a failure is the log entry, so a caller that depends
        /// on a particular list should check that it is set.
        /// </summary>
        public FCountryISO GetCountryISOAlpha2Codes(int iCompId)
        {
            // Created before the try block so that the return statement has an object to hand back
            // even when building the lists fails. For any property the try block never reached,
            // the caller sees whatever value FCountryISO's constructor gave it. Moving this line
            // inside the try block would stop the method from compiling, because objFISO would not
            // be definitely assigned at the return.
            FCountryISO objFISO = new FCountryISO();

            // Everything that can fail sits inside this block: constructing the ISOAlpha2 objects,
            // building both lists and calling the three property setters on objFISO. An exception
            // from any of them skips every remaining step of the block. For example, if the
            // chained UpdateISOAlpha2 and AllCountries assignment threw, the additions list would
            // never be built and Create would never be assigned. The method would then log the
            // message and still return normally, with no exception reaching the caller.
            try
            {
                #region UpdateISOAlpha2Codes

                // Full table, mostly in alphabetical order by Name, with ten entries from "Aland
                // Islands" to "United States Minor Outlying Islands" appended at the end. Code is
                // usually three letters, such as "AFG", but some entries repeat the name text
                // instead, such as "Jersey" or "South Korea". Several territories appear more than
                // once with the same alpha-2 code: "Cuba (CUB)" with Code "CUB" and "Cuba" with
                // Code "Cuba" both carry "CU", and "FK" appears on three entries. Names repeat as
                // well, such as two "Bhutan" entries. Building a Dictionary or calling
                // ToDictionary keyed by Name or ISOAlpha2Code therefore throws ArgumentException
                // on these repeats.
                List<ISOAlpha2> lstISOAlpha2Codes = new List<ISOAlpha2>{

                new ISOAlpha2(){ Name= "Afghanistan" , Code = "AFG", ISOAlpha2Code="AF"},
                new ISOAlpha2(){ Name="Albania" , Code = "ALB", ISOAlpha2Code="AL"},
                new ISOAlpha2(){ Name="Algeria" , Code = "DZA", ISOAlpha2Code="DZ"},
                new ISOAlpha2(){ Name="American Samoa" , Code = "ASM", ISOAlpha2Code="AS"},
                new ISOAlpha2(){ Name="Andorra" , Code = "AND", ISOAlpha2Code="AD"},
                new ISOAlpha2(){ Name="Angola" , Code = "AGO", ISOAlpha2Code="AO"},
                new ISOAlpha2(){ Name="Anguilla" , Code = "AIA", ISOAlpha2Code="AI"},
                new ISOAlpha2(){ Name="Antigua and Barbuda" , Code = "ATG", ISOAlpha2Code="AG"},
                new ISOAlpha2(){ Name="Argentina" , Code = "ARG", ISOAlpha2Code="AR"},
                new ISOAlpha2(){ Name="Armenia" , Code = "ARM", ISOAlpha2Code="AM"},
                new ISOAlpha2(){ Name="Aruba" , Code = "ABW", ISOAlpha2Code="AW"},
                new ISOAlpha2(){ Name="Australia" , Code = "AUS", ISOAlpha2Code="AU"},
                new ISOAlpha2(){ Name="Austria" , Code = "AUT", ISOAlpha2Code="AT"},
                new ISOAlpha2(){ Name="Azerbaijan" , Code = "AZE", ISOAlpha2Code="AZ"},
                new ISOAlpha2(){ Name="Bahamas" , Code = "BHS", ISOAlpha2Code="BS"},
                new ISOAlpha2(){ Name="Bahrain" , Code = "BHR", ISOAlpha2Code="BH"},
                new ISOAlpha2(){ Name="Bajan (Barbados)" , Code = "Bajan (Barbados)", ISOAlpha2Code="BB"},
                new ISOAlpha2(){ Name="Bangladesh" , Code = "BGD", ISOAlpha2Code="BD"},
                new ISOAlpha2(){ Name="Belarus" , Code = "BLR", ISOAlpha2Code="BY"},
                new ISOAlpha2(){ Name="Belgium" , Code = "BEL", ISOAlpha2Code="BE"},
                new ISOAlpha2(){ Name="Belize" , Code = "BLZ", ISOAlpha2Code="BZ"},
                new ISOAlpha2(){ Name="Benin" , Code = "BEN", ISOAlpha2Code="BJ"},
                new ISOAlpha2(){ Name="Bermuda" , Code = "BMU", ISOAlpha2Code="BM"},
                new ISOAlpha2(){ Name="Bhutan" , Code = "BTN", ISOAlpha2Code="BT"},
                new ISOAlpha2(){ Name="Bhutan" , Code = "Bhutan", ISOAlpha2Code="BT"},
                new ISOAlpha2(){ Name="Bolivia" , Code = "BOL", ISOAlpha2Code="BO"},
                new ISOAlpha2(){ Name="Bonaire" , Code = "Bonaire", ISOAlpha2Code="BQ"},
                new ISOAlpha2(){ Name="Bosnia and Herzegovina" , Code = "BIH", ISOAlpha2Code="BA"},
                new ISOAlpha2(){ Name="Botswana" , Code = "BWA", ISOAlpha2Code="BW"},
                new ISOAlpha2(){ Name="Brazil" , Code = "BRA", ISOAlpha2Code="BR"},
                new ISOAlpha2(){ Name="British Indian Ocean Territory (IOT)" , Code = "IOT", ISOAlpha2Code="IO"},
                new ISOAlpha2(){ Name="British Indian Ocean Territory" , Code = "British Indian Ocean Territory", ISOAlpha2Code="IO"},
                new ISOAlpha2(){ Name="British Virgin Islands" , Code = "British Virgin Islands", ISOAlpha2Code="VG"},
                new ISOAlpha2(){ Name="Brunei (BND)" , Code = "BRN", ISOAlpha2Code="BN"},
                new ISOAlpha2(){ Name="Brunei" , Code = "Brunei", ISOAlpha2Code="BN"},
                new ISOAlpha2(){ Name="Bulgaria" , Code = "BGR", ISOAlpha2Code="BG"},
                new ISOAlpha2(){ Name="Burkina Faso" , Code = "BFA", ISOAlpha2Code="BF"},
                new ISOAlpha2(){ Name="Burma (Myanmar)" , Code = "Burma (Myanmar)", ISOAlpha2Code="MM"},
                new ISOAlpha2(){ Name="Burundi" , Code = "BDI", ISOAlpha2Code="BI"},
                new ISOAlpha2(){ Name="Cambodia" , Code = "KHM", ISOAlpha2Code="KH"},
                new ISOAlpha2(){ Name="Cameroon" , Code = "CMR", ISOAlpha2Code="CM"},
                new ISOAlpha2(){ Name="Canada" , Code = "CAN", ISOAlpha2Code="CA"},
                new ISOAlpha2(){ Name="Cape Verde" , Code = "CPV", ISOAlpha2Code="CV"},
                new ISOAlpha2(){ Name="Cayman Islands" , Code = "CYM", ISOAlpha2Code="KY"},
                new ISOAlpha2(){ Name="Central African Republic" , Code = "CAF", ISOAlpha2Code="CF"},
                new ISOAlpha2(){ Name="Chad" , Code = "TCD", ISOAlpha2Code="TD"},
                new ISOAlpha2(){ Name="Chile" , Code = "CHL", ISOAlpha2Code="CL"},
                new ISOAlpha2(){ Name="China" , Code = "CHN", ISOAlpha2Code="CN"},
                new ISOAlpha2(){ Name="Christmas Island" , Code = "CXR", ISOAlpha2Code="CX"},
                new ISOAlpha2(){ Name="Cocos (Keeling) Islands" , Code = "CCK", ISOAlpha2Code="CC"},
                new ISOAlpha2(){ Name="Colombia" , Code = "COL", ISOAlpha2Code="CO"},
                new ISOAlpha2(){ Name="Comoros" , Code = "COM", ISOAlpha2Code="KM"},
                new ISOAlpha2(){ Name="Congo/Brazzaville" , Code = "COG", ISOAlpha2Code="CG"},
                new ISOAlpha2(){ Name="Cook Islands" , Code = "COK", ISOAlpha2Code="CK"},
                new ISOAlpha2(){ Name="Costa Rica" , Code = "CRI", ISOAlpha2Code="CR"},
                new ISOAlpha2(){ Name="Cote dIvoire" , Code = "CIV", ISOAlpha2Code="CI"},
                new ISOAlpha2(){ Name="Croatia" , Code = "HRV", ISOAlpha2Code="HR"},
                new ISOAlpha2(){ Name="Cuba (CUB)" , Code = "CUB", ISOAlpha2Code="CU"},
                new ISOAlpha2(){ Name="Cuba" , Code = "Cuba", ISOAlpha2Code="CU"},
                new ISOAlpha2(){ Name="Curaço" , Code = "Curaço", ISOAlpha2Code="CW"},
                new ISOAlpha2(){ Name="Cyprus" , Code = "CYP", ISOAlpha2Code="CY"},
                new ISOAlpha2(){ Name="Czech Republic" , Code = "CZE", ISOAlpha2Code="CZ"},
                new ISOAlpha2(){ Name="Denmark" , Code = "DNK", ISOAlpha2Code="DK"},
                new ISOAlpha2(){ Name="Djibouti" , Code = "DJI", ISOAlpha2Code="DJ"},
                new ISOAlpha2(){ Name="Dominica" , Code = "DMA", ISOAlpha2Code="DM"},
                new ISOAlpha2(){ Name="Dominican Republic" , Code = "DOM", ISOAlpha2Code="DO"},
                new ISOAlpha2(){ Name="Ecuador" , Code = "ECU", ISOAlpha2Code="EC"},
                new ISOAlpha2(){ Name="Egypt" , Code = "EGY", ISOAlpha2Code="EG"},
                new ISOAlpha2(){ Name="El Salvador" , Code = "SLV", ISOAlpha2Code="SV"},
                new ISOAlpha2(){ Name="El Salvador" , Code = "El Salvador", ISOAlpha2Code="SV"},
                new ISOAlpha2(){ Name="Equatorial Guinea" , Code = "GNQ", ISOAlpha2Code="GQ"},
                new ISOAlpha2(){ Name="Eritrea" , Code = "ERI", ISOAlpha2Code="ER"},
                new ISOAlpha2(){ Name="Estonia" , Code = "EST", ISOAlpha2Code="EE"},
                new ISOAlpha2(){ Name="Ethiopia" , Code = "ETH", ISOAlpha2Code="ET"},
                new ISOAlpha2(){ Name="Falkland Islands" , Code = "FLK", ISOAlpha2Code="FK"},
                new ISOAlpha2(){ Name="Faroe Islands" , Code = "FRO", ISOAlpha2Code="FO"},
                new ISOAlpha2(){ Name="Fiji" , Code = "FJI", ISOAlpha2Code="FJ"},
                new ISOAlpha2(){ Name="Finland" , Code = "FIN", ISOAlpha2Code="FI"},
                new ISOAlpha2(){ Name="France" , Code = "FRA", ISOAlpha2Code="FR"},
                new ISOAlpha2(){ Name="France (FXX)" , Code = "FXX", ISOAlpha2Code="FR"},
                new ISOAlpha2(){ Name="French Guiana" , Code = "GUF", ISOAlpha2Code="GF"},
                new ISOAlpha2(){ Name="French Polynesia" , Code = "PYF", ISOAlpha2Code="PF"},
                new ISOAlpha2(){ Name="French Southern and Antarctic Lands" , Code = "ATF", ISOAlpha2Code="TF"},
                new ISOAlpha2(){ Name="Gabon" , Code = "GAB", ISOAlpha2Code="GA"},
                new ISOAlpha2(){ Name="Gambia" , Code = "GMB", ISOAlpha2Code="GM"},
                new ISOAlpha2(){ Name="Georgia" , Code = "GEO", ISOAlpha2Code="GE"},
                new ISOAlpha2(){ Name="Germany" , Code = "DEU", ISOAlpha2Code="DE"},
                new ISOAlpha2(){ Name="Ghana" , Code = "GHA", ISOAlpha2Code="GH"},
                new ISOAlpha2(){ Name="Gibraltar" , Code = "GIB", ISOAlpha2Code="GI"},
                new ISOAlpha2(){ Name="Greece" , Code = "GRC", ISOAlpha2Code="GR"},
                new ISOAlpha2(){ Name="Greenland" , Code = "GRL", ISOAlpha2Code="GL"},
                new ISOAlpha2(){ Name="Grenada" , Code = "GRD", ISOAlpha2Code="GD"},
                new ISOAlpha2(){ Name="Guadeloupe" , Code = "GLP", ISOAlpha2Code="GP"},
                new ISOAlpha2(){ Name="Guam" , Code = "GUM", ISOAlpha2Code="GU"},
                new ISOAlpha2(){ Name="Guatemala" , Code = "GTM", ISOAlpha2Code="GT"},
                new ISOAlpha2(){ Name="Guernsey" , Code = "Guernsey", ISOAlpha2Code="GG"},
                new ISOAlpha2(){ Name="Guinea" , Code = "GIN", ISOAlpha2Code="GN"},
                new ISOAlpha2(){ Name="Guinea-Bissau" , Code = "GNB", ISOAlpha2Code="GW"},
                new ISOAlpha2(){ Name="Guyana" , Code = "GUY", ISOAlpha2Code="GY"},
                new ISOAlpha2(){ Name="Haiti" , Code = "HTI", ISOAlpha2Code="HT"},
                new ISOAlpha2(){ Name="Holy See (Vatican City)" , Code = "VAT", ISOAlpha2Code="VA"},
                new ISOAlpha2(){ Name="Honduras" , Code = "HND", ISOAlpha2Code="HN"},
                new ISOAlpha2(){ Name="Hong Kong" , Code = "HKG", ISOAlpha2Code="HK"},
                new ISOAlpha2(){ Name="Hungary" , Code = "HUN", ISOAlpha2Code="HU"},
                new ISOAlpha2(){ Name="Iceland" , Code = "ISL", ISOAlpha2Code="IS"},
                new ISOAlpha2(){ Name="India" , Code = "IND", ISOAlpha2Code="IN"},
                new ISOAlpha2(){ Name="Indonesia" , Code = "IDN", ISOAlpha2Code="ID"},
                new ISOAlpha2(){ Name="Iran" , Code = "IRN", ISOAlpha2Code="IR"},
                new ISOAlpha2(){ Name="Iraq" , Code = "IRQ", ISOAlpha2Code="IQ"},
                new ISOAlpha2(){ Name="Ireland (IRL)" , Code = "IRL", ISOAlpha2Code="IE"},
                new ISOAlpha2(){ Name="Ireland" , Code = "Ireland", ISOAlpha2Code="IE"},
                new ISOAlpha2(){ Name="Islas Malvinas (Falkland Islands)" , Code = "Islas Malvinas (Falkland Islands)", ISOAlpha2Code="FK"},
                new ISOAlpha2(){ Name="Isle of Man" , Code = "Isle of Man", ISOAlpha2Code="IM"},
                new ISOAlpha2(){ Name="Israel" , Code = "ISR", ISOAlpha2Code="IL"},
                new ISOAlpha2(){ Name="Italy" , Code = "ITA", ISOAlpha2Code="IT"},
                new ISOAlpha2(){ Name="Jamaica" , Code = "JAM", ISOAlpha2Code="JM"},
                new ISOAlpha2(){ Name="Japan" , Code = "JPN", ISOAlpha2Code="JP"},
                new ISOAlpha2(){ Name="Jersey" , Code = "Jersey", ISOAlpha2Code="JE"},
                new ISOAlpha2(){ Name="Jordan" , Code = "JOR", ISOAlpha2Code="JO"},
                new ISOAlpha2(){ Name="Kazakhstan" , Code = "KAZ", ISOAlpha2Code="KZ"},
                new ISOAlpha2(){ Name="Kenya" , Code = "KEN", ISOAlpha2Code="KE"},
                new ISOAlpha2(){ Name="Kiribati (KIR)" , Code = "KIR", ISOAlpha2Code="KI"},
                new ISOAlpha2(){ Name="Kiribati" , Code = "Kiribati", ISOAlpha2Code="KI"},
                new ISOAlpha2(){ Name="Kuwait" , Code = "KWT", ISOAlpha2Code="KW"},
                new ISOAlpha2(){ Name="Kyrgyzstan" , Code = "KGZ", ISOAlpha2Code="KG"},
                new ISOAlpha2(){ Name="Laos" , Code = "LAO", ISOAlpha2Code="LA"},
                new ISOAlpha2(){ Name="Latvia" , Code = "LVA", ISOAlpha2Code="LV"},
                new ISOAlpha2(){ Name="Lebanon" , Code = "LBN", ISOAlpha2Code="LB"},
                new ISOAlpha2(){ Name="Lesotho" , Code = "LSO", ISOAlpha2Code="LS"},
                new ISOAlpha2(){ Name="Liberia" , Code = "LBR", ISOAlpha2Code="LR"},
                new ISOAlpha2(){ Name="Libya" , Code = "LBY", ISOAlpha2Code="LY"},
                new ISOAlpha2(){ Name="Liechtenstein" , Code = "LIE", ISOAlpha2Code="LI"},
                new ISOAlpha2(){ Name="Lithuania" , Code = "LTU", ISOAlpha2Code="LT"},
                new ISOAlpha2(){ Name="Luxembourg" , Code = "LUX", ISOAlpha2Code="LU"},
                new ISOAlpha2(){ Name="Macau" , Code = "MAC", ISOAlpha2Code="MO"},
                new ISOAlpha2(){ Name="Republic of Macedonia" , Code = "MKD", ISOAlpha2Code="MK"},
                new ISOAlpha2(){ Name="Madagascar" , Code = "MDG", ISOAlpha2Code="MG"},
                new ISOAlpha2(){ Name="Malawi" , Code = "MWI", ISOAlpha2Code="MW"},
                new ISOAlpha2(){ Name="Malaysia" , Code = "MYS", ISOAlpha2Code="MY"},
                new ISOAlpha2(){ Name="Maldives" , Code = "MDV", ISOAlpha2Code="MV"},
                new ISOAlpha2(){ Name="Mali" , Code = "MLI", ISOAlpha2Code="ML"},
                new ISOAlpha2(){ Name="Malta" , Code = "MLT", ISOAlpha2Code="MT"},
                new ISOAlpha2(){ Name="Malvinas (Falkland Islands)" , Code = "Malvinas (Falkland Islands)", ISOAlpha2Code="FK"},
                new ISOAlpha2(){ Name="Marshall Islands" , Code = "MHL", ISOAlpha2Code="MH"},
                new ISOAlpha2(){ Name="Martinique" , Code = "MTQ", ISOAlpha2Code="MQ"},
                new ISOAlpha2(){ Name="Mauritania" , Code = "MRT", ISOAlpha2Code="MR"},
                new ISOAlpha2(){ Name="Mauritius" , Code = "MUS", ISOAlpha2Code="MU"},
                new ISOAlpha2(){ Name="Mayotte" , Code = "MYT", ISOAlpha2Code="YT"},
                new ISOAlpha2(){ Name="Mexico" , Code = "MEX", ISOAlpha2Code="MX"},
                new ISOAlpha2(){ Name="Micronesia" , Code = "FSM", ISOAlpha2Code="FM"},
                new ISOAlpha2(){ Name="Moldova" , Code = "MDA", ISOAlpha2Code="MD"},
                new ISOAlpha2(){ Name="Monaco" , Code = "MCO", ISOAlpha2Code="MC"},
                new ISOAlpha2(){ Name="Mongolia" , Code = "MNG", ISOAlpha2Code="MN"},
                new ISOAlpha2(){ Name="Montenegro" , Code = "MNE", ISOAlpha2Code="ME"},
                new ISOAlpha2(){ Name="Montserrat" , Code = "MSR", ISOAlpha2Code="MS"},
                new ISOAlpha2(){ Name="Morocco" , Code = "MAR", ISOAlpha2Code="MA"},
                new ISOAlpha2(){ Name="Mozambique" , Code = "MOZ", ISOAlpha2Code="MZ"},
                new ISOAlpha2(){ Name="Myanmar (Burma)" , Code = "MMR", ISOAlpha2Code="MM"},
                new ISOAlpha2(){ Name="Namibia" , Code = "NAM", ISOAlpha2Code="NA"},
                new ISOAlpha2(){ Name="Nauru" , Code = "NRU", ISOAlpha2Code="NR"},
                new ISOAlpha2(){ Name="Nepal" , Code = "NPL", ISOAlpha2Code="NP"},
                new ISOAlpha2(){ Name="Netherlands Antilles" , Code = "NLD", ISOAlpha2Code="NL"},
                new ISOAlpha2(){ Name="Netherlands" , Code = "ANT", ISOAlpha2Code="NL"},
                new ISOAlpha2(){ Name="New Caledonia" , Code = "NCL", ISOAlpha2Code="NC"},
                new ISOAlpha2(){ Name="New Zealand" , Code = "NZL", ISOAlpha2Code="NZ"},
                new ISOAlpha2(){ Name="Nicaragua" , Code = "NIC", ISOAlpha2Code="NI"},
                new ISOAlpha2(){ Name="Niger" , Code = "NER", ISOAlpha2Code="NE"},
                new ISOAlpha2(){ Name="Nigeria" , Code = "NGA", ISOAlpha2Code="NG"},
                new ISOAlpha2(){ Name="Niue" , Code = "NIU", ISOAlpha2Code="NU"},
                new ISOAlpha2(){ Name="Norfolk Island" , Code = "NFK", ISOAlpha2Code="NF"},
                new ISOAlpha2(){ Name="North Korea" , Code = "North Korea", ISOAlpha2Code="KP"},
                new ISOAlpha2(){ Name="Northern Mariana Islands" , Code = "MNP", ISOAlpha2Code="MP"},
                new ISOAlpha2(){ Name="Norway" , Code = "NOR", ISOAlpha2Code="NO"},
                new ISOAlpha2(){ Name="Oman" , Code = "OMN", ISOAlpha2Code="OM"},
                new ISOAlpha2(){ Name="Pakistan" , Code = "PAK", ISOAlpha2Code="PK"},
                new ISOAlpha2(){ Name="Palau" , Code = "PLW", ISOAlpha2Code="PW"},
                new ISOAlpha2(){ Name="Panama (PAB)" , Code = "PAN", ISOAlpha2Code="PA"},
                new ISOAlpha2(){ Name="Panama" , Code = "Panama", ISOAlpha2Code="PA"},
                new ISOAlpha2(){ Name="Papua New Guinea" , Code = "PNG", ISOAlpha2Code="PG"},
                new ISOAlpha2(){ Name="Paraguay" , Code = "PRY", ISOAlpha2Code="PY"},
                new ISOAlpha2(){ Name="Peru" , Code = "PER", ISOAlpha2Code="PE"},
                new ISOAlpha2(){ Name="Philippines" , Code = "PHL", ISOAlpha2Code="PH"},
                new ISOAlpha2(){ Name="Pitcairn Islands" , Code = "PCN", ISOAlpha2Code="PN"},
                new ISOAlpha2(){ Name="Poland" , Code = "POL", ISOAlpha2Code="PL"},
                new ISOAlpha2(){ Name="Portugal" , Code = "PRT", ISOAlpha2Code="PT"},
                new ISOAlpha2(){ Name="Puerto Rico" , Code = "PRI", ISOAlpha2Code="PR"},
                new ISOAlpha2(){ Name="Qatar" , Code = "QAT", ISOAlpha2Code="QA"},
                new ISOAlpha2(){ Name="Réunion" , Code = "REU", ISOAlpha2Code="RE"},
                new ISOAlpha2(){ Name="Romania" , Code = "ROM", ISOAlpha2Code="RO"},
                new ISOAlpha2(){ Name="Russia" , Code = "Russia", ISOAlpha2Code="RU"},
                new ISOAlpha2(){ Name="Rwanda" , Code = "RWA", ISOAlpha2Code="RW"},
                new ISOAlpha2(){ Name="Saint Helena" , Code = "Saint Helena", ISOAlpha2Code="SH"},
                new ISOAlpha2(){ Name="Saint Kitts and Nevis" , Code = "KNA", ISOAlpha2Code="KN"},
                new ISOAlpha2(){ Name="Saint Lucia" , Code = "LCA", ISOAlpha2Code="LC"},
                new ISOAlpha2(){ Name="Saint-Martin" , Code = "Saint-Martin", ISOAlpha2Code="MF"},
                new ISOAlpha2(){ Name="Saint Pierre and Miquelon" , Code = "Saint Pierre and Miquelon", ISOAlpha2Code="PM"},
                new ISOAlpha2(){ Name="Saint Vincent and The Grenadines" , Code = "VCT", ISOAlpha2Code="VC"},
                new ISOAlpha2(){ Name="Samoa" , Code = "WSM", ISOAlpha2Code="WS"},
                new ISOAlpha2(){ Name="San Marino" , Code = "SMR", ISOAlpha2Code="SM"},
                new ISOAlpha2(){ Name="São Tome and Principe" , Code = "STP", ISOAlpha2Code="ST"},
                new ISOAlpha2(){ Name="Saudi Arabia" , Code = "SAU", ISOAlpha2Code="SA"},
                new ISOAlpha2(){ Name="Senegal" , Code = "SEN", ISOAlpha2Code="SN"},
                new ISOAlpha2(){ Name="Serbia" , Code = "SRB", ISOAlpha2Code="RS"},
                new ISOAlpha2(){ Name="Seychelles" , Code = "SYC", ISOAlpha2Code="SC"},
                new ISOAlpha2(){ Name="Sierra Leone" , Code = "SLE", ISOAlpha2Code="SL"},
                new ISOAlpha2(){ Name="Singapore" , Code = "SGP", ISOAlpha2Code="SG"},
                new ISOAlpha2(){ Name="Sint Maarten" , Code = "Sint Maarten", ISOAlpha2Code="SX"},
                new ISOAlpha2(){ Name="Slovakia" , Code = "SVK", ISOAlpha2Code="SK"},
                new ISOAlpha2(){ Name="Slovenia" , Code = "SVN", ISOAlpha2Code="SI"},
                new ISOAlpha2(){ Name="Solomon Islands" , Code = "SLB", ISOAlpha2Code="SB"},
                new ISOAlpha2(){ Name="Somalia" , Code = "SOM", ISOAlpha2Code="SO"},
                new ISOAlpha2(){ Name="South Africa" , Code = "ZAF", ISOAlpha2Code="ZA"},
                new ISOAlpha2(){ Name="South Georgia" , Code = "South Georgia", ISOAlpha2Code="GS"},
                new ISOAlpha2(){ Name="South Korea" , Code = "South Korea", ISOAlpha2Code="KR"},
                new ISOAlpha2(){ Name="Spain" , Code = "ESP", ISOAlpha2Code="ES"},
                new ISOAlpha2(){ Name="Sri Lanka" , Code = "LKA", ISOAlpha2Code="LK"},
                new ISOAlpha2(){ Name="Sudan" , Code = "SDN", ISOAlpha2Code="SD"},
                new ISOAlpha2(){ Name="Suriname" , Code = "SUR", ISOAlpha2Code="SR"},
                new ISOAlpha2(){ Name="Svalbard and Jan Mayen" , Code = "SJM", ISOAlpha2Code="SJ"},
                new ISOAlpha2(){ Name="Swaziland" , Code = "SWZ", ISOAlpha2Code="SZ"},
                new ISOAlpha2(){ Name="Swaziland" , Code = "Swaziland", ISOAlpha2Code="SZ"},
                new ISOAlpha2(){ Name="Sweden" , Code = "Sweden", ISOAlpha2Code="SE"},
                new ISOAlpha2(){ Name="Switzerland" , Code = "CHE", ISOAlpha2Code="CH"},
                new ISOAlpha2(){ Name="Syria" , Code = "SYR", ISOAlpha2Code="SY"},
                new ISOAlpha2(){ Name="Taiwan" , Code = "TWN", ISOAlpha2Code="TW"},
                new ISOAlpha2(){ Name="Tajikistan (TJK)" , Code = "TJK", ISOAlpha2Code="TJ"},
                new ISOAlpha2(){ Name="Tajikistan" , Code = "Tajikistan", ISOAlpha2Code="TJ"},
                new ISOAlpha2(){ Name="Tanzania" , Code = "TZA", ISOAlpha2Code="TZ"},
                new ISOAlpha2(){ Name="Thailand" , Code = "THA", ISOAlpha2Code="TH"},
                new ISOAlpha2(){ Name="Togo" , Code = "TGO", ISOAlpha2Code="TG"},
                new ISOAlpha2(){ Name="Tokelau" , Code = "TKL", ISOAlpha2Code="TK"},
                new ISOAlpha2(){ Name="Tonga" , Code = "TON", ISOAlpha2Code="TO"},
                new ISOAlpha2(){ Name="Trinidad and Tobago" , Code = "TTO", ISOAlpha2Code="TT"},
                new ISOAlpha2(){ Name="Tunisia" , Code = "TUN", ISOAlpha2Code="TN"},
                new ISOAlpha2(){ Name="Turkey" , Code = "TUR", ISOAlpha2Code="TR"},
                new ISOAlpha2(){ Name="Turkmenistan" , Code = "TKM", ISOAlpha2Code="TM"},
                new ISOAlpha2(){ Name="Turks and Caicos Islands" , Code = "TCA", ISOAlpha2Code="TC"},
                new ISOAlpha2(){ Name="Tuvalu" , Code = "TUV", ISOAlpha2Code="TV"},
                new ISOAlpha2(){ Name="Tuvalu" , Code = "Tuvalu", ISOAlpha2Code="TV"},
                new ISOAlpha2(){ Name="Uganda" , Code = "UGA", ISOAlpha2Code="UG"},
                new ISOAlpha2(){ Name="Ukraine" , Code = "UKR", ISOAlpha2Code="UA"},
                new ISOAlpha2(){ Name="United Arab Emirates" , Code = "ARE", ISOAlpha2Code="AE"},
                new ISOAlpha2(){ Name="United Kingdom" , Code = "GBR", ISOAlpha2Code="GB"},
                new ISOAlpha2(){ Name="United States of America" , Code = "USA", ISOAlpha2Code="US"},
                new ISOAlpha2(){ Name="Uruguay" , Code = "URY", ISOAlpha2Code="UY"},
                new ISOAlpha2(){ Name="Uzbekistan" , Code = "UZB", ISOAlpha2Code="UZ"},
                new ISOAlpha2(){ Name="Vanuatu" , Code = "VUT", ISOAlpha2Code="VU"},
                new ISOAlpha2(){ Name="Venezuela" , Code = "VEN", ISOAlpha2Code="VE"},
                new ISOAlpha2(){ Name="Vietnam" , Code = "VNM", ISOAlpha2Code="VN"},
                new ISOAlpha2(){ Name="Virgin Islands" , Code = "VIR", ISOAlpha2Code="VI"},
                new ISOAlpha2(){ Name="Wallis and Futuna Islands" , Code = "WLF", ISOAlpha2Code="WF"},
                new ISOAlpha2(){ Name="Western Sahara (ESH)" , Code = "ESH", ISOAlpha2Code="EH"},
                new ISOAlpha2(){ Name="Yemen" , Code = "YEM", ISOAlpha2Code="YE"},
                new ISOAlpha2(){ Name="Zambia" , Code = "ZMB", ISOAlpha2Code="ZM"},
                new ISOAlpha2(){ Name="Zimbabwe" , Code = "ZWE", ISOAlpha2Code="ZW"},
                new ISOAlpha2(){ Name="Aland Islands" , Code = "ALA", ISOAlpha2Code="AX"},
                new ISOAlpha2(){ Name="Antarctica" , Code = "ATA", ISOAlpha2Code="AQ"},
                new ISOAlpha2(){ Name="Bouvet Island" , Code = "BVT", ISOAlpha2Code="BV"},
                new ISOAlpha2(){ Name="Congo (Democratic Republic of the)" , Code = "COD", ISOAlpha2Code="CD"},
                new ISOAlpha2(){ Name="Heard Island and McDonald Islands" , Code = "HMD", ISOAlpha2Code="HM"},
                new ISOAlpha2(){ Name="Palestine, State of" , Code = "PSE", ISOAlpha2Code="PS"},
                new ISOAlpha2(){ Name="Saint Barthelemy" , Code = "BLM", ISOAlpha2Code="BL"},
                new ISOAlpha2(){ Name="South Sudan" , Code = "SSD", ISOAlpha2Code="SS"},
                new ISOAlpha2(){ Name="Timor-Leste" , Code = "TLS", ISOAlpha2Code="TL"},
                new ISOAlpha2(){ Name="United States Minor Outlying Islands" , Code = "UMI", ISOAlpha2Code="UM"}


                };

                // In this chained assignment, C# assigns AllCountries first and then passes the
                // same value, the reference to lstISOAlpha2Codes, to UpdateISOAlpha2. Both setters
                // therefore receive one list instance, not two separately built lists. If
                // FCountryISO keeps the reference as given, an entry added or removed through one
                // property shows through the other. A caller that needs to edit one of them
                // independently should copy it first. Because AllCountries is set before
                // UpdateISOAlpha2, an exception from the AllCountries setter leaves both
                // UpdateISOAlpha2 and Create unassigned.
                objFISO.UpdateISOAlpha2 = objFISO.AllCountries = lstISOAlpha2Codes;

                // Additions list. Its ten entries have the same Name, Code and ISOAlpha2Code
                // values as the last ten entries of the full table, from "Aland Islands" to
                // "United States Minor Outlying Islands". They are separate objects, though, so
                // object.ReferenceEquals finds no match between the two lists, while a comparison
                // of the three fields does. Any change to one of these ten territories has to be
                // made in both places, or the full table and the additions will disagree. Unlike
                // the full table, this list has no repeated names and no repeated alpha-2 codes.
                List<ISOAlpha2> lstAddISOAlpha2Codes = new List<ISOAlpha2>{

                new ISOAlpha2(){ Name= "Aland Islands" , Code = "ALA", ISOAlpha2Code="AX"},
                new ISOAlpha2(){ Name="Antarctica" , Code = "ATA", ISOAlpha2Code="AQ"},
                new ISOAlpha2(){ Name="Bouvet Island" , Code = "BVT", ISOAlpha2Code="BV"},
                new ISOAlpha2(){ Name="Congo (Democratic Republic of the)" , Code = "COD", ISOAlpha2Code="CD"},
                new ISOAlpha2(){ Name="Heard Island and McDonald Islands" , Code = "HMD", ISOAlpha2Code="HM"},
                new ISOAlpha2(){ Name="Palestine, State of" , Code = "PSE", ISOAlpha2Code="PS"},
                new ISOAlpha2(){ Name="Saint Barthelemy" , Code = "BLM", ISOAlpha2Code="BL"},
                new ISOAlpha2(){ Name="South Sudan" , Code = "SSD", ISOAlpha2Code="SS"},
                new ISOAlpha2(){ Name="Timor-Leste" , Code = "TLS", ISOAlpha2Code="TL"},
                new ISOAlpha2(){ Name="United States Minor Outlying Islands" , Code = "UMI", ISOAlpha2Code="UM"}


                };

                // Create receives only the ten additions, and it is assigned last. If anything
                // earlier in the try block throws, Create is therefore the property left
                // unassigned. The full table under UpdateISOAlpha2 and AllCountries already
                // contains an entry with the same values as every entry in Create. A consumer that
                // walks both the full table and Create will therefore meet each of these ten
                // territories twice, once in each list.
                objFISO.Create = lstAddISOAlpha2Codes;

                #endregion UpdateISOAlpha2Codes
            }
            catch (Exception ex)
            {
                // Failures end here instead of reaching the caller. The exception message is
                // written to the log file named in the first argument, prefixed with a timestamp
                // and with the class and method names. Execution then falls through to the return.
                // Only ex.Message is written, so the entry carries the message text without the
                // stack trace or any inner exception. DateTime.Now.ToString() formats local time
                // using the current culture, so timestamps written on machines with different
                // regional settings can look different for the same moment.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetCountryISOAlpha2Codes : " + ex.Message);
            }


            // Reached on both the success path and the failure path. objFISO is assigned only
            // once, before the try block, so the method never returns null. On success,
            // UpdateISOAlpha2 and AllCountries hold the full table and Create holds the ten
            // additions. After a caught exception, the caller gets whatever the try block had set
            // before it stopped, and nothing in the returned object marks that a failure occurred.
            return objFISO;
        }







    }
}
