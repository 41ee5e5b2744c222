/*
 * Contact record tied to a company id iCDId: user name, contact person, mobile and phone, two
 * address lines, city as int and string, district, PIN as a string and email.
 */
namespace DradeVel.DataStructs
{
    public class GSTIntegration
    {
        public int iId { get; set; }
        public int iCDId { get; set; }
        public string sUserName { get; set; }
        public string sContactPerson { get; set; }
        public string sMobileNo { get; set; }
        public string sPhoneNo { get; set; }
        public string sAddress { get; set; }
        public string sAddress1 { get; set; }
        public int iCity { get; set; }
        public string sCity { get; set; }
        public string sDistrict { get; set; }
        public string sPIN { get; set; }
        public string sEmail { get; set; }

    }
}
