/*
 * Builds a two-column property editor in grdMain from an array of PropertyClass descriptions. Each
 * property becomes a read-only name TextBox tagged with its BindingName, followed directly in
 * grdMain.Children by an editor chosen by its ColumnType, optionally under bold group header rows.
 * The value lookups and focus tracking rely on that order: they find the name box by its Tag and
 * treat the next child as its editor. Focusing a row sets CurrentProperty and highlights its name
 * box, and editor changes are forwarded as the SelectionChanged, OnLeave and OnClick events.
 * LoadWindow must run after Source and OrderByGroup are set and before any lookup; most handlers
 * and lookups catch exceptions and keep only the message in m_strError.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Focus.Common.DataStructs;

namespace FControls
{
	/// <summary>
	/// Interaction logic for FPropertyWindow.xaml
	/// </summary>
	public partial class FPropertyWindow : UserControl
	{
		/// <summary>
		/// Brush painted behind the name box of the focused row; Control_GotFocus applies it and
		/// resets the previous name box to white.
		/// </summary>
		private Brush m_brGroup = Brushes.CornflowerBlue;

		public FPropertyWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// BindingName of the row last focused or clicked; GetCurrentValue and
		/// GetCurrentValueCustom compare it as a string with each name box's Tag.
		/// </summary>
		public string CurrentProperty
		{
			get;
			set;
		}

		/// <summary>
		/// When true, LoadWindow lists properties under sorted group headers; when false, it builds
		/// one flat list sorted by PropertyName. Setting it alone does not rebuild; the toolbar
		/// handlers call LoadWindow after flipping it.
		/// </summary>
		public bool OrderByGroup
		{
			get;
			set;
		}

		/// <summary>
		/// Property descriptions read by LoadWindow; when this is null, LoadWindow leaves grdMain
		/// as it is.
		/// </summary>
		public PropertyClass[] Source
		{
			get;
			set;
		}

		/// <summary>
		/// Object whose public properties UpdateValueFromData copies to or from the editors,
		/// matched by property name against each row's Tag.
		/// </summary>
		public object Data 
		{
			get;
			set;
		}

		public string FieldName
		{
			set
			{
				this.txtFieldName.Text = value;
			}
		}

		public IdNamePair[] Fields
		{
			set
			{
				m_arrFields = value;
			}
		}

		/// <summary>
		/// Returns the same array instance that SetValueFromId updates in place, so a caller
		/// holding it sees edits stored by the change handlers.
		/// </summary>
		public IdValuePair[] Values
		{
			get
			{
				return m_arrValues;
			}
			set
			{
				m_arrValues = value;
			}
		}

		public IdValuePair[] ItemSouce
		{
			set
			{
				m_arrItemSource = value;
			}
		}

		public IdValuePair[] GroupSouce
		{
			set
			{
				m_arrGroupSource = value;
			}
		}

		/// <summary>
		/// Click handler of an Expand row's "..." button. The button's GotFocus bubbles to the
		/// row's StackPanel, whose handler normally points m_prevElement at this row's name box
		/// first, and CurrentProperty is taken from it before OnClick is raised. If m_prevElement
		/// is still null, reading its Tag throws, the message goes to m_strError and OnClick is
		/// skipped.
		/// </summary>
		private void FPropertyWindow_Click(object sender, RoutedEventArgs e)
		{
			if (OnClick != null)
			{
				try
				{
					CurrentProperty = Convert.ToString((m_prevElement as TextBox).Tag);
					OnClick(sender, e);
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
		}

		/// <summary>
		/// Stores the edited text or date into the matching m_arrValues entry, reading the Tag as
		/// an int field id, then raises OnLeave. The type checks are exact, so a subclass of these
		/// controls stores nothing but still raises the event. Without an OnLeave subscriber
		/// nothing happens at all. A non-numeric Tag throws in Convert.ToInt32, so OnLeave is
		/// skipped and only m_strError is set.
		/// </summary>
		private void FText_LostFocus(object sender, RoutedEventArgs e)
		{
			if (OnLeave != null)
			{
				try
				{
					if (sender.GetType() == typeof(TextBox))
					{
						this.SetValueFromId(Convert.ToInt32((sender as TextBox).Tag), (sender as TextBox).Text);
					}
					else if (sender.GetType() == typeof(FTextBox))
					{
						this.SetValueFromId(Convert.ToInt32((sender as FTextBox).Tag), (sender as FTextBox).Text);

					}
					else if (sender.GetType() == typeof(FDateTimePicker))
					{
						this.SetValueFromId(Convert.ToInt32((sender as FDateTimePicker).Tag), (sender as FDateTimePicker).SelectedDate);

					}
					OnLeave(sender, e);
				}
				catch(Exception ex)
				{
					m_strError = ex.Message;
				}
			}
		}


		/// <summary>
		/// Combo counterpart of FText_LostFocus: a plain ComboBox stores its SelectedValue (the ID
		/// for a NumberList row), FColorCombo its int colour and FFontCombo its font name, then
		/// SelectionChanged is raised.
		/// </summary>
		private void FCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
			{
				try
				{
					//Set Value FieldValue in Popup
					if (sender.GetType() == typeof(ComboBox))
					{
						this.SetValueFromId(Convert.ToInt32((sender as ComboBox).Tag), (sender as ComboBox).SelectedValue);
					}
					else if (sender.GetType() == typeof(FColorCombo))
					{
						this.SetValueFromId(Convert.ToInt32((sender as FColorCombo).Tag), (sender as FColorCombo).IntColor);
					}
					else if (sender.GetType() == typeof(FFontCombo))
					{
						this.SetValueFromId(Convert.ToInt32((sender as FFontCombo).Tag), (sender as FFontCombo).FontName);
					}
					SelectionChanged(sender, e);
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
		}

		/// <summary>
		/// Finds the row whose name-box Tag converts to iFieldId and writes Value into the next
		/// child, which is that row's editor. Each step runs in its own try, so a non-numeric Tag
		/// throws, is caught, and the scan moves on to the next child. Editors of other types (date
		/// picker, font bar, Expand panel) are found but left unchanged.
		/// </summary>
		public void SetCurrentValue(int iFieldId, object Value)
		{
			for (int iIndex = 0; iIndex < grdMain.Children.Count; iIndex++)
			{
				try
				{
					// The exact type test skips group header TextBlocks and every editor except
					// plain TextBox editors; a SingleLineText editor has no Tag, so it fails the
					// Tag check below.
					if (grdMain.Children[iIndex].GetType() == typeof(TextBox))
					{
						if ((grdMain.Children[iIndex] as TextBox).Tag != null && Convert.ToInt32((grdMain.Children[iIndex] as TextBox).Tag) == iFieldId)
						{
							if (grdMain.Children[iIndex + 1].GetType() == typeof(TextBox))
							{
								(grdMain.Children[iIndex + 1] as TextBox).Text = Convert.ToString(Value);
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FTextBox))
							{
								// Integer boxes get Value rounded by Convert.ToInt32 (2.6 becomes
								// "3"); decimal boxes get its double form.
								if ((grdMain.Children[iIndex + 1] as FTextBox).TextBoxType == FTextBox.FTextBoxType.Integer)
								{
									(grdMain.Children[iIndex + 1] as FTextBox).Text = Convert.ToInt32(Value).ToString();
								}
								else
								{
									(grdMain.Children[iIndex + 1] as FTextBox).Text = Convert.ToDouble(Value).ToString();
								}
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(ComboBox))
							{
								// nJ ends as the index of the matching item, or as
								// arrtIdNamePair.Length when no item matches.
								int nJ = -1;
								// Boolean rows use a string array as ItemsSource, so this cast
								// gives null for them.
								IdNamePair[] arrtIdNamePair = (grdMain.Children[iIndex + 1] as ComboBox).ItemsSource as IdNamePair[];
								// A Boolean row holds the plain strings "True" and "False".
								if (arrtIdNamePair == null)
								{
									(grdMain.Children[iIndex + 1] as ComboBox).SelectedItem = Convert.ToString(Value);
									// This break ends the whole scan over children, not just this
									// branch, because the row has been found.
									break;
								}
								// An int value is matched by ID and anything else by Name; a null
								// Value throws here, is caught, and the scan continues.
								if (Value.GetType() == typeof(int))
								{
									for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
									{
										if (arrtIdNamePair[nJ].ID == Convert.ToInt32(Value))
										{
											break;
										}
									}
								}
								else
								{
									for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
									{
										if (arrtIdNamePair[nJ].Name == Convert.ToString(Value))
										{
											break;
										}
									}
								}
								// Fallback when nothing matched: the value is read as a number and
								// matched by ID. Example: with items {1,"Low"} and {2,"High"} and
								// Value "2", no Name equals "2", so nJ is 2; then
								// Convert.ToInt32("2") matches ID 2 and index 1 is selected. A
								// non-numeric string throws here and leaves the selection
								// unchanged.
								if (nJ >= arrtIdNamePair.Length)
								{
									for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
									{
										if (arrtIdNamePair[nJ].ID == Convert.ToInt32(Value))
										{
											break;
										}
									}
								}
								(grdMain.Children[iIndex + 1] as ComboBox).SelectedIndex = nJ;
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FColorCombo))
							{
								(grdMain.Children[iIndex + 1] as FColorCombo).IntColor = Convert.ToInt32(Value);
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FFontCombo))
							{
								(grdMain.Children[iIndex + 1] as FFontCombo).FontName = Convert.ToString(Value);
							}
							// Only the first row with a matching Tag is updated.
							break;
						}
					}
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
		}

		/// <summary>
		/// Linear search of m_arrValues that returns the Value of the first entry with this ID, or
		/// null when the array is null or holds no such ID.
		/// </summary>
		private object GetValueFromId(int iFieldId)
		{
			if (m_arrValues != null)
			{
				foreach (IdValuePair idVP in m_arrValues)
				{
					if (idVP.ID == iFieldId)
					{
						return idVP.Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Overwrites Value on the first m_arrValues entry with this ID. Because foreach assigns
		/// through idVP, IdValuePair must be a reference type, so the change is visible through
		/// Values. An unknown ID or a null array changes nothing.
		/// </summary>
		private void SetValueFromId(int iFieldId, object objValue)
		{
			if (m_arrValues != null)
			{
				foreach (IdValuePair idVP in m_arrValues)
				{
					if (idVP.ID == iFieldId)
					{
						idVP.Value = objValue;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Looks up the list stored for a field id in m_arrItemSource; the entry's Value must be an
		/// IdNamePair[] or the cast throws InvalidCastException.
		/// </summary>
		private IdNamePair[] GetItemSourceFromId(int iFieldId)
		{
			if (m_arrItemSource != null)
			{
				foreach (IdValuePair idVP in m_arrItemSource)
				{
					if (idVP.ID == iFieldId)
					{
						return (IdNamePair[])idVP.Value;
					}
				}

			}
			return null;
		}

		/// <summary>
		/// Raised after a combo editor changes its selection; sender is the editor.
		/// </summary>
		public event System.Windows.Controls.SelectionChangedEventHandler SelectionChanged;

		/// <summary>
		/// Raised when a text, number or date editor loses focus.
		/// </summary>
		public event System.Windows.RoutedEventHandler OnLeave;

		/// <summary>
		/// Raised by an Expand row's "..." button after CurrentProperty has been set.
		/// </summary>
		public event System.Windows.RoutedEventHandler OnClick;

		/// <summary>
		/// Rebuilds the grid from Source. nIndex is the next free grid row: each header and each
		/// property adds one 24-high RowDefinition and advances it, so rows and RowDefinitions stay
		/// in step. Column definitions are not cleared, and the Expand case reads
		/// ColumnDefinitions[0], so the grid needs at least one defined column.
		/// </summary>
		public void LoadWindow()
		{
			int		nIndex = 0;
			PropertyClass[] arrprTemp = null;
			
			if(Source != null)
			{
				// Clearing removes the old editors with their handlers, and m_prevElement keeps
				// pointing at a removed name box until the next focus.
				grdMain.Children.Clear();
				grdMain.RowDefinitions.Clear();

				// A single empty group means one pass with no header row over every property,
				// which gives the flat alphabetical layout.
				string[] arrstrGroup = new string[] { string.Empty };

				if(OrderByGroup)
				{
					// Sorted, distinct group names; each GroupName must be non-null, because
					// pg.Length is read below.
					arrstrGroup = Source.ToList().OrderBy(p => p.GroupName).Select(p => p.GroupName).Distinct().ToArray();
				}
				foreach (string pg in arrstrGroup)
				{
					//Write a row for group name
					if (pg.Length > 0)
					{
						// The header is a TextBlock, not a TextBox, so the Tag scans and focus
						// tracking pass over it; properties with an empty group name are still
						// listed, just without a header.
						RowDefinition	rdNewRow = new RowDefinition();
						rdNewRow.Height = new GridLength(24);
						grdMain.RowDefinitions.Add(rdNewRow);
						TextBlock txtHeader = new TextBlock();
						txtHeader.Text = pg;
						txtHeader.FontWeight = FontWeights.Bold;
						txtHeader.Background = this.TryFindResource("FGrdHeader") as Brush;
						grdMain.Children.Add(txtHeader);
						Grid.SetRow(txtHeader, nIndex++);
						Grid.SetColumn(txtHeader, 0);
						Grid.SetColumnSpan(txtHeader, 2);
					}

					// The ungrouped layout sorts all of Source by PropertyName; the grouped layout
					// takes only this group's properties.
					if (!OrderByGroup)
					{
						arrprTemp = Source.OrderBy(p => p.PropertyName).ToArray();
					}
					else
					{
						arrprTemp = Source.Where(p => p.GroupName == pg).OrderBy(p => p.PropertyName).ToArray();
					}
					foreach (PropertyClass pc in arrprTemp)
					{
						//Create RowDefinition for Property
						RowDefinition	rdNewRow1 = new RowDefinition();
						rdNewRow1.Height = new GridLength(24);
						grdMain.RowDefinitions.Add(rdNewRow1);

						//First ColumnDefinition in Property Row Definition
						TextBox	txtPropertyName = new TextBox();
						// The name box is read-only and skipped by Tab, but it still takes focus
						// on click so the row can be selected.
						txtPropertyName.IsReadOnly = true;
						txtPropertyName.IsTabStop = false;

						// The BindingName in Tag is the key every lookup matches; the row's editor
						// must be the very next child added to grdMain, which each case below does
						// straight away.
						txtPropertyName.Tag = pc.BindingName;
						txtPropertyName.Text = pc.PropertyName;
						txtPropertyName.GotFocus += new RoutedEventHandler(Control_GotFocus);

						//Add Control
						grdMain.Children.Add(txtPropertyName);
						Grid.SetRow(txtPropertyName, nIndex);
						Grid.SetColumn(txtPropertyName, 0);

						//Load Second ColumnDefinition CONTROL FOR Property Row Definition

						switch (pc.ColumnType)
						{
							case ColumnType.SingleLineText:
								TextBox txtText = new TextBox();
								txtText.IsReadOnly = pc.IsReadOnly;
								// A null value shows as empty text.
								txtText.Text = pc.Value == null? string.Empty : pc.Value.ToString();
								txtText.GotFocus += new RoutedEventHandler(Control_GotFocus);
								txtText.LostFocus += new RoutedEventHandler(Text_LostFocus);
								//Add Control
								grdMain.Children.Add(txtText);
								Grid.SetRow(txtText, nIndex);
								Grid.SetColumn(txtText, 1);
								break;

							case ColumnType.Boolean:
								ComboBox cbBool = new ComboBox();
								cbBool.Style = (Style)this.FindResource(ToolBar.ComboBoxStyleKey);
								cbBool.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
								cbBool.ItemsSource = new object[] { "True", "False" };
								// The combo holds the strings "True" and "False"; a null or true
								// value selects index 0 ("True") and false selects index 1.
								cbBool.SelectedIndex = pc.Value == null ? 0 : Convert.ToBoolean(pc.Value) == true ? 0 : 1;

								cbBool.GotFocus += new RoutedEventHandler(Control_GotFocus);
								cbBool.SelectionChanged += new SelectionChangedEventHandler(Combo_SelectionChanged);
								//Add Control
								grdMain.Children.Add(cbBool);
								Grid.SetRow(cbBool, nIndex);
								Grid.SetColumn(cbBool, 1);
								break;

							case ColumnType.NumberList:
								ComboBox cbNumber = new ComboBox();
								cbNumber.Style = (Style)this.FindResource(ToolBar.ComboBoxStyleKey);
								cbNumber.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
								cbNumber.ItemsSource = pc.DataSource;
								cbNumber.DisplayMemberPath = "Name";
								cbNumber.SelectedValuePath = "ID";
								// A null value becomes 0, which preselects the item with ID 0 if
								// one exists; a value that isn't a number throws and the exception
								// propagates out of LoadWindow.
								cbNumber.SelectedValue = Convert.ToInt32(pc.Value == null? 0 : pc.Value);

								cbNumber.GotFocus += new RoutedEventHandler(Control_GotFocus);
								cbNumber.SelectionChanged += new SelectionChangedEventHandler(Combo_SelectionChanged);
								//Add Control
								grdMain.Children.Add(cbNumber);
								Grid.SetRow(cbNumber, nIndex);
								Grid.SetColumn(cbNumber, 1);
								break;

							case ColumnType.DateTimePicker:
								FDateTimePicker dtpDateTime = new FDateTimePicker();
								// A null value shows the current date and time.
								dtpDateTime.SelectedDate = pc.Value == null ? DateTime.Now : Convert.ToDateTime(pc.Value);
								dtpDateTime.GotFocus += new RoutedEventHandler(Control_GotFocus);
								dtpDateTime.LostFocus += new RoutedEventHandler(Text_LostFocus);
								//Add Control
								grdMain.Children.Add(dtpDateTime);
								Grid.SetRow(dtpDateTime, nIndex);
								Grid.SetColumn(dtpDateTime, 1);
								break;

							case ColumnType.Decimal:
							case ColumnType.Integer:

								FTextBox txtNumber = new FTextBox();
								// Decimal rows get two digits of precision and Integer rows none.
								txtNumber.TextBoxType = pc.ColumnType == ColumnType.Decimal? FTextBox.FTextBoxType.Decimal : FTextBox.FTextBoxType.Integer;
								txtNumber.DecimalPrecision = pc.ColumnType == ColumnType.Decimal ? 2 : 0;
								txtNumber.Text = pc.Value == null ? string.Empty : pc.Value.ToString();
								txtNumber.GotFocus += new RoutedEventHandler(Control_GotFocus);
								txtNumber.LostFocus += new RoutedEventHandler(Text_LostFocus);
								//Add Control
								grdMain.Children.Add(txtNumber);
								Grid.SetRow(txtNumber, nIndex);
								Grid.SetColumn(txtNumber, 1);
								break;

							case ColumnType.Color:
								FColorCombo cbColor = new FColorCombo();
								// Only int or string values are applied; values of any other type
								// leave the colour combo at its default.
								if (pc.Value != null)
								{
									if (pc.Value.GetType() == typeof(int))
									{
										cbColor.IntColor = Convert.ToInt32(pc.Value);
									}
									if (pc.Value.GetType() == typeof(string))
									{
										cbColor.StringColor = pc.Value.ToString();
									}
								}
								cbColor.GotFocus += new RoutedEventHandler(Control_GotFocus);
								cbColor.SelectionChanged += new SelectionChangedEventHandler(Combo_SelectionChanged);

								//Add Control
								grdMain.Children.Add(cbColor);
								Grid.SetRow(cbColor, nIndex);
								Grid.SetColumn(cbColor, 1);
								break;

							case ColumnType.Font:
								FFontCombo cbFonts = new FFontCombo();
								cbFonts.FontName = pc.Value == null ? string.Empty : pc.Value.ToString();
								cbFonts.GotFocus += new RoutedEventHandler(Control_GotFocus);
								cbFonts.SelectionChanged += new SelectionChangedEventHandler(Combo_SelectionChanged);
								//Add Control
								grdMain.Children.Add(cbFonts);
								Grid.SetRow(cbFonts, nIndex);
								Grid.SetColumn(cbFonts, 1);
								break;

							case ColumnType.Expand:
								// An Expand row shows pc.DisplayValue as text next to a 24-wide
								// "..." button that carries pc.Value in its Tag.
								StackPanel stpExpand = new StackPanel();
								stpExpand.Orientation = Orientation.Horizontal;

								TextBlock txtValue = new TextBlock();
								txtValue.Text = Convert.ToString(pc.DisplayValue);

								// The text gets column 0's width minus the button's 24, so 150
								// gives 126; before layout ActualWidth is 0, so 125 is used
								// instead.
								if (grdMain.ColumnDefinitions[0].ActualWidth > 24)
								{
									txtValue.Width = grdMain.ColumnDefinitions[0].ActualWidth - 24;
								}
								else
								{
									txtValue.Width = 125;

								}
								txtValue.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
								stpExpand.Children.Add(txtValue);

								Button btnExpand = new Button();
								btnExpand.Tag = pc.Value;
								btnExpand.Content = "...";
								btnExpand.Width = 24;
								btnExpand.HorizontalAlignment = HorizontalAlignment.Right;
								btnExpand.Click += new RoutedEventHandler(FPropertyWindow_Click);
								stpExpand.Children.Add(btnExpand);

								grdMain.Children.Add(stpExpand);
								Grid.SetRow(stpExpand, nIndex);
								Grid.SetColumn(stpExpand, 1);
								// GotFocus is attached to the panel rather than the button; the
								// bubbling event from the button reaches it with the panel as
								// sender, which is how the Click handler gets a current row.
								stpExpand.GotFocus += new RoutedEventHandler(Control_GotFocus);
								break;

							case ColumnType.FontBar:
								// The font bar gets no value and no change handler, and none of
								// the lookup methods handle its type.
								FFontBar fbrBar = new FFontBar();
								fbrBar.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
								fbrBar.GotFocus += new RoutedEventHandler(Control_GotFocus);
								//Add Control
								grdMain.Children.Add(fbrBar);
								Grid.SetRow(fbrBar, nIndex);
								Grid.SetColumn(fbrBar, 1);
								break;
						}
						nIndex++;
					}
				}
			}
		}
		/// <summary>
		/// Returns the CustomIntColor of the current row's colour combo, or boxed int 0 when the
		/// current row isn't a colour row or no row matches. Unlike the other lookups it has no try
		/// block, so any exception reaches the caller.
		/// </summary>
		public object GetCurrentValueCustom()
		{
			for (int iIndex = 0; iIndex < grdMain.Children.Count; iIndex++)
			{
				if (grdMain.Children[iIndex].GetType() == typeof(TextBox))
				{
					if ((grdMain.Children[iIndex] as TextBox).Tag != null && (grdMain.Children[iIndex] as TextBox).Tag.ToString() == this.CurrentProperty  &&
						grdMain.Children[iIndex + 1].GetType() == typeof(FColorCombo))
					{
						return (grdMain.Children[iIndex + 1] as FColorCombo).CustomIntColor;
					}
				}
			}
			return (int)0;
		}
		/// <summary>
		/// Reads the editor of the row named by CurrentProperty. Number boxes are parsed, so an
		/// empty box throws FormatException, which is caught, and the scan goes on. With no other
		/// match the result is boxed int 0, which cannot be told apart from a stored 0.
		/// </summary>
		public object GetCurrentValue()
		{
			for (int iIndex = 0; iIndex < grdMain.Children.Count; iIndex++)
			{
				try
				{
					if (grdMain.Children[iIndex].GetType() == typeof(TextBox))
					{
						if ((grdMain.Children[iIndex] as TextBox).Tag != null && (grdMain.Children[iIndex] as TextBox).Tag.ToString() == this.CurrentProperty)
						{
							if (grdMain.Children[iIndex + 1].GetType() == typeof(TextBox))
							{
								return (grdMain.Children[iIndex + 1] as TextBox).Text;
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FTextBox))
							{
								if ((grdMain.Children[iIndex + 1] as FTextBox).TextBoxType == FTextBox.FTextBoxType.Decimal)
								{
									return Convert.ToDouble((grdMain.Children[iIndex + 1] as FTextBox).Text);
								}
								else
								{
									return Convert.ToInt32((grdMain.Children[iIndex + 1] as FTextBox).Text);
								}
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(ComboBox))
							{
								// NumberList items are IdNamePair, so their ID is returned;
								// Boolean rows return the "True" or "False" string itself. A null
								// SelectedItem throws, is caught, and the scan goes on.
								if ((grdMain.Children[iIndex + 1] as ComboBox).SelectedItem.GetType() == typeof(IdNamePair))
								{
									return ((grdMain.Children[iIndex + 1] as ComboBox).SelectedItem as IdNamePair).ID;
								}
								return (grdMain.Children[iIndex + 1] as ComboBox).SelectedItem;
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FColorCombo))
							{
								return (grdMain.Children[iIndex + 1] as FColorCombo).IntColor;
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FFontCombo))
							{
								return (grdMain.Children[iIndex + 1] as FFontCombo).FontName;
							}
						}
					}
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
			return (int)0;
		}

		/// <summary>
		/// The two-argument form passes an empty display text, so on an Expand row it clears the
		/// text shown.
		/// </summary>
		public void SetCurrentValue(string PropertyName, object Value)
		{
			SetCurrentValue(PropertyName, Value, string.Empty);
		}

		/// <summary>
		/// String-keyed counterpart of SetCurrentValue(int, object) that matches rows by Tag text.
		/// A number box receives Value's text without formatting. An Expand row shows sDisplayValue
		/// in its TextBlock and stores Value in the panel's Tag, while the button's Tag keeps the
		/// value set at load. Combos are matched in the same ID, Name, then ID-fallback order.
		/// </summary>
		public void SetCurrentValue(string PropertyName, object Value, string sDisplayValue)
		{
			for (int iIndex = 0; iIndex < grdMain.Children.Count; iIndex++)
			{
				try
				{
					if (grdMain.Children[iIndex].GetType() == typeof(TextBox))
					{
						if ((grdMain.Children[iIndex] as TextBox).Tag != null && (grdMain.Children[iIndex] as TextBox).Tag.ToString() == PropertyName)
						{
							if (grdMain.Children[iIndex + 1].GetType() == typeof(TextBox))
							{
								(grdMain.Children[iIndex + 1] as TextBox).Text = Convert.ToString(Value);
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FTextBox))
							{
								(grdMain.Children[iIndex + 1] as FTextBox).Text = Convert.ToString(Value);
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(ComboBox))
							{
								int nJ = -1;
								IdNamePair[] arrtIdNamePair = (grdMain.Children[iIndex + 1] as ComboBox).ItemsSource as IdNamePair[];
								// A Boolean row holds the plain strings "True" and "False".
								if (arrtIdNamePair == null)
								{
									(grdMain.Children[iIndex + 1] as ComboBox).SelectedItem = Convert.ToString(Value);
									break;
								}
								if (Value.GetType() == typeof(int))
								{
									for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
									{
										if (arrtIdNamePair[nJ].ID == Convert.ToInt32(Value))
										{
											break;
										}
									}
								}
								else
								{
									for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
									{
										if (arrtIdNamePair[nJ].Name == Convert.ToString(Value))
										{
											break;
										}
									}
								}
								if (nJ >= arrtIdNamePair.Length)
								{
									for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
									{
										if (arrtIdNamePair[nJ].ID == Convert.ToInt32(Value))
										{
											break;
										}
									}
								}
								(grdMain.Children[iIndex + 1] as ComboBox).SelectedIndex = nJ;
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FColorCombo))
							{
								(grdMain.Children[iIndex + 1] as FColorCombo).IntColor = Convert.ToInt32(Value);
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(FFontCombo))
							{
								(grdMain.Children[iIndex + 1] as FFontCombo).FontName = Convert.ToString(Value);
							}
							else if (grdMain.Children[iIndex + 1].GetType() == typeof(StackPanel))
							{
								((grdMain.Children[iIndex + 1] as StackPanel).Children[0] as TextBlock).Text = sDisplayValue;
								(grdMain.Children[iIndex + 1] as StackPanel).Tag = Value;
							}
							break;
						}
					}
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
		}

		/// <summary>
		/// Copies between Data and the editors: with bSet true each Data property is written into
		/// its row's editor, and with false the editors are read back into Data. Properties are
		/// read through TypeDescriptor and matched by name against each name box's Tag, scanning
		/// all children for each property. Failures such as a type mismatch or a value that won't
		/// convert are caught per child, so one bad property doesn't stop the rest.
		/// </summary>
		public void UpdateValueFromData(bool bSet)
		{
			System.ComponentModel.PropertyDescriptorCollection	pdcPropertyCollection = System.ComponentModel.TypeDescriptor.GetProperties(Data);
			foreach(System.ComponentModel.PropertyDescriptor pdProperty in pdcPropertyCollection)
			{
				// A property named "ExtensionData" is always skipped.
				if(pdProperty.Name == "ExtensionData")
				{
					continue;
				}
				for (int iIndex = 0; iIndex < grdMain.Children.Count; iIndex++)
				{
					try
					{
						if (grdMain.Children[iIndex].GetType() == typeof(TextBox))
						{
							if ((grdMain.Children[iIndex] as TextBox).Tag != null && (grdMain.Children[iIndex] as TextBox).Tag.ToString() == pdProperty.Name)
							{
								// The value is read before the direction is checked; when reading
								// back into Data it only drives the combo matching.
								object objValue = pdProperty.GetValue(Data);
								if (grdMain.Children[iIndex + 1].GetType() == typeof(TextBox))
								{
									if(bSet)
									(grdMain.Children[iIndex + 1] as TextBox).Text = objValue == null ? string.Empty : objValue.ToString();
									else
									{
										// Text is stored as a string, so a non-string property
										// throws here, is caught, and is left unchanged.
										pdProperty.SetValue(Data, (grdMain.Children[iIndex + 1] as TextBox).Text);
									}
								}
								else if (grdMain.Children[iIndex + 1].GetType() == typeof(FTextBox))
								{
									if(bSet)
									(grdMain.Children[iIndex + 1] as FTextBox).Text = objValue == null ? string.Empty : objValue.ToString();
									else
									{
										// Number text goes through the property's TypeConverter,
										// so "12.5" becomes 12.5 for a double property.
										pdProperty.SetValue(Data, pdProperty.Converter.ConvertFromString((grdMain.Children[iIndex + 1] as FTextBox).Text));
									}
								}
								else if (grdMain.Children[iIndex + 1].GetType() == typeof(ComboBox))
								{
									int nJ = -1;
									IdNamePair[] arrtIdNamePair = (grdMain.Children[iIndex + 1] as ComboBox).ItemsSource as IdNamePair[];
									// A Boolean row holds the plain strings "True" and "False", matched and written back
									// as text.
									if (arrtIdNamePair == null)
									{
										if (bSet)
											(grdMain.Children[iIndex + 1] as ComboBox).SelectedItem = Convert.ToString(objValue);
										else
											pdProperty.SetValue(Data, pdProperty.Converter.ConvertFromString(Convert.ToString((grdMain.Children[iIndex + 1] as ComboBox).SelectedItem)));
										// Ends this property's scan once the Boolean row is
										// handled; the converter turns "True" or "False" into the
										// property's type.
										break;
									}
									// A null value leaves nJ at -1, so with bSet the selection is
									// cleared (SelectedIndex -1) without trying the ID fallback.
									if (objValue != null)
									{
										if (objValue.GetType() == typeof(int))
										{
											for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
											{
												if (arrtIdNamePair[nJ].ID == Convert.ToInt32(objValue))
												{
													break;
												}
											}
										}
										else
										{
											for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
											{
												if (arrtIdNamePair[nJ].Name == Convert.ToString(objValue))
												{
													break;
												}
											}
										}
									}
									if(bSet)
									{
										if (nJ >= arrtIdNamePair.Length)
										{
											for (nJ = 0; nJ < arrtIdNamePair.Length; nJ++)
											{
												if (arrtIdNamePair[nJ].ID == Convert.ToInt32(objValue))
												{
													break;
												}
											}

										}
										(grdMain.Children[iIndex + 1] as ComboBox).SelectedIndex = nJ;
									}
									else
									{
										// The selected item itself, an IdNamePair for NumberList
										// rows, is assigned, so the property's type must accept it
										// or the set throws and is caught.
										pdProperty.SetValue(Data, (grdMain.Children[iIndex + 1] as ComboBox).SelectedItem);
									}
								}
								else if (grdMain.Children[iIndex + 1].GetType() == typeof(FColorCombo))
								{
									// A null value becomes -1 in the colour combo.
									if (bSet)
										(grdMain.Children[iIndex + 1] as FColorCombo).IntColor = objValue == null? -1 : Convert.ToInt32(objValue);
									else
									{
										pdProperty.SetValue(Data, (grdMain.Children[iIndex + 1] as FColorCombo).IntColor);
									}
								}
								else if (grdMain.Children[iIndex + 1].GetType() == typeof(FFontCombo))
								{
									if (bSet)
										(grdMain.Children[iIndex + 1] as FFontCombo).FontName = objValue == null ? string.Empty : objValue.ToString();
									else
									{
										pdProperty.SetValue(Data, (grdMain.Children[iIndex + 1] as FFontCombo).FontName);
									}
								}
								else if (grdMain.Children[iIndex + 1].GetType() == typeof(StackPanel))
								{
								}
								// Only the first row tagged with this property name is processed.
								break;
							}
						}
					}
					catch(Exception ex)
					{
						m_strError = ex.Message;
					}
				}
			}
		}

		/// <summary>
		/// For each listed name, enables or disables the editor of the first matching row. The name
		/// box itself is not changed, and date pickers and font bars are matched but left as they
		/// are. Names with no matching row are ignored.
		/// </summary>
		public void EnableProperties(string[] arrProperties, bool IsEnabled)
		{
			int		iIndex = 0;
			int		iJ = 0;
			
			for (iIndex = 0; iIndex < arrProperties.Length; iIndex++)
			{
				for (iJ = 0; iJ < grdMain.Children.Count; iJ++)
				{
					try
					{
						if (grdMain.Children[iJ].GetType() == typeof(TextBox))
						{
							if ((grdMain.Children[iJ] as TextBox).Tag != null && (grdMain.Children[iJ] as TextBox).Tag.ToString() == arrProperties[iIndex])
							{
								if (grdMain.Children[iJ + 1].GetType() == typeof(TextBox))
								{
									(grdMain.Children[iJ + 1] as TextBox).IsEnabled = IsEnabled;
								}
								else if (grdMain.Children[iJ + 1].GetType() == typeof(FTextBox))
								{
									(grdMain.Children[iJ + 1] as FTextBox).IsEnabled = IsEnabled;
								}
								else if (grdMain.Children[iJ + 1].GetType() == typeof(ComboBox))
								{
									(grdMain.Children[iJ + 1] as ComboBox).IsEnabled = IsEnabled;
								}
								else if (grdMain.Children[iJ + 1].GetType() == typeof(FColorCombo))
								{
									(grdMain.Children[iJ + 1] as FColorCombo).IsEnabled = IsEnabled;
								}
								else if (grdMain.Children[iJ + 1].GetType() == typeof(FFontCombo))
								{
									(grdMain.Children[iJ + 1] as FFontCombo).IsEnabled = IsEnabled;
								}
								else if (grdMain.Children[iJ + 1].GetType() == typeof(StackPanel))
								{
									(grdMain.Children[iJ + 1] as StackPanel).IsEnabled = IsEnabled;
								}
								break;
							}
						}
					}
					catch (Exception ex)
					{
						m_strError = ex.Message;
					}
				}
			}
		}

		/// <summary>
		/// Handler that LoadWindow attaches to text, number and date editors. Unlike
		/// FText_LostFocus it stores nothing; it only forwards OnLeave and keeps any subscriber
		/// exception's message in m_strError.
		/// </summary>
		private void Text_LostFocus(object sender, RoutedEventArgs e)
		{
			if (OnLeave != null)
			{
				try
				{
					OnLeave(sender, e);
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
		}

		/// <summary>
		/// Marks the row of the focused control as current. For a column-0 sender the sender is
		/// itself the name box; otherwise the child just before the sender in grdMain is taken as
		/// the name box, which relies on the order in which LoadWindow adds controls. The old name
		/// box goes back to white, the new one gets m_brGroup, and CurrentProperty takes its Tag.
		/// </summary>
		private void Control_GotFocus(object sender, RoutedEventArgs e)
		{
			int nColumn = Grid.GetColumn(sender as UIElement);
			int nIndex = grdMain.Children.IndexOf(sender as UIElement);
			//Clear Last Selected Property
			if (m_prevElement != null)
			{
				(m_prevElement as TextBox).Background = Brushes.White;
			}

			//Set Current Property
			if (nColumn == 0)
			{
				m_prevElement = sender as TextBox;

			}
			else
			{
				m_prevElement = grdMain.Children[nIndex - 1] as TextBox;
			}
			if (m_prevElement != null)
			{
				(m_prevElement as TextBox).Background = this.m_brGroup;
				CurrentProperty = Convert.ToString((m_prevElement as TextBox).Tag);
			}
		}

		/// <summary>
		/// Forwards SelectionChanged from the editors LoadWindow creates, without touching
		/// m_arrValues.
		/// </summary>
		private void	Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
			{
				try
				{
					SelectionChanged(sender, e);
				}
				catch (Exception ex)
				{
					m_strError = ex.Message;
				}
			}
			
		}
		/// <summary>
		/// Rebuilds only when switching from grouped to alphabetical; a click while already
		/// alphabetical changes nothing. The rebuild reads each PropertyClass.Value again, not the
		/// current editors.
		/// </summary>
		private void btnAlphabetical_Click(object sender, RoutedEventArgs e)
		{
			if (OrderByGroup == true)
			{
				OrderByGroup = false;
				LoadWindow();
				return;
			}
			OrderByGroup = false;
		}

		/// <summary>
		/// Mirror of btnAlphabetical_Click for the grouped layout.
		/// </summary>
		private void btnGroupwise_Click(object sender, RoutedEventArgs e)
		{
			if (OrderByGroup == false)
			{
				OrderByGroup = true;
				LoadWindow();
				return ;
			}			
			OrderByGroup = true;
		}

		/// <summary>
		/// Message of the last exception caught by a handler or lookup; those methods keep it here
		/// instead of rethrowing.
		/// </summary>
		private string m_strError;
		/// <summary>
		/// Name box of the current row; Control_GotFocus sets it and the Expand button's Click
		/// handler reads it.
		/// </summary>
		private UIElement m_prevElement;

		private IdNamePair[] m_arrFields;

		/// <summary>
		/// Id/value pairs that SetValueFromId updates in place when FText_LostFocus or
		/// FCombo_SelectionChanged runs.
		/// </summary>
		private IdValuePair[] m_arrValues;
		/// <summary>
		/// Per-field lists in which each entry's Value is expected to be an IdNamePair[], as
		/// GetItemSourceFromId casts it.
		/// </summary>
		private IdValuePair[] m_arrItemSource;
		private IdValuePair[] m_arrGroupSource;
	}
}
