/*
 * Reads the values of data-entry controls under a WPF element into a list of IdNameTag entries and
 * writes such a list back into the controls. Controls are found by a recursive walk (FindChildren
 * over GetChildObjects) that follows the logical tree for framework and content elements and the
 * visual tree otherwise. Only controls whose Tag holds a VWVoucherFields are read, and each entry
 * carries that field's name, id and the control's value. While reading, mandatory fields left
 * empty raise a message and clear a shared static flag, which callers read through CanSaveRecord
 * after the read. Writing matches entries to controls by control Name, and for option controls it
 * also matches through the tag names that GetTagNames builds from preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using FControls;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// Holds no instance state; the only shared state is the static save flag, so concurrent reads
    /// from two forms would overwrite each other's result in CanSaveRecord.
    /// </summary>
    public static class GetSetDataFromAllControls
    {
        #region " Common Variables"
        /// <summary>
        /// Set to true at the start of every GetDatafromControls call and set to false by any
        /// failed mandatory check during that call; it is never reset elsewhere in this class.
        /// </summary>
        private static Boolean bSave = true;
        /// <summary>
        /// Meaningful only after GetDatafromControls has run, since it reports the outcome of the
        /// last read, including one that ended in an exception.
        /// </summary>
        public static Boolean CanSaveRecord
        {
            get { return bSave; }
        }
        #endregion

        #region " Methods "
        /// <summary>
        /// Scans the control types in a fixed order and appends one entry per qualifying control.
        /// The order matters because a control is skipped when the list already has an entry with
        /// the same Name, so earlier sections win. Several mandatory fields can each show their own
        /// message in one call. On any exception the list is emptied and the message is shown, so
        /// callers get an empty list rather than a partial one.
        /// </summary>
        public static List<IdNameTag> GetDatafromControls(DependencyObject source)
        {
            // Each read starts from a saveable state; only the checks below can turn it off.
            bSave = true;
            // Entries are added in scan order: TextBox, CheckBox, RadioButton, ComboBox, FTextBox,
            // FPasswordBox, FComboBox, FOptionControl, FDateTimePicker, FTimePickerControl,
            // FDocumentControl, FSpinControl, FSlider.
            List<IdNameTag> lstControlValues = new List<IdNameTag>();
            try
            {
                // Reassigned to a new instance before each add, so entries already in the list are
                // never changed afterwards.
                IdNameTag idnameTag = null;

                #region " System Controls "
                // The walk is lazy and is done again for each section; a control nested inside
                // another found control is also yielded because the recursion continues below
                // every match.
                var lstTextBoxs = source.FindChildren<System.Windows.Controls.TextBox>();
                var sysTextBoxs = source.FindChildren<System.Windows.Controls.TextBox>(); 
                if (sysTextBoxs != null)
                {
                    var icolText = sysTextBoxs.Count();
                }
                
                    foreach (var item in lstTextBoxs)
                    {
                        if (item is FrameworkElement)
                        {
                            // The exact-type comparison means instances of classes derived from
                            // TextBox are not read in this section.
                            if (item.GetType() == typeof(System.Windows.Controls.TextBox))
                            {
                                if (((System.Windows.Controls.TextBox)item).Name.Length > 0)
                                {
                                    // The list's Name values come from VWVoucherFields.sFieldName,
                                    // while the comparison uses the control's Name, so a control
                                    // is skipped here only when some earlier entry's field name
                                    // equals this control's name.
                                    if (lstControlValues.Where(p => p.Name == ((System.Windows.Controls.TextBox)item).Name).Count() == 0)
                                    {
                                        if ((item as System.Windows.Controls.TextBox).Tag != null)
                                        {
                                            // Controls without a VWVoucherFields tag are ignored
                                            // entirely, even if named, so they are neither
                                            // collected nor checked for mandatory input.
                                            if ((item as System.Windows.Controls.TextBox).Tag is VWVoucherFields)
                                            {
                                                idnameTag = new IdNameTag();
                                                idnameTag.Name = ((item as System.Windows.Controls.TextBox).Tag as VWVoucherFields).sFieldName;
                                                // A mandatory field with empty text shows the
                                                // caption plus the localized "isMandatory" text and
                                                // blocks saving, but the entry is still added with
                                                // its empty text.
                                                if (((item as System.Windows.Controls.TextBox).Tag as VWVoucherFields).bMandatory == true && ((System.Windows.Controls.TextBox)item).Text == string.Empty)
                                                {
                                                    MessageBox.Show(((item as System.Windows.Controls.TextBox).Tag as VWVoucherFields).sCaption + GlobalPref.GetResourceValueResx("isMandatory"));
                                                    bSave = false;
                                                }
                                                // The raw text is stored as a string; no conversion
                                                // to the field's data type happens here.
                                                idnameTag.Tag = ((System.Windows.Controls.TextBox)item).Text;
                                                idnameTag.ID = ((item as System.Windows.Controls.TextBox).Tag as VWVoucherFields).iFieldId;
                                                idnameTag.VWVoucherFields = (item as System.Windows.Controls.TextBox).Tag;
                                                lstControlValues.Add(idnameTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
               

                // Retreiving CheckBoxs 

                var lstCheckBoxs = source.FindChildren<System.Windows.Controls.CheckBox>();
                // Check boxes have no mandatory check, so an unchecked mandatory box never blocks
                // saving.
                if (lstCheckBoxs != null)
                {
                    foreach (var item in lstCheckBoxs)
                    {
                        if (item is FrameworkElement)
                        {
                            if (item.GetType() == typeof(System.Windows.Controls.CheckBox))
                            {
                                if (((System.Windows.Controls.CheckBox)item).Name.Length > 0)
                                {
                                    if (lstControlValues.Where(p => p.Name == ((System.Windows.Controls.CheckBox)item).Name).Count() == 0)
                                    {
                                        if ((item as System.Windows.Controls.CheckBox).Tag != null)
                                        {
                                            if ((item as System.Windows.Controls.CheckBox).Tag is VWVoucherFields)
                                            {
                                                idnameTag = new IdNameTag();
                                                idnameTag.Name = ((item as System.Windows.Controls.CheckBox).Tag as VWVoucherFields).sFieldName;
                                                // IsChecked is a nullable bool, so a three-state box
                                                // that is undetermined stores null.
                                                idnameTag.Tag = ((System.Windows.Controls.CheckBox)item).IsChecked;
                                                idnameTag.ID = ((item as System.Windows.Controls.CheckBox).Tag as VWVoucherFields).iFieldId;
                                                idnameTag.VWVoucherFields = (item as System.Windows.Controls.CheckBox).Tag;
                                                lstControlValues.Add(idnameTag);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                // Retrieving RadioButtons 

                var lstRadioButton = source.FindChildren<System.Windows.Controls.RadioButton>();
                // Each radio button is its own entry with its own field name, so a group is stored
                // as one true/false value per button rather than as a single chosen value.
                if(lstRadioButton != null)
                {
                    foreach (var item in lstRadioButton)
                    {
                        if (item is FrameworkElement)
                        {
                            if (item.GetType() == typeof(System.Windows.Controls.RadioButton))
                            {
                                if (((System.Windows.Controls.RadioButton)item).Name.Length > 0)
                                {
                                    if (lstControlValues.Where(p => p.Name == ((System.Windows.Controls.RadioButton)item).Name).Count() == 0)
                                    {
                                        if ((item as System.Windows.Controls.RadioButton).Tag != null)
                                        {
                                            if ((item as System.Windows.Controls.RadioButton).Tag is VWVoucherFields)
                                            {
                                                idnameTag = new IdNameTag();
                                                idnameTag.Name = ((item as System.Windows.Controls.RadioButton).Tag as VWVoucherFields).sFieldName;
                                                idnameTag.Tag = ((System.Windows.Controls.RadioButton)item).IsChecked;
                                                idnameTag.ID = ((item as System.Windows.Controls.RadioButton).Tag as VWVoucherFields).iFieldId;
                                                idnameTag.VWVoucherFields = (item as System.Windows.Controls.RadioButton).Tag;
                                                lstControlValues.Add(idnameTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Retreiving ComboBoxs 

                var lstComboBox = source.FindChildren<System.Windows.Controls.ComboBox>();
                var combos = source.FindChildren<System.Windows.Controls.ComboBox>();
                if (combos != null)
                {
                    var icolCombos = combos.Count();
                }

                    foreach (var item in lstComboBox)
                    {
                        if (item is FrameworkElement)
                        {
                            // Unlike the other sections this one uses "is", so derived combo types
                            // reach the checks below; the exact-type test inside limits the
                            // no-selection message to plain ComboBox instances.
                            if (item is System.Windows.Controls.ComboBox && ((System.Windows.Controls.ComboBox)item).Name.Length > 0)
                            {
                                System.Windows.Controls.ComboBox c = (System.Windows.Controls.ComboBox)item;
                                // A combo with no selection, or one filled with literal
                                // ComboBoxItem entries, is not collected at all. A mandatory
                                // plain ComboBox with no selection still shows the mandatory
                                // message and clears CanSaveRecord; an FComboBox is checked in
                                // its own section below.
                                if (c.GetType() == typeof(System.Windows.Controls.ComboBox) && c.SelectedValue == null && c.Tag is VWVoucherFields && (c.Tag as VWVoucherFields).bMandatory == true)
                                {
                                    MessageBox.Show((c.Tag as VWVoucherFields).sCaption + GlobalPref.GetResourceValueResx("isMandatory"));
                                    bSave = false;
                                }
                                if (c.SelectedValue != null && c.SelectedValue.GetType() != typeof(System.Windows.Controls.ComboBoxItem))
                                {
                                    if (lstControlValues.Where(p => p.Name == ((System.Windows.Controls.ComboBox)item).Name).Count() == 0)
                                    {
                                        if ((item as System.Windows.Controls.ComboBox).Tag != null)
                                        {
                                            if ((item as System.Windows.Controls.ComboBox).Tag is VWVoucherFields)
                                            {
                                                idnameTag = new IdNameTag();
                                                idnameTag.Name = ((item as System.Windows.Controls.ComboBox).Tag as VWVoucherFields).sFieldName;
                                                idnameTag.Tag = ((System.Windows.Controls.ComboBox)item).SelectedValue;
                                                // The cast unboxes SelectedValue as an int, so a
                                                // mandatory combo whose selected value is any other
                                                // type throws, and the catch below then empties the
                                                // whole result; a selected value of 0 counts as no
                                                // choice.
                                                if (((item as System.Windows.Controls.ComboBox).Tag as VWVoucherFields).bMandatory == true && (int)((System.Windows.Controls.ComboBox)item).SelectedValue == 0)
                                                {
                                                    MessageBox.Show(((item as System.Windows.Controls.ComboBox).Tag as VWVoucherFields).sCaption + GlobalPref.GetResourceValueResx("isMandatory"));
                                                    bSave = false;
                                                }
                                                idnameTag.ID = ((item as System.Windows.Controls.ComboBox).Tag as VWVoucherFields).iFieldId;
                                                idnameTag.VWVoucherFields = (item as System.Windows.Controls.ComboBox).Tag;
                                                lstControlValues.Add(idnameTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                #endregion

                // FTextBox values are stored as their text, with the same empty-text mandatory
                // rule as plain text boxes.
                var lstFTextBoxs = source.FindChildren<FTextBox>();

                //Retreiving FTextBoxs 

                var ftxtTextBoxs = source.FindChildren<FTextBox>();
                if (ftxtTextBoxs != null)
                {
                    var icol = ftxtTextBoxs.Count();
                }

                    foreach (var item in lstFTextBoxs)
                    {
                        if (item is FrameworkElement)
                        {
                            if (item.GetType() == typeof(FTextBox))
                            {
                                if (((FTextBox)item).Name.Length > 0)
                                {
                                    if (lstControlValues.Where(p => p.Name == ((FTextBox)item).Name).Count() == 0)
                                    {
                                        if ((item as FTextBox).Tag != null)
                                        {
                                            if ((item as FTextBox).Tag is VWVoucherFields)
                                            {
                                                idnameTag = new IdNameTag();
                                                idnameTag.Name = ((item as FTextBox).Tag as VWVoucherFields).sFieldName;
                                                idnameTag.Tag = ((FTextBox)item).Text;
                                                if (((item as FTextBox).Tag as VWVoucherFields).bMandatory == true && ((FTextBox)item).Text == string.Empty)
                                                {
                                                    MessageBox.Show(((item as FTextBox).Tag as VWVoucherFields).sCaption + " " + GlobalPref.GetResourceValueResx("isMandatory"));
                                                    bSave = false;
                                                }
                                                idnameTag.ID = ((item as FTextBox).Tag as VWVoucherFields).iFieldId;
                                                idnameTag.VWVoucherFields = (item as FTextBox).Tag;
                                                lstControlValues.Add(idnameTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                

                //Retreiving FPasswordBox 

                var lstFPasswordBoxs = source.FindChildren<FPasswordBox>();

                // Password boxes have no mandatory check.
                foreach (var item in lstFPasswordBoxs)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FPasswordBox))
                        {
                            if (((FPasswordBox)item).Name.Length > 0)
                            {
                                // A password box with empty text is not collected, so its field is
                                // absent from the list rather than present with an empty value.
                                if (((FPasswordBox)item).Text.Length > 0)
                                {
                                    if (lstControlValues.Where(p => p.Name == ((FPasswordBox)item).Name).Count() == 0)
                                    {
                                        if ((item as FPasswordBox).Tag != null)
                                        {
                                            if ((item as FPasswordBox).Tag is VWVoucherFields)
                                            {
                                                idnameTag = new IdNameTag();
                                                idnameTag.Name = ((item as FPasswordBox).Tag as VWVoucherFields).sFieldName;
                                                idnameTag.Tag = ((FPasswordBox)item).Text;
                                                idnameTag.ID = ((item as FPasswordBox).Tag as VWVoucherFields).iFieldId;
                                                idnameTag.VWVoucherFields = (item as FPasswordBox).Tag;
                                                lstControlValues.Add(idnameTag);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }               

                //Retreiving FComboBox 

                var lstFComboBox = source.FindChildren<FComboBox>();


                // This section does not require a non-empty Name, so an unnamed FComboBox is
                // collected when no earlier entry has an empty field name.
                foreach (var item in lstFComboBox)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FComboBox))
                        {
                            if (lstControlValues.Where(p => p.Name == ((FComboBox)item).Name).Count() == 0)
                            {
                                if (item is FComboBox)
                                {
                                    if ((item as FComboBox).Tag != null)
                                    {
                                        if ((item as FComboBox).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();
                                            idnameTag.Name = ((item as FComboBox).Tag as VWVoucherFields).sFieldName;
                                            // What is stored depends on the field's data type:
                                            // Combo fields keep the typed or selected text, List
                                            // fields keep the selected position.
                                            if (((item as FComboBox).Tag as VWVoucherFields).iDataTypeId == (Int16)ETransactionFieldTypes.Combo)
                                            {
                                                if (((item as FComboBox).Tag as VWVoucherFields).bMandatory == true && ((FComboBox)item).Text == string.Empty)
                                                {
                                                    MessageBox.Show(((item as FComboBox).Tag as VWVoucherFields).sCaption + GlobalPref.GetResourceValueResx("isMandatory"));
                                                    bSave = false;
                                                }
                                                // For a Combo field, free text the user typed is
                                                // kept even if it matches no item.
                                                idnameTag.Tag = ((FComboBox)item).Text;
                                            }
                                            else if (((item as FComboBox).Tag as VWVoucherFields).iDataTypeId == (Int16)ETransactionFieldTypes.List)
                                            {
                                                if (((item as FComboBox).Tag as VWVoucherFields).bMandatory == true && ((FComboBox)item).SelectedIndex == -1)
                                                {
                                                    MessageBox.Show(((item as FComboBox).Tag as VWVoucherFields).sCaption + GlobalPref.GetResourceValueResx("isMandatory"));
                                                    bSave = false;
                                                }
                                                // For a List field the stored value is the index, so
                                                // -1 is stored when nothing is selected (after the
                                                // mandatory message if the field is mandatory).
                                                idnameTag.Tag = ((FComboBox)item).SelectedIndex;
                                            }
                                            // When the data type is neither Combo nor List, no
                                            // value is assigned to Tag, but the entry is still
                                            // added with name and id.
                                            idnameTag.ID = ((item as FComboBox).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FComboBox).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }



                var lstFOptionControl = source.FindChildren<FOptionControl>();

                foreach (var item in lstFOptionControl)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FOptionControl))
                        {
                            if (((FOptionControl)item).Name.Length > 0)
                            {
                                if (lstControlValues.Where(p => p.Name == ((FOptionControl)item).Name).Count() == 0)
                                {
                                    if ((item as FOptionControl).Tag != null)
                                    {
                                        if ((item as FOptionControl).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();
                                            // A positive SelectedID takes priority over any text;
                                            // for example SelectedID 7 with text "abc" stores the
                                            // number 7.
                                            if (((FOptionControl)item).SelectedID > 0)
                                            {
                                                if (((item as FOptionControl).Tag as VWVoucherFields).bMandatory == true && ((FOptionControl)item).SelectedID == 0)
                                                {
                                                    MessageBox.Show(((item as FOptionControl).Tag as VWVoucherFields).sCaption + " " + GlobalPref.GetResourceValueResx("isMandatory"));
                                                    bSave = false;
                                                }
                                                idnameTag.Tag = ((FOptionControl)item).SelectedID;
                                            }
                                            else if (((FOptionControl)item).SelectedID <= 0 && ((FOptionControl)item).Text.Length > 0)
                                            {
                                                idnameTag.Tag = ((FOptionControl)item).Text;
                                            }
                                            else if (((item as FOptionControl).Tag as VWVoucherFields).bMandatory == true && ((FOptionControl)item).Text.Length == 0)
                                            {
                                                MessageBox.Show(((item as FOptionControl).Tag as VWVoucherFields).sCaption + " " + GlobalPref.GetResourceValueResx("isMandatory"));
                                                bSave = false;
                                            }
                                            // The entry is added in every branch, so an empty
                                            // optional field still appears in the list, with no
                                            // value assigned to Tag.
                                            idnameTag.Name = ((item as FOptionControl).Tag as VWVoucherFields).sFieldName;
                                            idnameTag.ID = ((item as FOptionControl).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FOptionControl).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                //Retreiving FDateTimePicker 

                var lstFDateTimePicker = source.FindChildren<FDateTimePicker>();

                foreach (var item in lstFDateTimePicker)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FDateTimePicker))
                        {
                            if (((FDateTimePicker)item).Name.Length > 0)
                            {
                                if (lstControlValues.Where(p => p.Name == ((FDateTimePicker)item).Name).Count() == 0)
                                {
                                    if ((item as FDateTimePicker).Tag != null)
                                    {
                                        if ((item as FDateTimePicker).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();

                                            idnameTag.Name = ((item as FDateTimePicker).Tag as VWVoucherFields).sFieldName;
                                            // Date is stored as the control gives it; the write
                                            // path converts it back with Convert.ToInt32, so it is
                                            // expected to be an integer-convertible value.
                                            idnameTag.Tag = ((FDateTimePicker)item).Date;
                                            idnameTag.ID = ((item as FDateTimePicker).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FDateTimePicker).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                //Retreiving FTimePickerControl 

                var lstFTimePickerControl = source.FindChildren<FTimePickerControl>();

                foreach (var item in lstFTimePickerControl)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FTimePickerControl))
                        {
                            if (((FTimePickerControl)item).Name.Length > 0)
                            {
                                if (lstControlValues.Where(p => p.Name == ((FTimePickerControl)item).Name).Count() == 0)
                                {
                                    if ((item as FTimePickerControl).Tag != null)
                                    {
                                        if ((item as FTimePickerControl).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();
                                            idnameTag.Name = ((item as FTimePickerControl).Tag as VWVoucherFields).sFieldName;
                                            // Time is stored as given; the write path restores it
                                            // through Convert.ToInt32.
                                            idnameTag.Tag = ((FTimePickerControl)item).Time;
                                            idnameTag.ID = ((item as FTimePickerControl).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FTimePickerControl).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #region " Document Control "

                var lstDocumentControls = source.FindChildren<FDocumentControl>();

                foreach (var item in lstDocumentControls)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FDocumentControl))
                        {
                            if (((FDocumentControl)item).Name.Length > 0)
                            {
                                if (lstControlValues.Where(p => p.Name == ((FDocumentControl)item).Name).Count() == 0)
                                {
                                    if ((item as FDocumentControl).Tag != null)
                                    {
                                        if ((item as FDocumentControl).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();
                                            idnameTag.Name = ((item as FDocumentControl).Tag as VWVoucherFields).sFieldName;
                                            // Only the document name is stored here, not its
                                            // content; the write path expects a different shape
                                            // (an IdNamePair with the bytes in Tag).
                                            idnameTag.Tag = ((FDocumentControl)item).DocName;
                                            idnameTag.ID = ((item as FDocumentControl).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FDocumentControl).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                #region " Spin Controls "
                //Retreiving Spin Controls 
                var lstSpinControl = source.FindChildren<FSpinControl>();

                foreach (var item in lstSpinControl)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FSpinControl))
                        {
                            if (((FSpinControl)item).Name.Length > 0)
                            {
                                if (lstControlValues.Where(p => p.Name == ((FSpinControl)item).Name).Count() == 0)
                                {
                                    if ((item as FSpinControl).Tag != null)
                                    {
                                        if ((item as FSpinControl).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();
                                            idnameTag.Name = ((item as FSpinControl).Tag as VWVoucherFields).sFieldName;
                                            // The spin control's Value is stored, while the write
                                            // path restores it through the Text property.
                                            idnameTag.Tag = ((FSpinControl)item).Value;
                                            idnameTag.ID = ((item as FSpinControl).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FSpinControl).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                
                #region " Slider Controls "
                //Retreiving Slider Controls 
                var lstSliders = source.FindChildren<FSlider>();

                foreach (var item in lstSliders)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FSlider))
                        {
                            if (((FSlider)item).Name.Length > 0)
                            {
                                if (lstControlValues.Where(p => p.Name == ((FSlider)item).Name).Count() == 0)
                                {
                                    if ((item as FSlider).Tag != null)
                                    {
                                        if ((item as FSlider).Tag is VWVoucherFields)
                                        {
                                            idnameTag = new IdNameTag();
                                            idnameTag.Name = ((item as FSlider).Tag as VWVoucherFields).sFieldName;
                                            idnameTag.Tag = ((FSlider)item).Value;
                                            idnameTag.ID = ((item as FSlider).Tag as VWVoucherFields).iFieldId;
                                            idnameTag.VWVoucherFields = (item as FSlider).Tag;
                                            lstControlValues.Add(idnameTag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

            }
            catch (Exception exc)
            {
                // Any failure discards everything gathered so far; CanSaveRecord keeps whatever
                // value it had reached when the exception was thrown.
                lstControlValues.Clear();
                System.Windows.MessageBox.Show(exc.Message);
            }


            // Never null; it is empty when nothing qualified or when an exception occurred.
            return lstControlValues;

        }

        /// <summary>
        /// to get the list of tag names of controls from preferences
        /// </summary>
        public static List<IdNamePair> GetTagNames()
        {
            // Both ids come from the Inventory preference category, read at positions 0 and 1.
            int m_iFaTag = 0;
            int m_iInvTag = 0;

            m_iFaTag = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, 0);
            m_iInvTag = TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Inventory, 1);

            IdNamePair[] tag;
            // Throws if the application property is missing or is not an IdNamePair array; the
            // exception is not caught here, but it is caught when this runs inside
            // SetDataToControls.
            tag = (IdNamePair[])Application.Current.Properties["Masters"];
            List<IdNamePair> lstTags = new List<IdNamePair>();
            IdNamePair idNamePair = new IdNamePair();
            string strValue = string.Empty;

            // The first master with a matching ID supplies the name; when no master has the ID, no
            // entry is added for it.
            if (tag.Where(p => p.ID == m_iFaTag).Count() > 0)
            {
                idNamePair = new IdNamePair();
                strValue = tag.Where(p => p.ID == m_iFaTag).ToArray()[0].Name.ToString();

                idNamePair.ID = m_iFaTag;
                idNamePair.Name = strValue;
                // The fixed Tag string is the entry name that SetDataToControls later looks up in
                // the value list for a control matched by this master's name.
                idNamePair.Tag = "iFaTag";
                lstTags.Add(idNamePair);
            }

            //Inv Tag
            if (tag.Where(p => p.ID == m_iInvTag).Count() > 0)
            {
                idNamePair = new IdNamePair();
                strValue = tag.Where(p => p.ID == m_iInvTag).ToArray()[0].Name.ToString();

                idNamePair.ID = m_iInvTag;
                idNamePair.Name = strValue;
                idNamePair.Tag = "iInvTag";
                lstTags.Add(idNamePair);
            }
            // Holds zero, one or two pairs; when both preference ids are equal and found, two
            // pairs share the same Name.
            return lstTags;
        }

        /// <summary>
        /// to get the child visuals of the dependency object
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source) where T : DependencyObject
        {
            // A depth-first, pre-order walk: a child is yielded before its own descendants, and
            // siblings follow in the order GetChildObjects gives them. A null source yields
            // nothing.
            if (source != null)
            {
                var childs = GetChildObjects(source);
                // The recursion also descends into children that match T, so a matching control
                // nested inside another matching control is yielded too.
                foreach (DependencyObject child in childs)
                {
                    //analyze if children match the requested type
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    //recurse tree
                    foreach (T descendant in FindChildren<T>(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the tree per node: framework and content elements give their logical children,
        /// so template parts that exist only in the visual tree are not reached through them; other
        /// nodes fall back to the visual tree.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
        {
            if (parent == null) yield break;

            if (parent is ContentElement || parent is FrameworkElement)
            {
                //use the logical tree for content / framework elements
                foreach (object obj in LogicalTreeHelper.GetChildren(parent))
                {
                    // Logical children can be plain objects such as strings; only dependency
                    // objects are passed on to the walk.
                    if (obj is DependencyObject)
                        yield return (DependencyObject)obj;
                }
            }
            else
            {
                //use the visual tree per default
                int count = VisualTreeHelper.GetChildrenCount(parent);
                // The visual tree is used only for nodes that are neither framework nor content
                // elements.
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }

        /// <summary>
        /// Matches each entry to the control whose Name equals the entry's Name and assigns the
        /// value with a type-specific conversion; when several entries share a name, the first one
        /// is used. Sections run in a fixed order and any exception shows its message and stops the
        /// remaining assignments, while controls already set keep their new values.
        /// </summary>
        public static void SetDataToControls(DependencyObject source, List<IdNameTag> lstIdNames)
        {
            try
            {
                // A null list leaves every control unchanged; an empty list also changes nothing
                // since no name matches.
                if (lstIdNames == null)
                {
                    return;
                }

                #region " System Controls "
                // As in the read path, the exact-type checks skip derived classes in each section.
                foreach (var item in source.FindChildren<System.Windows.Controls.TextBox>())
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(System.Windows.Controls.TextBox))
                        {
                            System.Windows.Controls.TextBox txt = (System.Windows.Controls.TextBox)item;
                            if (lstIdNames.Where(p => p.Name == txt.Name).Count() > 0)
                            {
                                // ToString requires a non-null Tag; a null value throws and ends
                                // the whole write at this point.
                                txt.Text = lstIdNames.Where(p => p.Name == txt.Name).ToArray()[0].Tag.ToString();
                            }
                        }
                    }
                }
                foreach (var item in source.FindChildren<System.Windows.Controls.CheckBox>())
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(System.Windows.Controls.CheckBox))
                        {
                            System.Windows.Controls.CheckBox chk = (System.Windows.Controls.CheckBox)item;
                            if (lstIdNames.Where(p => p.Name == chk.Name).Count() > 0)
                            {
                                // Convert.ToBoolean maps null to false and parses strings such as
                                // "True"; a string it cannot parse throws and ends the write.
                                chk.IsChecked = Convert.ToBoolean(lstIdNames.Where(p => p.Name == chk.Name).ToArray()[0].Tag);
                            }
                        }
                    }
                }
                foreach (var item in source.FindChildren<System.Windows.Controls.RadioButton>())
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(System.Windows.Controls.RadioButton))
                        {
                            System.Windows.Controls.RadioButton rd = (System.Windows.Controls.RadioButton)item;
                            if (lstIdNames.Where(p => p.Name == rd.Name).Count() > 0)
                            {
                                rd.IsChecked = Convert.ToBoolean(lstIdNames.Where(p => p.Name == rd.Name).ToArray()[0].Tag);
                            }
                        }
                    }
                }
                foreach (var item in source.FindChildren<System.Windows.Controls.ComboBox>())
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(System.Windows.Controls.ComboBox))
                        {
                            System.Windows.Controls.ComboBox cmb = (System.Windows.Controls.ComboBox)item;
                            if (lstIdNames.Where(p => p.Name == cmb.Name).Count() > 0)
                            {
                                // The stored object is assigned as-is, so it must equal one of the
                                // combo's item values for a selection to appear.
                                cmb.SelectedValue = lstIdNames.Where(p => p.Name == cmb.Name).ToArray()[0].Tag;
                            }
                        }
                    }
                }
                #endregion
                
                var lstFTextBoxs = source.FindChildren<FTextBox>();

                var ftxtTextBoxs = source.FindChildren<FTextBox>();
                if (ftxtTextBoxs != null)
                {
                    var i = ftxtTextBoxs.Count();
                }
                foreach (var item in lstFTextBoxs)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FTextBox))
                        {
                            FTextBox txt = (FTextBox)item;
                            if (lstIdNames.Where(p => p.Name == txt.Name).Count() > 0)
                            {
                                txt.Text = lstIdNames.Where(p => p.Name == txt.Name).ToArray()[0].Tag.ToString();
                            }
                        }
                    }
                }

                //Retreiving FPasswordBox 

                var lstFPasswordBoxs = source.FindChildren<FPasswordBox>();
                foreach (var item in lstFPasswordBoxs)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FPasswordBox))
                        {
                            FPasswordBox fpwdtxt = (FPasswordBox)item;
                            if (lstIdNames.Where(p => p.Name == fpwdtxt.Name).Count() > 0)
                            {
                                fpwdtxt.Text = lstIdNames.Where(p => p.Name == fpwdtxt.Name).ToArray()[0].Tag.ToString();
                            }
                        }
                    }
                }

                //Retreiving FComboBox 

                var lstFComboBox = source.FindChildren<FComboBox>();
                var fcmb = source.FindChildren<FComboBox>();
                if (fcmb != null)
                {
                    var icol = fcmb.Count();
                }

                    // Combo boxes whose Tag is null are left untouched even when an entry matches
                    // their name.
                    foreach (var item in lstFComboBox)
                    {
                        if (item is FrameworkElement)
                        {
                            if (item.GetType() == typeof(FComboBox))
                            {
                                FComboBox cmb = (FComboBox)item;
                                if (cmb.Tag != null)
                                {
                                    if (lstIdNames.Where(p => p.Name == cmb.Name).Count() > 0)
                                    {
                                        object uk = lstIdNames.Where(p => p.Name == cmb.Name).ToArray()[0].Tag;
                                        // Tag must be a VWVoucherFields here, since only a null
                                        // check is done above. List fields accept only a boxed
                                        // int; any other value is ignored. Combo fields take any
                                        // non-null value as text, and a numeric one also selects
                                        // the item with that value.
                                        if ((cmb.Tag as VWVoucherFields).iDataTypeId == (Int16)ETransactionFieldTypes.List)
                                        {
                                            if (uk != null)
                                            {
                                                if (uk is int)
                                                {
                                                    // Only a boxed int sets the index; for example a
                                                    // stored 2 selects the third item, while a string
                                                    // "2" is ignored.
                                                    cmb.SelectedIndex = Convert.ToInt32(uk);
                                                }
                                            }
                                        }
                                        else if ((cmb.Tag as VWVoucherFields).iDataTypeId == (Int16)ETransactionFieldTypes.Combo)
                                        {
                                            if (uk != null)
                                            {
                                                cmb.Text = uk.ToString();
                                            }
                                            // Any value whose string form parses as an int also
                                            // selects by value; for example "12" sets the text to
                                            // "12" and then SelectedValue to 12, while "abc" only
                                            // sets the text.
                                            if (int.TryParse(Convert.ToString(uk), out _))
                                            {
                                                cmb.SelectedValue = Convert.ToInt32(uk);
                                            }
                                        }
                                        else
                                        {
                                            // For other data types the value is converted with
                                            // Convert.ToInt32, so null gives 0 and a non-numeric
                                            // string throws and ends the write.
                                            cmb.SelectedValue = Convert.ToInt32(uk);
                                        }
                                    }
                                }
                            }
                        }
                    }
                var lstFOptionControl = source.FindChildren<FOptionControl>();

                foreach (var item in lstFOptionControl)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FOptionControl))
                        {
                            FOptionControl opt = (FOptionControl)item;
                            if (lstIdNames.Where(p => p.Name == opt.Name).Count() > 0)
                            {
                                object tg = lstIdNames.Where(p => p.Name == opt.Name).ToArray()[0].Tag;
                                if (tg != null)
                                {
                                    // Only a boxed int sets the selection; text values stored by
                                    // the read path for typed option text are not restored.
                                    if (tg is int)
                                    {
                                        opt.SelectedID = Convert.ToInt32(tg);
                                    }
                                }

                            }

                        }
                    }
                }
                var lstFOptionControl1 = source.FindChildren<FOptionControl>();


                // A second pass over option controls, run after the name-based pass so its
                // assignment takes effect last when both apply.
                List<IdNamePair> lstTags = new List<IdNamePair>();
                lstTags = GetTagNames();

                foreach (var item in lstFOptionControl1)
                {
                    string sName = string.Empty;
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FOptionControl))
                        {
                            FOptionControl opt = (FOptionControl)item;
                            if (lstTags.Where(p => p.Name == opt.Name).Count() > 0)
                            {
                                // A control is matched when its Name equals a master's name from
                                // GetTagNames, and the entry looked up is then "iFaTag" or
                                // "iInvTag" rather than the control's own name.
                                sName = lstTags.Where(p => p.Name == opt.Name).ToArray()[0].Tag.ToString();
                                if (lstIdNames.Where(p => p.Name == sName).Count() > 0)
                                {
                                    object tg = lstIdNames.Where(p => p.Name == sName).ToArray()[0].Tag;
                                    if (tg != null)
                                    {
                                        if (tg is int)
                                        {
                                            // Example: if the first inventory preference gives id
                                            // 5 and the master with id 5 is named "X", an option
                                            // control named "X" takes the boxed int stored under
                                            // the entry named "iFaTag".
                                            opt.SelectedID = Convert.ToInt32(tg);
                                        }
                                    }
                                }
                            }

                        }
                    }

                }

                var lstFDateTimePicker = source.FindChildren<FDateTimePicker>();

                foreach (var item in lstFDateTimePicker)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FDateTimePicker))
                        {
                            FDateTimePicker dtp = (FDateTimePicker)item;
                            if (lstIdNames.Where(p => p.Name == dtp.Name).Count() > 0)
                            {
                                // Convert.ToInt32 turns a null value into 0 and throws on a
                                // non-numeric string, which ends the write.
                                dtp.Date = Convert.ToInt32(lstIdNames.Where(p => p.Name == dtp.Name).ToArray()[0].Tag);
                            }
                        }
                    }
                }

                var lstFTimePickerControl = source.FindChildren<FTimePickerControl>();

                foreach (var item in lstFTimePickerControl)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FTimePickerControl))
                        {
                            FTimePickerControl tp = (FTimePickerControl)item;
                            if (lstIdNames.Where(p => p.Name == tp.Name).Count() > 0)
                            {
                                // Same conversion rules as the date picker: null gives 0, a
                                // non-numeric string throws.
                                tp.Time = Convert.ToInt32(lstIdNames.Where(p => p.Name == tp.Name).ToArray()[0].Tag);
                            }
                        }
                    }
                }

                var lstFDocumentControl = source.FindChildren<FDocumentControl>();

                foreach (var item in lstFDocumentControl)
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FDocumentControl))
                        {
                            FDocumentControl doc = (FDocumentControl)item;
                            if (lstIdNames.Where(p => p.Name == doc.Name).Count() > 0)
                            {
                                // The value must be an IdNamePair; any other value, such as a
                                // plain name string, gives null here and the control is left as it
                                // was.
                                IdNamePair idDoc = lstIdNames.Where(p => p.Name == doc.Name).ToArray()[0].Tag as IdNamePair;
                                if (idDoc != null && idDoc.Name != null && idDoc.Tag != null)
                                {
                                    doc.DocName = idDoc.Name;
                                    // Both the name and a non-null Tag are required; a Tag that is
                                    // not a byte array still passes the check and sets ByteSource
                                    // to null.
                                    doc.ByteSource = idDoc.Tag as byte[];
                                }
                            }
                        }
                    }
                }

                #region " Spin Controls "
                foreach (var item in source.FindChildren<FSpinControl>())
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FSpinControl))
                        {
                            FSpinControl spinCtrl = (FSpinControl)item;
                            if (lstIdNames.Where(p => p.Name == spinCtrl.Name).Count() > 0)
                            {
                                // The value is written as text, so a null value throws and ends
                                // the write.
                                spinCtrl.Text = lstIdNames.Where(p => p.Name == spinCtrl.Name).ToArray()[0].Tag.ToString();
                            }
                        }
                    }
                }
                #endregion

                #region " Slider Controls "
                foreach (var item in source.FindChildren<FSlider>())
                {
                    if (item is FrameworkElement)
                    {
                        if (item.GetType() == typeof(FSlider))
                        {
                            FSlider spinCtrl = (FSlider)item;
                            if (lstIdNames.Where(p => p.Name == spinCtrl.Name).Count() > 0)
                            {
                                spinCtrl.Value = Convert.ToDouble(lstIdNames.Where(p => p.Name == spinCtrl.Name).ToArray()[0].Tag);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception exc)
            {
                // Exceptions are reported but not rethrown, so callers cannot tell that only some
                // controls were filled.
                System.Windows.MessageBox.Show(exc.Message);
            }
        }
        #endregion



    }
}
