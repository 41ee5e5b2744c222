using System;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
    /// <summary>
    /// The views of a master (cCore_MasterView): a view shows the master's fields with its own
    /// captions and settings (cCore_MasterViewFields). Only creating a view is asked for (the
    /// masters import, MasterCustomization.ImportViewsConstraintsAndRules); IMasterViewCustomization's other members are called
    /// by nothing.
    /// </summary>
    public class MasterViewCustomization
    {
        private Database m_db = null;

        /// <summary>
        /// Creates a view of a master type in one transaction: the view (cCore_MasterView), its
        /// caption in every supported language (link type 1), its fields copied from the master's
        /// default view with their captions (link type 3), and the users or roles (as IsUserOrRole
        /// says) it is given to. The new view id; 0 with the message when it is not saved.
        /// </summary>
        public int CreateMasterView(string strCaption, bool bVisible, int iMasterID, int iCompanyId, ref string strErrorMsg, bool IsAvailInMobile, bool IsUserOrRole, int[] UserOrRoleIds)
        {
            if (m_db == null)
            {
                m_db = DatabaseWrapper.GetDatabase(iCompanyId);
            }
            int iViewId = 0;
            string strError = ParameterizedSql.InTransaction(m_db, objTran =>
            {
                iViewId = Convert.ToInt32(ParameterizedSql.Scalar(m_db, objTran, @"insert into cCore_MasterView (iMasterId, sCaption, bDefault, bVisible, bAvailInMobileApp, bIsUserOrRole)
                        values (@p0, @p1, 0, @p2, @p3, @p4); select @@identity", iMasterID, strCaption ?? "", bVisible, IsAvailInMobile, IsUserOrRole));
                ParameterizedSql.Execute(m_db, objTran, @"insert into cCore_MasterLanguage (iLinkTypeId, iLinkId, iLanguageId, sCaption)
                        select 1, @p0, iLanguageId, @p1 from cCore_LanguageSupported With (ReadUncommitted)", iViewId, strCaption ?? "");
                ParameterizedSql.Execute(m_db, objTran, @"declare @iDefaultViewId int
                        select top 1 @iDefaultViewId = iViewId from cCore_MasterView where iMasterId = @p1 and bDefault = 1
                        insert into cCore_MasterViewFields (iViewId, iFieldId, sCaption, sDefaultValue, sToolTip, sBannerText, sRegularExpression, sErrorMessage, bReadOnly, bMandatory, bRemoved,
                            bHidden, bHiddenInGroup, bMandatoryInGroup, iColumnSpan, iRowSpan, iCharacterCasing, iTextAlign, biFont, sBackColor)
                        select @p0, iFieldId, sCaption, sDefaultValue, sToolTip, sBannerText, sRegularExpression, sErrorMessage, bReadOnly, bMandatory, bRemoved,
                            bHidden, bHiddenInGroup, bMandatoryInGroup, iColumnSpan, iRowSpan, iCharacterCasing, iTextAlign, biFont, sBackColor
                        from cCore_MasterViewFields where iViewId = @iDefaultViewId
                        insert into cCore_MasterLanguage (iLinkTypeId, iLinkId, iLanguageId, sCaption)
                        select 3, N.iFieldViewId, L.iLanguageId, L.sCaption from cCore_MasterViewFields N
                        join cCore_MasterViewFields O on O.iFieldId = N.iFieldId and O.iViewId = @iDefaultViewId
                        join cCore_MasterLanguage L on L.iLinkTypeId = 3 and L.iLinkId = O.iFieldViewId
                        where N.iViewId = @p0", iViewId, iMasterID);
                foreach (int iUserOrRoleId in UserOrRoleIds ?? new int[0])
                {
                    ParameterizedSql.Execute(m_db, objTran, "insert into cCore_MasterViewUserRoleWise (iViewId, iUserOrRoleId) values (@p0, @p1)", iViewId, iUserOrRoleId);
                }
            });
            if (strError.Length > 0)
            {
                strErrorMsg = strError;
                return 0;
            }
            return iViewId;
        }
    }
}
