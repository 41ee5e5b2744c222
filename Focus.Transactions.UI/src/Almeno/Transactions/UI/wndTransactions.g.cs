#pragma warning disable 1591

using System;
using System.Linq;

namespace Focus.Transactions.UI {
    public partial class wndTransactions : System.Windows.Controls.Grid, Focus.Common.DataStructs.ITabMdi, Focus.Common.DataStructs.ITabClose {
        private void DisplayHeader(Focus.Transactions.DataStructs.TransHeader objHeader, Focus.Common.DataStructs.IdNamePair[] arrHeaderExtra, Focus.Common.DataStructs.IdNamePair[] arrDocs) {
            System.Collections.Generic.List<string> lstEmptyFields = new System.Collections.Generic.List<string>();
            for (int i = m_lstHeaderFields[0].FieldId == 2 ? 1 : 0; i < m_lstHeaderFields.Count; i++) {
                try {
                    switch ((Focus.Common.DataStructs.MasterDataType)m_lstHeaderFields[i].DataTypeId) {
                        case global::Focus.Common.DataStructs.MasterDataType.Document:
                        case global::Focus.Common.DataStructs.MasterDataType.Image:
                            if (arrDocs != null && arrDocs.Length > 0) {
                                Focus.Common.DataStructs.IdNamePair[] arrSource = arrDocs.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                if (arrSource.Length > 0) {
                                    (m_lstHeaderFields[i].Control as FControls.FDocumentControl).DocName = (arrSource[0].Tag as Focus.Common.DataStructs.IdNamePair).Name;
                                    (m_lstHeaderFields[i].Control as FControls.FDocumentControl).ByteSource = (arrSource[0].Tag as Focus.Common.DataStructs.IdNamePair).Tag as byte[];
                                }
                            }
                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.CheckBox:
                            if (m_lstHeaderFields[i].FieldId == 20)
                                (m_lstHeaderFields[i].Control as System.Windows.Controls.CheckBox).IsChecked = objHeader.Flags.UpdateInv;
                            else if (m_lstHeaderFields[i].FieldId == 21)
                                (m_lstHeaderFields[i].Control as System.Windows.Controls.CheckBox).IsChecked = objHeader.Flags.PostCashEntry;
                            else if ((m_lstHeaderFields[i].FieldId & 0x4000000) > 0 && arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                if (arrSource.Length > 0) {
                                    string strObj = arrSource[0].Tag.ToString();
                                    (m_lstHeaderFields[i].Control as System.Windows.Controls.CheckBox).IsChecked = !string.IsNullOrEmpty(strObj) && Convert.ToBoolean(arrSource[0].Tag);
                                }
                            }
                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.Date:
                            if (arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                if (arrSource.Length > 0) {
                                    string strObj = arrSource[0].Tag.ToString();
                                    if (string.IsNullOrEmpty(strObj)) {
                                        int iToday = new Focus.Common.DataStructs.Date().GetToday(GlobalPref.CalType).Value;
                                        strObj = iToday.ToString();
                                        lstEmptyFields.Add(m_lstHeaderFields[i].Label.Content.ToString());
                                    }
                                    (m_lstHeaderFields[i].Control as FControls.FDateTimePicker).Date = Convert.ToInt32(strObj);
                                }
                            }
                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.DateTime:
                            if ((m_lstHeaderFields[i].FieldId & 0x4000000) > 0) {
                                if (arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        string strObj = arrSource[0].Tag.ToString();
                                        if (string.IsNullOrEmpty(strObj)) {
                                            int iToday = new Focus.Common.DataStructs.Date().GetToday(GlobalPref.CalType).Value;
                                            strObj = iToday.ToString();
                                            lstEmptyFields.Add(m_lstHeaderFields[i].Label.Content.ToString());
                                        }

                                        (m_lstHeaderFields[i].Control as FControls.FDateTimePicker).Date = Convert.ToInt32(strObj);
                                    }
                                }
                            } else if (m_lstHeaderFields[i].FieldId == 6
                                && m_objTrans.BodyData[0].DueDate > 0) {
                                (m_lstHeaderFields[i].Control as FControls.FDateTimePicker).Date = m_objTrans.BodyData[0].DueDate;
                            }

                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.Time:
                            if ((m_lstHeaderFields[i].FieldId & 0x4000000) > 0 && arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                if (arrSource.Length > 0) {
                                    string strObj = arrSource[0].Tag.ToString();
                                    if (string.IsNullOrEmpty(strObj)) {
                                        int iNow = global::Focus.Common.DataStructs.Time.Now.Value;
                                        strObj = iNow.ToString();
                                        lstEmptyFields.Add(m_lstHeaderFields[i].Label.Content.ToString());
                                    }
                                    (m_lstHeaderFields[i].Control as FControls.FTimePickerControl).Time = Convert.ToInt32(strObj);
                                }
                            }

                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.Search:
                            string filter = (m_lstHeaderFields[i].Control as FControls.FOptionControl).ExtraFilter;
                            if (m_bPasteFromClipboard && m_lstHeaderFields[i].MasterTypeId > 0) {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).ExtraFilter = "a.iStatus not in (1,5)";
                            }
                            if (GlobalPref.Pref.FATag == GlobalPref.Pref.InvTag
                                && m_objTrans.BodyData[0].InvTag != m_objTrans.BodyData[0].FATag) {
                                if (m_objTrans.BodyData[0].InvTag == 0) {
                                    m_objTrans.BodyData[0].InvTag = m_objTrans.BodyData[0].FATag;
                                } else if (m_objTrans.BodyData[0].FATag == 0) {
                                    m_objTrans.BodyData[0].FATag = m_objTrans.BodyData[0].InvTag;
                                }
                            }
                            if (m_lstHeaderFields[i].FieldId == 4) {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = m_objTrans.BodyData[0].Book;
                            } else if (m_lstHeaderFields[i].FieldId == 3) {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = m_objTrans.BodyData[0].Code;
                            } else if (m_lstHeaderFields[i].FieldId == 86) {
                                if (!m_bLinkLoading
                                    || m_objTrans.BodyData[0].InvTag != 0
                                    || (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID <= 0) {
                                    (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = m_objTrans.BodyData[0].InvTag;
                                }
                            } else if (m_lstHeaderFields[i].FieldId == 87) {
                                if (!m_bLinkLoading
                                    || m_objTrans.BodyData[m_objTrans.BodyData.Length - 1].InvTag != 0
                                    || (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID <= 0) {
                                    int iProdTag = 0;
                                    for (int k = m_objTrans.BodyData.Length - 1; k >= 0; k--) {
                                        if (m_objTrans.BodyData[k].RowType == global::Focus.Common.DataStructs._RowType.Account) {
                                            iProdTag = m_objTrans.BodyData[k].InvTag;
                                            break;
                                        }
                                    }
                                    (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = iProdTag;
                                }
                            } else if (m_lstHeaderFields[i].FieldId == 10) {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = m_objTrans.BodyData[0].CurrencyId;
                            } else if (m_lstHeaderFields[i].FieldId == 32) {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = objHeader.PmtTerm;
                            } else if (m_lstHeaderFields[i].FieldId == 29) {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = objHeader.LC;
                            } else if (m_lstHeaderFields[i].FieldId == 8) {
                                if (objHeader.ProdOrderId > 0) {
                                    if (m_iVoucherType == 1056) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).Filter = string.Format("iProdOrderId = {0} OR iOrderStatus BETWEEN 3 AND 4", 
                                            objHeader.ProdOrderId);
                                    } else {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).Filter = string.Format("iProdOrderId = {0} OR iOrderStatus BETWEEN 2 AND 3", 
                                            objHeader.ProdOrderId);
                                    }
                                }

                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedIdLong = objHeader.ProdOrderId;
                            } else if (m_lstHeaderFields[i].FieldId == 167) {
                                if (objHeader.ProdOrderId > 0) {
                                    (m_lstHeaderFields[i].Control as FControls.FOptionControl).Filter =
                                        string.Format("iProdOrderId = {0}", objHeader.ProdOrderId);
                                }

                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = objHeader.ProcessId;
                            } else if ((m_lstHeaderFields[i].FieldId & 0x10000000) > 0) {
                                if (m_lstHeaderFields[i].MasterTypeId == GlobalPref.Pref.FATag) {
                                    if (!m_bLinkLoading
                                        || (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID <= 0
                                        || m_objTrans.BodyData[0].FATag != 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = m_objTrans.BodyData[0].FATag;
                                    }
                                } else if ((m_lstHeaderFields[i].MasterTypeId == GlobalPref.Pref.InvTag)) {
                                    if (!m_bLinkLoading
                                        || (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID <= 0
                                        || m_objTrans.BodyData[0].InvTag != 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = m_objTrans.BodyData[0].InvTag;
                                    }
                                } else {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = m_objTrans.BodyData[0].Tags.Where(x => ((int)x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = arrSource.Length > 0 ? (int)arrSource[0].Tag : 0;
                                }
                            } else if ((m_lstHeaderFields[i].FieldId & 0x4000000) > 0 && arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                if (m_bPasteFromClipboard) {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID =
                                            string.IsNullOrEmpty(arrSource[0].Tag.ToString()) ? -1 : Convert.ToInt32(arrSource[0].Tag);
                                    }
                                } else {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        string strObj = arrSource[0].Tag.ToString();
                                        if (string.IsNullOrEmpty(strObj)) {
                                            strObj = "0";
                                        }
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = Convert.ToInt32(strObj);
                                    }
                                }
                            }
                            (m_lstHeaderFields[i].Control as FControls.FOptionControl).ExtraFilter = filter;
                            optGeneric_SelectedIDChanged(m_lstHeaderFields[i].Control as FControls.FOptionControl, null);
                            optGeneric_Leave(m_lstHeaderFields[i].Control as FControls.FOptionControl, null);
                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.Master:
                            if (arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                if (m_bLinkLoading || m_bLoading || m_bPasteFromClipboard) {
                                if (m_lstHeaderFields[i].FilterCriteria != null && m_lstHeaderFields[i].FilterCriteria.Length > 0) {
                                    string strFilter = m_lstHeaderFields[i].FilterCriteria[0].FilterOnColumn;
                                    int _iOperator = m_lstHeaderFields[i].FilterCriteria[0].OperatorID;
                                    strFilter += "=";
                                    if (m_lstHeaderFields[i].FilterCriteria[0].CompareWith == 1) {
                                        Focus.Common.DataStructs.IdNamePair[] _arrControl = new Focus.Common.DataStructs.IdNamePair[1];
                                        _arrControl[0] = new Focus.Common.DataStructs.IdNamePair();
                                        _arrControl[0].ID = m_lstHeaderFields[i].FilterCriteria[0].FilterFieldID;
                                        GetFieldValues(ref _arrControl, false, true);
                                        if (_arrControl[0].Tag != null) {
                                            strFilter += Convert.ToString(_arrControl[0].Tag);
                                        }
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).Filter = strFilter;
                                    }
                                }
                                }

                                if (m_bPasteFromClipboard) {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID =
                                            string.IsNullOrEmpty(arrSource[0].Tag.ToString()) ? -1 : Convert.ToInt32(arrSource[0].Tag);
                                    }
                                } else {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID =
                                            string.IsNullOrEmpty(arrSource[0].Tag.ToString()) ? -1 : Convert.ToInt32(arrSource[0].Tag);
                                    }
                                }
                            } else {
                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).SelectedID = -1;
                            }

                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.Enum:
                            if (m_lstHeaderFields[i].FieldId == 31) {
                                (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue =
                                    m_objTrans.BodyData[0].Sales.Quantity < 0 ? 0 : 1;
                            } else if (arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                if (m_bPasteFromClipboard) {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue =
                                            string.IsNullOrEmpty(arrSource[0].Tag.ToString()) ? -1 : Convert.ToInt32(arrSource[0].Tag);
                                    }
                                } else {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue =
                                            string.IsNullOrEmpty(arrSource[0].Tag.ToString()) ? -1 : Convert.ToInt32(arrSource[0].Tag);
                                    }
                                }
                            } else {
                                (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue = -1;
                            }

                            break;
                        case global::Focus.Common.DataStructs.MasterDataType.ComboBox:
                            if (arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                if (m_bPasteFromClipboard) {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue = arrSource[0].Tag.ToString();
                                    }
                                } else {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        if (string.IsNullOrEmpty(arrSource[0].Tag.ToString())) {
                                            (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue = -1;
                                        } else {
                                            (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue = arrSource[0].Tag.ToString();
                                        }
                                    }
                                }
                            } else {
                                (m_lstHeaderFields[i].Control as FControls.FComboBox).SelectedValue = -1;
                            }

                            break;
                        default:
                            if (m_lstHeaderFields[i].FieldId == 11) {
                                (m_lstHeaderFields[i].Control as FControls.FTextBox).FText = m_objTrans.BodyData[0].ExchangeRate.ToString();
                                m_dExchangeRate = m_objTrans.BodyData[0].ExchangeRate;
                            } else if (m_lstHeaderFields[i].FieldId == 145) {
                                (m_lstHeaderFields[i].Control as FControls.FTextBox).FText = m_objTrans.BodyData[0].LocalExchangeRate.ToString();
                            }
                            if (m_lstHeaderFields[i].FieldId == 9) {
                                (m_lstHeaderFields[i].Control as FControls.FTextBox).FText = m_objTrans.Header.ProductionSize.ToString();
                            } else if ((m_lstHeaderFields[i].FieldId & 0x4000000) > 0) {
                                if (arrHeaderExtra != null && arrHeaderExtra.Length > 0) {
                                    Focus.Common.DataStructs.IdNamePair[] arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                    if (arrSource.Length > 0) {
                                        if (m_lstHeaderFields[i].FieldBehaviour == 1) {
                                            (m_lstHeaderFields[i].Control as FControls.FPasswordBox).Text = arrSource[0].Tag.ToString();
                                        } else if (m_lstHeaderFields[i].FieldBehaviour == 2) {
                                            (m_lstHeaderFields[i].Control as FControls.FOptionControl).Text = arrSource[0].Tag.ToString();
                                        } else {
                                            (m_lstHeaderFields[i].Control as FControls.FTextBox).FText = arrSource[0].Tag.ToString();
                                        }
                                    } else {
                                        arrSource = arrHeaderExtra.Where(x => (x.ID == m_lstHeaderFields[i].FieldId)).ToArray();
                                        if (arrSource.Length > 0) {
                                            if (m_lstHeaderFields[i].FieldBehaviour == 1) {
                                                (m_lstHeaderFields[i].Control as FControls.FPasswordBox).Text = arrSource[0].Tag.ToString();
                                            } else if (m_lstHeaderFields[i].FieldBehaviour == 2) {
                                                (m_lstHeaderFields[i].Control as FControls.FOptionControl).Text = arrSource[0].Tag.ToString();
                                            } else {
                                                (m_lstHeaderFields[i].Control as FControls.FTextBox).FText = arrSource[0].Tag.ToString();
                                            }
                                        }
                                    }
                                } else {
                                    if (m_lstHeaderFields[i].FieldBehaviour == 1) {
                                        (m_lstHeaderFields[i].Control as FControls.FPasswordBox).Text = string.Empty;
                                    } else if (m_lstHeaderFields[i].FieldBehaviour == 2) {
                                        (m_lstHeaderFields[i].Control as FControls.FOptionControl).Text = string.Empty;
                                    } else {
                                        (m_lstHeaderFields[i].Control as FControls.FTextBox).Text = string.Empty;
                                    }
                                }
                            }
                            break;
                    }
                } catch (Exception) {
                }
            }
            if (lstEmptyFields.Count > 0) {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);
                for (int k = 0; k < lstEmptyFields.Count; k++) {
                    sb.Append(lstEmptyFields[k]);
                    sb.Append("\r\n");
                }

                FControls.FMessageBox.Show(GlobalPref.GetResourceValueResx("msgDateDataNotPresent") + sb.ToString(),
                    "Info",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
            }
        }
    }
}

#pragma warning restore 1591
