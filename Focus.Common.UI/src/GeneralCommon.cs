using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.Common.UI
{
    /// <summary>
    /// What the report designer's common windows share: the calendar of the session, requests to
    /// the report service, the field trees' node headers and the advanced filter's field list.
    /// </summary>
    public static class GeneralCommon
    {
        /// <summary>
        /// The session's calendar type (the application property "CalendarType", Gregorian when
        /// unset).
        /// </summary>
        public static CalendarType CalType
        {
            get { return GlobalPref.CalType; }
        }

        /// <summary>
        /// Sends a request to the report service (ServiceType.RDService; the first parameter is
        /// the RDMethods code) and gives its ReturnData, null when no answer came.
        /// </summary>
        public static object CallServeRequest(params object[] arrParams)
        {
            Input objInput = new Input();
            objInput.Params = arrParams;
            Output objOutput = Focus.Conn.Connection.ServeRequest(ServiceType.RDService, objInput);
            return objOutput != null ? objOutput.ReturnData : null;
        }

        /// <summary>
        /// A tree node's header: an icon (its Tag the item type) and the label.
        /// </summary>
        public static StackPanel DrawNode(string strLabel, TreeItemType eItemType)
        {
            return DrawNode(strLabel, eItemType, eItemType);
        }

        /// <summary>
        /// A field node's header: an icon (its Tag the field's data type, which the search reads
        /// back from it) and the label.
        /// </summary>
        public static StackPanel DrawNode(string strLabel, MasterDataType eDataType, TreeItemType eItemType)
        {
            return DrawNode(strLabel, (object)eDataType, eItemType);
        }

        private static StackPanel DrawNode(string strLabel, object objTag, TreeItemType eItemType)
        {
            StackPanel stPanel = new StackPanel();
            stPanel.Orientation = Orientation.Horizontal;
            stPanel.Tag = eItemType;

            Image imgNode = new Image();
            imgNode.Width = 16;
            imgNode.Height = 16;
            imgNode.Tag = objTag;

            TextBlock txtHeader = new TextBlock();
            txtHeader.Text = strLabel;

            stPanel.Children.Add(imgNode);
            stPanel.Children.Add(txtHeader);
            return stPanel;
        }

        /// <summary>
        /// The advanced filter's fields: one entry per field of arrFields (ID the field, Tag its
        /// TranMasterInfo or MasterDataType).
        /// </summary>
        public static List<ComboTreeViewModel> LoadAdvanceFilterFieldsEx(IdNamePair[] arrFields, bool bVoucherSpecific)
        {
            return LoadAdvanceFilterFieldsEx(arrFields, null, bVoucherSpecific);
        }

        /// <summary>
        /// The advanced filter's fields: one entry per field of arrFields, then one group per
        /// master of arrMasterFields (its id and name) holding that master's fields. Dates are
        /// picked with a date picker, other values typed (numbers as numbers). No caller shows
        /// what bVoucherSpecific would change in the list; it is not read.
        /// </summary>
        public static List<ComboTreeViewModel> LoadAdvanceFilterFieldsEx(IdNamePair[] arrFields, TranMasterData[] arrMasterFields, bool bVoucherSpecific)
        {
            List<ComboTreeViewModel> lstFields = new List<ComboTreeViewModel>();
            if (arrFields != null)
            {
                foreach (IdNamePair objField in arrFields)
                    lstFields.Add(GetFieldNode(objField.ID, objField.Name, GetDataType(objField.Tag), 0));
            }
            if (arrMasterFields != null)
            {
                foreach (IGrouping<int, TranMasterData> objMaster in arrMasterFields.GroupBy(p => p.MasterId))
                {
                    List<ComboTreeViewModel> lstChildren = objMaster.Select(p => GetFieldNode(p.FieldId, p.Caption, (MasterDataType)p.TypeId, objMaster.Key)).ToList();
                    lstFields.Add(new ComboTreeViewModel(objMaster.First().MasterName, lstChildren) { Id = objMaster.Key, IsParent = true });
                }
            }
            return lstFields;
        }

        private static MasterDataType GetDataType(object objTag)
        {
            if (objTag is TranMasterInfo)
                return (MasterDataType)((TranMasterInfo)objTag).DataType;
            if (objTag is MasterDataType)
                return (MasterDataType)objTag;
            if (objTag is int)
                return (MasterDataType)(int)objTag;
            return MasterDataType.String;
        }

        private static ComboTreeViewModel GetFieldNode(int iFieldId, string strName, MasterDataType eDataType, int iParentId)
        {
            FilterClass.DynamicFilterFields objField = new FilterClass.DynamicFilterFields();
            objField.Id = iFieldId;
            objField.FieldName = objField.FieldHeader = strName;
            objField.MasterDataType = eDataType;
            objField.ParentId = iParentId;
            if (eDataType == MasterDataType.Date || eDataType == MasterDataType.DATE || eDataType == MasterDataType.CalendarDate)
            {
                objField.ControlType = FilterClass.FilterControlType.DatePicker;
                objField.DatePickerSettings = new FilterClass.DatePickerDet();
            }
            else
            {
                FTextBox.FTextBoxType eTextType = FTextBox.FTextBoxType.Normal;
                if (eDataType == MasterDataType.Integer || eDataType == MasterDataType.INTEGER || eDataType == MasterDataType.Int)
                    eTextType = FTextBox.FTextBoxType.Integer;
                else if (eDataType == MasterDataType.Decimal || eDataType == MasterDataType.Double || eDataType == MasterDataType.Money
                    || eDataType == MasterDataType.Numeric || eDataType == MasterDataType.Number || eDataType == MasterDataType.Amount)
                    eTextType = FTextBox.FTextBoxType.Decimal;
                objField.ControlType = FilterClass.FilterControlType.TextBox;
                objField.TextboxSettings = new FilterClass.TextBoxDet() { TextBoxType = eTextType };
            }
            return new ComboTreeViewModel(strName, null) { Id = iFieldId, DynamicField = objField };
        }
    }
}
