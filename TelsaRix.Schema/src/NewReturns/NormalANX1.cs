/*
 * Serves as the root request: a supplier GSTIN and a return period, then one list per section,
 * each holding the entry classes defined alongside. The lists carry no attributes, so a null or
 * empty list passes this class's attribute validation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;


namespace TelsaRix.Schema.Models.NewReturns
{
    public class NormalANX1
    {
        /// <summary>
        /// Uses the same identifier pattern as B2B_Data.ctin, so a change to one should be mirrored
        /// in the other.
        /// </summary>
        [Required]
        [Display(Name = "Supplier GSTIN")]
        [MinLength(15, ErrorMessage = "Supplier GSTIN length must be 15.")]
        [MaxLength(15, ErrorMessage = "Supplier GSTIN length can not exceed 15.")]
        [RegularExpression(@"^(([0-9]{2}[a-zA-Z]{5}[0-9]{4}[a-zA-Z]{1}[1-9A-Za-z]{1}[Zz1-9A-Ja-j]{1}[0-9a-zA-Z]{1})|([0-9]{4}[A-Z]{3}[0-9]{5}[UO]{1}[N][A-Z0-9]{1}))$", ErrorMessage = "Supplier GSTIN is not valid.")]
        public string gstin { get; set; }

        /// <summary>
        /// Expects MMYYYY with a month from 01 to 12 and a year from 1900 to 2099: 042019 passes,
        /// while 132019 and 042100 fail.
        /// </summary>
        [Required]
        [Display(Name = "Financial Period")]
        [MinLength(1, ErrorMessage = "Financial Period length must be atleast 1.")]
        [RegularExpression(@"^((0[1-9]|1[012])((19|20)\d\d))$", ErrorMessage = "Financial Period is not valid.")]
        public string rtnprd { get; set; }

        public List<B2C_Data> b2c { get; set; }


        public List<B2B_Data> b2b { get; set; }


        public List<Expwp_Data> expwp { get; set; }


        public List<Expwop_Data> expwop { get; set; }


        public List<SEZwp_Data> sezwp { get; set; }


        public List<SEZwop_Data> sezwop { get; set; }


        public List<DE_Data> de { get; set; }

        public List<Rev_Data> rev { get; set; }

        public List<Imps_Data> imps { get; set; }

        public List<Impg_Data> impg { get; set; }


        public List<Impgsez_Data> impgsez { get; set; }


        public List<Mis_Data> mis { get; set; }


        public List<Ecom_Data> ecom { get; set; }
    }
}
