/*
 * A page-setup popup that loads a PrinterInfo into its controls, lets the user choose paper size,
 * unit, orientation and margins, draws a scaled preview and writes the choices back when OK is
 * pressed. Assigning PrintInfo runs SetProperties, which fills the paper combo through
 * CraeteComboBoxItems and then sets the margin boxes and radio buttons. Most event handlers read
 * and write the shared m_PrinterInfo object. The preview (WhitePaper for the page, txtblock for
 * the printable area) is sized by multiplying page values by Dx.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Focus.Common.DataStructs;

namespace FControls
{
	/// <summary>
	/// Interaction logic for wndPageSetup.xaml
	/// </summary>
	public partial class wndPageSetup : FPopupWindow
	{
		/// <summary>
		/// The PrinterInfo being edited; handlers change it in place as the user works.
		/// </summary>
		PrinterInfo m_PrinterInfo;
		/// <summary>
		/// Setting this refills every control from the new object, so it is assigned before the
		/// dialog is used.
		/// </summary>
		public PrinterInfo PrintInfo
		{
			get { return m_PrinterInfo; }
			set
			{
				m_PrinterInfo = value;
				SetProperties();
			}
		}
		public wndPageSetup()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Scale from page units to preview size: an A4 page of 8.27 x 11.69 becomes a 132.32 x
		/// 187.04 WhitePaper.
		/// </summary>
		static double Dx = 16;
		/// <summary>
		/// Shared LostFocus handler for the four margin boxes; the sender's name picks which edge
		/// is updated.
		/// </summary>
		private void txtMargin_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				switch ((e.Source as TextBox).Name)
				{
					case "txtLeft":
						// Stored multiplied by Dx, so until OK the margin holds a preview-scaled
						// value rather than the typed number.
						m_PrinterInfo.Margin.Left = Convert.ToDouble(txtLeft.Text) * Dx;
						break;
					case "txtTop":
						m_PrinterInfo.Margin.Top = Convert.ToDouble(txtTop.Text) * Dx;
						break;
					case "txtRight":
						m_PrinterInfo.Margin.Right = Convert.ToDouble(txtRight.Text) * Dx;
						break;
					case "txtBottom":
						m_PrinterInfo.Margin.Bottom = Convert.ToDouble(txtBottom.Text) * Dx;
						break;
				}
				// Redraws the printable-area preview from all four margins, not only the edited
				// one.
				txtblock.Margin = new Thickness(m_PrinterInfo.Margin.Left, m_PrinterInfo.Margin.Top, m_PrinterInfo.Margin.Right, m_PrinterInfo.Margin.Bottom);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Text Change");
			}
		}
		private void rbUnit_Checked(object sender, RoutedEventArgs e)
		{
			if (m_PrinterInfo == null)
				return;
			try
			{
				// Only the button named rbUnit gives a factor of 1.0; any other gives 2.54, the
				// centimetres in an inch.
				double unit = ((RadioButton)e.Source).Name == "rbUnit" ? 1.0 : 2.54;
				// Margins are rescaled from the box text: a typed 1 in centimetre mode becomes 1 *
				// 16 / 2.54, about 6.30.
				m_PrinterInfo.Margin.Left = Convert.ToDouble(txtLeft.Text) * Dx / unit;
				m_PrinterInfo.Margin.Right = Convert.ToDouble(txtRight.Text) * Dx / unit;
				m_PrinterInfo.Margin.Top = Convert.ToDouble(txtTop.Text) * Dx / unit;
				m_PrinterInfo.Margin.Bottom = Convert.ToDouble(txtBottom.Text) * Dx / unit;
				txtblock.Margin = new Thickness(m_PrinterInfo.Margin.Left, m_PrinterInfo.Margin.Top, m_PrinterInfo.Margin.Right, m_PrinterInfo.Margin.Bottom);
				// In landscape the width and height boxes are read swapped, because the boxes keep
				// portrait order.
				if (rbPortrait.IsChecked == true)
				{
					m_PrinterInfo.PageWidth = Convert.ToDouble(txtPageWidth.Text);
					m_PrinterInfo.PageHeight = Convert.ToDouble(txtPageHeight.Text);
				}
				else
				{
					m_PrinterInfo.PageWidth = Convert.ToDouble(txtPageHeight.Text);
					m_PrinterInfo.PageHeight = Convert.ToDouble(txtPageWidth.Text);
				}
				m_PrinterInfo.Unit = unit == 1.0 ? Unit.Unit : Unit.Cm;
				txtblock.Margin = new Thickness(m_PrinterInfo.Margin.Left, m_PrinterInfo.Margin.Top, m_PrinterInfo.Margin.Right, m_PrinterInfo.Margin.Bottom);
				// The label shows the size converted to the chosen unit, e.g. 8.27 inches becomes
				// 21.01 Cm.
				PageSizeDimensions.Text = string.Format("({0:0.00} x {1:0.00}) {2}", m_PrinterInfo.PageWidth * unit,
				m_PrinterInfo.PageHeight * unit, (unit == 1.0 ? "Inch" : "Cm"));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Unit Check");
			}
		}
		private void rbOrientation_Checked(object sender, RoutedEventArgs e)
		{
			if (m_PrinterInfo == null)
				return;
			try
			{
				// The width and height boxes hold portrait values, so landscape swaps them before
				// they are stored.
				if ((e.Source as RadioButton).Name == "rbPortrait")
				{
					m_PrinterInfo.PageWidth = Convert.ToDouble(txtPageWidth.Text);
					m_PrinterInfo.PageHeight = Convert.ToDouble(txtPageHeight.Text);
					m_PrinterInfo.View = View.Portrait;
				}
				else
				{
					m_PrinterInfo.PageWidth = Convert.ToDouble(txtPageHeight.Text);
					m_PrinterInfo.PageHeight = Convert.ToDouble(txtPageWidth.Text);
					m_PrinterInfo.View = View.Landscape;
				}
				// The page preview follows the stored, already oriented, size.
				WhitePaper.Width = m_PrinterInfo.PageWidth * Dx;
				WhitePaper.Height = m_PrinterInfo.PageHeight * Dx;
				double unit = rbUnit.IsChecked == true ? 1.0 : 2.54;
				PageSizeDimensions.Text = string.Format("({0:0.00} x {1:0.00}) {2}", m_PrinterInfo.PageWidth * unit,
				m_PrinterInfo.PageHeight * unit, (unit == 1.0 ? "Inch" : "Cm"));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Orientation Check");
			}
		}
		/// <summary>
		/// Shared by the dialog buttons: only btnOk saves values and sets DialogResult true; any
		/// other button closes with false.
		/// </summary>
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (((Button)e.Source).Name == "btnOk")
				{
					m_PrinterInfo.Unit = rbUnit.IsChecked == true ? Unit.Unit : Unit.Cm;
					m_PrinterInfo.View = rbPortrait.IsChecked == true ? View.Portrait : View.Landscape;
					if (rbPortrait.IsChecked == true)
					{
						m_PrinterInfo.PageWidth = Convert.ToDouble(txtPageWidth.Text);
						m_PrinterInfo.PageHeight = Convert.ToDouble(txtPageHeight.Text);
					}
					else
					{
						m_PrinterInfo.PageWidth = Convert.ToDouble(txtPageHeight.Text);
						m_PrinterInfo.PageHeight = Convert.ToDouble(txtPageWidth.Text);
					}
					// The boxes hold inches, so in centimetre mode both sizes are scaled by 2.54:
					// A4 width 8.27 becomes about 21.01.
					m_PrinterInfo.PageWidth *= m_PrinterInfo.Unit == Unit.Cm ? 2.54 : 1.0;
					m_PrinterInfo.PageHeight *= m_PrinterInfo.Unit == Unit.Cm ? 2.54 : 1.0;
					// Margins are taken straight from the box text here, replacing the Dx-scaled
					// values set while editing.
					m_PrinterInfo.Margin.Left = Convert.ToDouble(txtLeft.Text);
					m_PrinterInfo.Margin.Top = Convert.ToDouble(txtTop.Text);
					m_PrinterInfo.Margin.Right = Convert.ToDouble(txtRight.Text);
					m_PrinterInfo.Margin.Bottom = Convert.ToDouble(txtBottom.Text);
					DialogResult = true;
				}
				else
					DialogResult = false;
				// Reached only when every conversion succeeded; a bad number shows a message and
				// leaves the dialog open.
				this.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, ((Button)e.Source).Name);
			}
		}
		/// <summary>
		/// Selects the whole text on focus so a typed value replaces the old one.
		/// </summary>
		private void TxtBoxSelectAll_GotFocus(object sender, RoutedEventArgs e)
		{
			(sender as TextBox).SelectAll();
		}
		private void cmbPaperSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// The size boxes can be edited only while "Custom..." is selected.
				txtPageWidth.IsEnabled = txtPageHeight.IsEnabled = false;
				if (((ComboBoxItem)cmbPaperSize.SelectedItem).Content.ToString() == "Custom...")
					txtPageWidth.IsEnabled = txtPageHeight.IsEnabled = true;
				// The item Tag holds the paper size in inches, as set by CraeteComboBoxItems.
				m_PrinterInfo.PageWidth = ((Size)((ComboBoxItem)cmbPaperSize.SelectedItem).Tag).Width;
				m_PrinterInfo.PageHeight = ((Size)((ComboBoxItem)cmbPaperSize.SelectedItem).Tag).Height;
				double unit = rbUnit.IsChecked == true ? 1.0 : 2.54;
				PageSizeDimensions.Text = string.Format("({0:0.00} x {1:0.00}) {2}", m_PrinterInfo.PageWidth * unit,
					m_PrinterInfo.PageHeight * unit, (unit == 1.0 ? "Inch" : "Cm"));
				// The boxes always show inches in portrait order, whatever unit is selected.
				txtPageWidth.Text = string.Format("{0:0.00}", m_PrinterInfo.PageWidth);
				txtPageHeight.Text = string.Format("{0:0.00}", m_PrinterInfo.PageHeight);
				if (rbPortrait.IsChecked == true)
				{
					WhitePaper.Width = m_PrinterInfo.PageWidth * Dx;
					WhitePaper.Height = m_PrinterInfo.PageHeight * Dx;
				}
				else
				{
					// Landscape swaps the stored size for the preview only.
					WhitePaper.Width = m_PrinterInfo.PageHeight * Dx;
					WhitePaper.Height = m_PrinterInfo.PageWidth * Dx;
				}
				// Each margin is limited to half of the page dimension it runs along.
				txtLeft.MaxValue = txtRight.MaxValue = m_PrinterInfo.PageWidth / 2;
				txtTop.MaxValue = txtBottom.MaxValue = m_PrinterInfo.PageHeight / 2;
				// The largest sizes get a 12-point preview label; all others get 7.
				lblPageText.FontSize = (cmbPaperSize.SelectedItem as ComboBoxItem).Content.ToString() == "A2" ||
					(cmbPaperSize.SelectedItem as ComboBoxItem).Content.ToString() == "A3 Extra" ||
					(cmbPaperSize.SelectedItem as ComboBoxItem).Content.ToString() == "A3 Extra Transverse" ? 12 : 7;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Paper change");
			}
		}
		/// <summary>
		/// Builds the paper combo from two index-aligned lists, names and sizes in inches, and
		/// selects the first item whose size matches pageSize exactly.
		/// </summary>
		private void CraeteComboBoxItems(Size pageSize)
		{
			try
			{
				List<string> papers = new List<string>();
				papers.Add("9x11");
				papers.Add("10x11");
				papers.Add("10x14");
				papers.Add("11x17");
				papers.Add("12x11");
				papers.Add("15x11");
				papers.Add("6 3.4 Envolop");
				papers.Add("A2");
				papers.Add("A3 Assets");
				papers.Add("A3 Extra");
				papers.Add("A3 Extra Transverse");
				papers.Add("A3 Rotated");
				papers.Add("A3 Transverse");
				papers.Add("A4");
				papers.Add("A4 Extra");
				papers.Add("A4 Plus");
				papers.Add("A4 Rotated");
				papers.Add("A4 Small");
				papers.Add("A4 Transverse");
				papers.Add("A5");
				papers.Add("A5 Extra");
				papers.Add("A5 Rotated");
				papers.Add("A6");
				papers.Add("A6 Rotated");
				papers.Add("Custom...");

				// This list has one entry fewer than papers; the missing last entry, for
				// "Custom...", is filled from pageSize in the loop.
				List<Size> sizes = new List<Size>();
				sizes.Add(new Size(9, 11));
				sizes.Add(new Size(10, 11));
				sizes.Add(new Size(10, 14));
				sizes.Add(new Size(11, 17));
				sizes.Add(new Size(12, 11));
				sizes.Add(new Size(15, 11));
				sizes.Add(new Size(3.625, 6.5));
				sizes.Add(new Size(16.54, 23.39));//16.54x23.39inch
				sizes.Add(new Size(11.69, 16.54));
				sizes.Add(new Size(12.68, 17.52));
				sizes.Add(new Size(12.68, 17.52));
				sizes.Add(new Size(16.54, 11.69));
				sizes.Add(new Size(16.54, 11.69));
				sizes.Add(new Size(8.27, 11.69));
				sizes.Add(new Size(9.27, 12.69));
				sizes.Add(new Size(8.27, 12.99));
				sizes.Add(new Size(11.69, 8.27));
				sizes.Add(new Size(11.69, 8.27));
				sizes.Add(new Size(11.69, 8.27));
				sizes.Add(new Size(5.83, 8.27));
				sizes.Add(new Size(6.85, 9.25));
				sizes.Add(new Size(8.27, 5.83));
				sizes.Add(new Size(4.13, 5.83));
				sizes.Add(new Size(5.83, 4.13));
				for (int i = 0; i < papers.Count; i++)
				{
					ComboBoxItem item = new ComboBoxItem();
					item.Content = papers[i];
					// Only the final item, "Custom...", takes this path, so it carries the current
					// size and is selected when no preset matched.
					if (i >= sizes.Count)
						sizes.Add(new Size(pageSize.Width, pageSize.Height));
					item.Tag = sizes[i];
					cmbPaperSize.Items.Add(item);
					// Once an item is selected, later items with the same size are skipped, so the
					// earlier of two duplicates wins.
					if (cmbPaperSize.SelectedItem == null)
					{
						if (sizes[i].Width == pageSize.Width)
							if (sizes[i].Height == pageSize.Height)
								cmbPaperSize.SelectedItem = item;
					}
				}
				// An empty or zero size leaves the size boxes unchanged.
				if (pageSize.Width > 0 && pageSize.Height > 0)
				{
					txtPageWidth.Text = string.Format("{0:0.00}", pageSize.Width);
					txtPageHeight.Text = string.Format("{0:0.00}", pageSize.Height);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Fill Paper Size");
			}
		}
		/// <summary>
		/// Loads m_PrinterInfo into the controls, converting centimetres to inches and landscape to
		/// portrait order so the size can match the inch-based presets.
		/// </summary>
		private void SetProperties()
		{
			try
			{
				if (m_PrinterInfo.Unit == Unit.Cm)
				{
					if (m_PrinterInfo.View == View.Portrait)
						CraeteComboBoxItems(new Size(m_PrinterInfo.PageWidth / 2.54, m_PrinterInfo.PageHeight / 2.54));
					else
						CraeteComboBoxItems(new Size(m_PrinterInfo.PageHeight / 2.54, m_PrinterInfo.PageWidth / 2.54));
				}
				else
				{
					if (m_PrinterInfo.View == View.Portrait)
						CraeteComboBoxItems(new Size(m_PrinterInfo.PageWidth, m_PrinterInfo.PageHeight));
					else
						CraeteComboBoxItems(new Size(m_PrinterInfo.PageHeight, m_PrinterInfo.PageWidth));
				}
				// The margin boxes show the stored values unscaled, while the preview below
				// multiplies them by Dx.
				txtLeft.Text = m_PrinterInfo.Margin.Left.ToString();
				txtTop.Text = m_PrinterInfo.Margin.Top.ToString();
				txtRight.Text = m_PrinterInfo.Margin.Right.ToString();
				txtBottom.Text = m_PrinterInfo.Margin.Bottom.ToString();
				txtblock.Margin = new Thickness(m_PrinterInfo.Margin.Left * Dx, m_PrinterInfo.Margin.Top * Dx, m_PrinterInfo.Margin.Right * Dx, m_PrinterInfo.Margin.Bottom * Dx);
				// Exactly one button of each pair is checked from the stored Unit and View.
				rbUnit.IsChecked = (m_PrinterInfo.Unit == Unit.Unit ? true : false);
				rbCentimeter.IsChecked = (m_PrinterInfo.Unit == Unit.Cm ? true : false);
				rbPortrait.IsChecked = (m_PrinterInfo.View == View.Portrait ? true : false);
				rbLandscape.IsChecked = (m_PrinterInfo.View == View.Landscape ? true : false);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Form Load");
			}
		}
	}
}
