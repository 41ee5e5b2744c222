/*
 * Turns the mail-settings category of company preferences into an SMTPSettings object. It walks
 * the category's text fields and then its number fields, and copies each recognised field id into
 * the matching setting.
 */
using System;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR2
    {
        /// <summary>
        /// The mail settings of loaded company preferences: the mail category's text and number
        /// settings, read as Focus.TranSettings.BL.Preference.LoadMailSettings reads them from the
        /// company's database (GSTController's GSTR-2B mails take them so). No preferences, or no mail
        /// category, give empty settings.
        /// </summary>
        public SMTPSettings LoadMailSettings(CompanyPreferences objCompanyPreferences)
        {
            SMTPSettings mailSettings = new SMTPSettings();
            // Null entries in ArrPreferenceData are skipped. When several entries carry the
            // mail-settings tag, only the first is read.
            PreferenceData objMail = objCompanyPreferences == null || objCompanyPreferences.ArrPreferenceData == null ? null
                : objCompanyPreferences.ArrPreferenceData.FirstOrDefault(x => x != null && x.TagId == (int)PreferenceCategories.MailSettings);
            if (objMail == null)
            {
                return mailSettings;
            }
            // A null text array or number array is treated as empty, so a category that holds only
            // one kind of field still fills what it has.
            foreach (PrefFldText item in objMail.IdTextArray ?? new PrefFldText[0])
            {
                // Field ids with no case are ignored. If an id repeats, the later item overwrites
                // the earlier one.
                switch ((MailSettings)item.FieldId)
                {
                    case MailSettings.SMTPAddress:
                        mailSettings.SMTPAdress = item.Text;
                        break;
                    case MailSettings.FromUserName:
                        mailSettings.FromUserName = item.Text;
                        break;
                    case MailSettings.FromPassword:
                        mailSettings.FromPassword = item.Text;
                        break;
                }
            }
            foreach (PrefFldVal item in objMail.IdValArray ?? new PrefFldVal[0])
            {
                // Casting FieldId to MailSettings checks nothing, so each case depends on the
                // stored ids matching the enum's values.
                switch ((MailSettings)item.FieldId)
                {
                    // As the names stand, the SMTPPort field sets SettingsType and the
                    // EnableSecurity field sets AuthenticationType.
                    case MailSettings.SMTPPort:
                        mailSettings.SettingsType = item.Value;
                        break;
                    case MailSettings.Port:
                        mailSettings.Port = item.Value;
                        break;
                    case MailSettings.EnableSecurity:
                        mailSettings.AuthenticationType = item.Value;
                        break;
                    case MailSettings.SSLEnabled:
                        // Only a value of exactly 1 turns the secure connection on; 0, 2 or any
                        // other value leaves it off.
                        mailSettings.EnableSecureConnection = item.Value == 1;
                        break;
                    case MailSettings.SecureConnectionType:
                        mailSettings.SecureConnection = item.Value;
                        break;
                    case MailSettings.SSLPort:
                        mailSettings.SSLPort = item.Value;
                        break;
                    case MailSettings.SecurePassword:
                        // Convert.ToBoolean treats any non-zero value as true, so here 2 also
                        // means true, unlike the SSLEnabled case above.
                        mailSettings.SecurePassword = Convert.ToBoolean(item.Value);
                        break;
                    case MailSettings.FullEmailId:
                        mailSettings.FullEmailId = Convert.ToBoolean(item.Value);
                        break;
                    case MailSettings.MailServerRequires:
                        mailSettings.MailServerRequires = Convert.ToBoolean(item.Value);
                        break;
                }
            }
            return mailSettings;
        }
    }
}
