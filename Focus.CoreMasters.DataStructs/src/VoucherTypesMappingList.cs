/*
 * Supplies a fixed table of 74 voucher type pairings as InterCompanyVoucherTypes entries, read
 * through one public static list. The table is built once, when the class is first used. Because
 * the field is a mutable List, any code that adds or removes entries changes it for every caller
 * in the process. Entries are directed pairs. A source id can appear many times with different
 * targets, so lookups by CurrVoucherTypeId must expect several matches, and a pair listed one way
 * does not imply the reverse.
 */
using System.Collections.Generic;

namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// Has no member besides the list, and blank lines group the table into sets of related ids.
    /// Every source id except 5120 has a pair to itself, and the first entry pairs -1 with -1. The
    /// 5888 and 7168 group lists all four combinations. In the next group, 2048 also maps to 7936,
    /// but 7936 maps only to itself, so the 7936 to 2048 direction is not listed.
    /// </summary>
    public static class VoucherTypesMappingList
    {
        /// <summary>
        /// In the largest group, the seven ids 3584, 8448, 3840, 4096, 3585, 3586 and 3587 each map
        /// to all seven, themselves included, which gives 49 entries. The first group is sparser:
        /// 4608 maps to 3584, 4096, 4608 and 4864; 4864 maps to 3840, 3584, 4864, 4608 and 5120;
        /// 5120 maps only to 4864 and 4608. So 5120 to 4608 is listed but 4608 to 5120 is not. The
        /// ids 3072, 512 and 8704 pair only with themselves.
        /// </summary>
        public static List<InterCompanyVoucherTypes> lstInterCompanyVoucherTypes = new List<InterCompanyVoucherTypes>()
        {
            new InterCompanyVoucherTypes{CurrVoucherTypeId=-1,MapVoucherTypeId=-1},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=4608,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4608,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4864,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4864,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4608,MapVoucherTypeId=4608},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4608,MapVoucherTypeId=4864},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4864,MapVoucherTypeId=4864},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4864,MapVoucherTypeId=4608},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=5120,MapVoucherTypeId=4864},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4864,MapVoucherTypeId=5120},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=5120,MapVoucherTypeId=4608},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=5888,MapVoucherTypeId=5888},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=5888,MapVoucherTypeId=7168},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=7168,MapVoucherTypeId=7168},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=7168,MapVoucherTypeId=5888},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=5376,MapVoucherTypeId=5376},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=5376,MapVoucherTypeId=2048},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=2048,MapVoucherTypeId=2048},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=2048,MapVoucherTypeId=5376},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=2048,MapVoucherTypeId=7936},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=3072,MapVoucherTypeId=3072},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=512,MapVoucherTypeId=512},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=7936,MapVoucherTypeId=7936},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=3586},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3584,MapVoucherTypeId=3587},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=3586},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=8448,MapVoucherTypeId=3587},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=3586},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3840,MapVoucherTypeId=3587},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=3586},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=4096,MapVoucherTypeId=3587},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=3586},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3585,MapVoucherTypeId=3587},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=3586},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3586,MapVoucherTypeId=3587},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=3587},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=3584},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=8448},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=4096},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=3840},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=3585},
            new InterCompanyVoucherTypes{CurrVoucherTypeId=3587,MapVoucherTypeId=3586},

            new InterCompanyVoucherTypes{CurrVoucherTypeId=8704,MapVoucherTypeId=8704},
        };


    }
}
