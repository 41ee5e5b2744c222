/*
 * Checks that the filter operator picked in a combo box suits the selected field's data type, and
 * sets the hint text in the compare-value label. SelectOperatorConditionChecking returns false and
 * shows a message when no field is chosen or the operator is not allowed for that type. In those
 * cases it resets the operator label and the ref values so the caller's state matches the screen.
 * AssignDefaultCompareText maps the compare-with label's text to a prompt. Both methods cast label
 * Content to TextBlock, so each label passed in must hold a TextBlock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace FControls
{
    public static class FilterUICommon
    {
        /// <summary>
        /// The operator is read only through SelectedIndex, so the combo box items must be in the
        /// same order as the numeric values of FilterOperator. Data types outside both case groups
        /// pass without any check.
        /// </summary>
        public static bool SelectOperatorConditionChecking(FilterClass.DynamicFilterFields SelectedField, ref string strCompareWithValue, ref string SelectedOperator, ComboBox cboSelectOperator, Label lblSelectOperator)
        {
            if (SelectedField == null)
            {
                strCompareWithValue = string.Empty;
                // This chained assignment puts "Operator" into both the label and the caller's
                // SelectedOperator.
                SelectedOperator = ((TextBlock)lblSelectOperator.Content).Text = "Operator";
                FMessageBox.Show("Please select Field", "Infromation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            else if (SelectedField != null)
            {
                bool ValidOperator = true;
                switch (SelectedField.MasterDataType)
                {
                    case MasterDataType.VARCHAR:
                    case MasterDataType.EMAIL:
                    case MasterDataType.URL:
                    case MasterDataType.PHONE:
                    case MasterDataType.USCAREEROBJECTTYPE:
                    case MasterDataType.USCAREERCASESTATUS:
                    case MasterDataType.USCAREERCLOSEREASON:
                    case MasterDataType.USCAREEROUTCOME:
                        // Text, contact and lookup types allow only Equalto or NotEqualto.
                        if (cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.Equalto) && cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.NotEqualto))
                        {
                            SelectedOperator = ((TextBlock)lblSelectOperator.Content).Text = "Operator";
                            ValidOperator = false;
                        }
                        break;

                    case MasterDataType.TEXTAREA:
                    case MasterDataType.DATETIME:
                    case MasterDataType.DATE:
                    case MasterDataType.TIME:
                    case MasterDataType.BOOLEAN:
                    case MasterDataType.EMAILIND:
                    case MasterDataType.SMSIND:
                    case MasterDataType.DECIMAL:
                    case MasterDataType.INTEGER:
                        // Ordered types such as dates and numbers also allow the four greater-than
                        // and less-than operators.
                        if (cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.Equalto) && cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.NotEqualto) && cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.Greaterthan) && cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.Greaterthanorequalto) && cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.Lessthan) && cboSelectOperator.SelectedIndex != Convert.ToInt32(FilterOperator.Lessthanorequalto))
                        {
                            SelectedOperator = ((TextBlock)lblSelectOperator.Content).Text = "Operator";
                            ValidOperator = false;
                        }
                        break;
                }
                if (!ValidOperator)
                {
                    FMessageBox.Show("Selected operation is not valid", "Infromation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return ValidOperator;
                }
            }
            // Reached when the operator fits the type, or when the type is in neither case group.
            return true;
        }

        public static void AssignDefaultCompareText(Label lblCompareWith, Label lblCompareText)
        {
            // "Compare With" means no mode has been chosen yet, so the hint shows the Empty name.
            // Text that matches none of the four branches leaves lblCompareText unchanged.
            if (((TextBlock)lblCompareWith.Content).Text == "Compare With")
                ((TextBlock)lblCompareText.Content).Text = CompareWith.Empty.ToString();

            else if (((TextBlock)lblCompareWith.Content).Text == CompareWith.Empty.ToString())
                ((TextBlock)lblCompareText.Content).Text = "Type a Value";

            else if (((TextBlock)lblCompareWith.Content).Text == CompareWith.Formula.ToString())
                ((TextBlock)lblCompareText.Content).Text = "Type a Formula";

            else if (((TextBlock)lblCompareWith.Content).Text == CompareWith.Field.ToString())
                ((TextBlock)lblCompareText.Content).Text = "Select Field";
        }
    }
}
