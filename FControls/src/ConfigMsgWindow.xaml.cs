/*
 * Implements a time entry grid that keeps an "HH:MM" string in txtTime, or "HH:MM:SS" when
 * EnableSecondsSelection is true, and lets the user change it by typing, with arrow keys, or by
 * picking from hour, minute and second lists in the Cmb drop-down. The keyboard handlers treat the
 * text as fixed two-digit fields starting at offsets 0, 3 and 6. After each key they rebuild the
 * whole string and select a field. OutputTime merges the text with any list selections, with the
 * lists taking precedence, and most handlers write its result back into txtTime. The Loaded
 * handler seeds the zero-filled layout that the colon-splitting code indexes into.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
 
namespace FControls
{
  /// <summary>
  /// Interaction logic for CTimePickerControl.xaml
  /// </summary>
  public partial class CTimePickerControl : Grid
  {
    private string strText;
    /// <summary>
    /// Holds the message of the last caught exception; the code here only writes it.
    /// </summary>
    private string strMsg;
    private char chInput;
    /// <summary>
    /// Shared scratch value: SplitTime uses it as its loop counter, and NormalizeField and
    /// StepField use it for parsed numbers.
    /// </summary>
    private int iVal;
    /// <summary>
    /// Caret position captured at the start of each key handler; GetFieldIndex reads it.
    /// </summary>
    private int iStart;
    private Popup pop;
    /// <summary>
    /// Holds the selection index carried across when the expanders swap between the fine and coarse
    /// lists.
    /// </summary>
    private int iIndex = -1;

    public static readonly DependencyProperty EnableSecondsSelectionProperty = DependencyProperty.Register("EnableSecondsSelection", typeof(bool), typeof(FTimePickerControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

    public CTimePickerControl()
    {
      InitializeComponent();
      txtTime.PreviewTextInput += new TextCompositionEventHandler(txtTime_PreviewTextInput);
      txtTime.LostFocus += new RoutedEventHandler(txtTime_LostFocus);
      txtTime.PreviewKeyDown += new KeyEventHandler(txtTime_PreviewKeyDown);
    }

    public bool EnableSecondsSelection
    {
      get { return (bool)GetValue(EnableSecondsSelectionProperty); }
      set { SetValue(EnableSecondsSelectionProperty, value); }
    }

    /// <summary>
    /// Builds the displayed time from the text, then lets each list that has a selection override
    /// its field. A non-numeric part does not throw here. On any exception the current text is
    /// returned unchanged.
    /// </summary>
    public string OutputTime
    {
      get
      {
        string strTime = null;
        int iCount = EnableSecondsSelection ? 3 : 2;
        string[] strParts = SplitTime(iCount);
        for (int i = 0; i < iCount; i++)
        {
          if (strParts[i].Length < 2)
            strParts[i] = "0" + strParts[i];
        }
        try
        {
          // The hour list index is the hour itself, so index 7 gives "07".
          if (lstHours.SelectedIndex >= 0)
            strParts[0] = string.Format("{0:d2}", lstHours.SelectedIndex);
          strParts[1] = GetListValue(lstMinutes, lstMin1, strParts[1]);
          if (EnableSecondsSelection)
            strParts[2] = GetListValue(lstSeconds, lstSec1, strParts[2]);
          strTime = FormatTime(strParts);
        }
        catch (Exception ex)
        {
          strMsg = ex.Message;
          strTime = txtTime.Text;
        }
        return strTime;
      }
    }

    /// <summary>
    /// With the fine list visible, its index is the value. Otherwise the coarse list counts in
    /// steps of five, so coarse index 3 gives "15". With neither list selected, the text's value is
    /// kept.
    /// </summary>
    private string GetListValue(ListView lstFine, ListView lstCoarse, string strCurrent)
    {
      if (lstFine.SelectedIndex < 0 && lstCoarse.SelectedIndex < 0)
        return strCurrent;
      if (lstFine.Visibility == Visibility.Visible)
        return string.Format("{0:d2}", lstFine.SelectedIndex);
      return string.Format("{0:d2}", lstCoarse.SelectedIndex * 5);
    }

    /// <summary>
    /// Empty parts become "00", so "12:" with two fields yields "12" and "00".
    /// </summary>
    private string[] SplitTime(int iCount)
    {
      string[] strParts = txtTime.Text.Split(':');
      for (iVal = 0; iVal < iCount; iVal++)
        strParts[iVal] = string.IsNullOrEmpty(strParts[iVal]) ? "00" : strParts[iVal];
      return strParts;
    }

    private string FormatTime(string[] strParts)
    {
      if (EnableSecondsSelection)
        return string.Format("{0}:{1}:{2}", strParts[0], strParts[1], strParts[2]);
      return string.Format("{0}:{1}", strParts[0], strParts[1]);
    }

    /// <summary>
    /// Maps the caret to a field: 0–1 give hours, 2–4 give minutes, and 5 or more give seconds only
    /// when they are enabled. So a caret just after the hours already counts as minutes.
    /// </summary>
    private int GetFieldIndex()
    {
      if (EnableSecondsSelection && iStart > 4)
        return 2;
      return iStart >= 2 ? 1 : 0;
    }

    private static int MaxValue(int iField)
    {
      return iField == 0 ? 23 : 59;
    }

    private void SelectField(int iField)
    {
      txtTime.Select(iField * 3, 2);
    }

    /// <summary>
    /// Pads to two digits, then, if the value exceeds iMax, tries the digits swapped before falling
    /// back to "00". With iMax 59, "75" becomes "57", while "99" becomes "00".
    /// </summary>
    private string NormalizeField(string strPart, int iMax)
    {
      if (strPart.Length < 2)
        strPart = "0" + strPart;
      iVal = Convert.ToInt32(strPart);
      if (iVal > iMax)
      {
        strPart = string.Format("{0}{1}", strPart[1], strPart[0]);
        iVal = Convert.ToInt32(strPart);
        if (iVal > iMax)
          strPart = "00";
      }
      return strPart;
    }

    /// <summary>
    /// Up decreases and Down increases, each wrapping at the ends, so hours "00" with Up become
    /// "23" and "59" minutes with Down become "00". If parsing fails, Up yields iMax and Down
    /// yields "01".
    /// </summary>
    private string StepField(string strPart, Key key, int iMax)
    {
      try
      {
        iVal = Convert.ToInt32(strPart);
        if (key == Key.Up)
          iVal = iVal <= 0 ? iMax : iVal - 1;
        else if (key == Key.Down)
          iVal = iVal >= iMax ? 0 : iVal + 1;
        return (iVal < 10 ? "0" : "") + iVal.ToString();
      }
      catch (Exception ex)
      {
        strMsg = ex.Message;
        if (key == Key.Up)
          return iMax.ToString();
        if (key == Key.Down)
          return "01";
        return strPart;
      }
    }

    private void button1_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Toggles the drop-down, then writes the list-merged time into the box.
        Cmb.IsDropDownOpen = !Cmb.IsDropDownOpen;
        txtTime.Text = OutputTime;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        txtTime.Text = OutputTime;
      }
      catch (Exception ex)
      {
        strMsg = ex.Message;
      }
    }

    private void expanderseconds_Expanded(object sender, RoutedEventArgs e)
    {
      iIndex = lstSec1.SelectedIndex;
      lstSec1.Visibility = Visibility.Collapsed;
      lstSeconds.Visibility = Visibility.Visible;
      // Maps a coarse selection to the matching fine index, for example coarse 3 to fine 15.
      // Without a selection, it clears the fine list.
      lstSeconds.SelectedIndex = iIndex >= 0 ? iIndex * 5 : -1;
      txtTime.Text = OutputTime;
    }

    private void expanderseconds_Collapsed(object sender, RoutedEventArgs e)
    {
      iIndex = lstSeconds.SelectedIndex;
      lstSeconds.Visibility = Visibility.Collapsed;
      lstSec1.Visibility = Visibility.Visible;
      // Integer division rounds down to the coarse step, so fine index 17 becomes coarse 3.
      lstSec1.SelectedIndex = iIndex >= 0 ? iIndex / 5 : -1;
      txtTime.Text = OutputTime;
    }

    private void expander1_Collapsed(object sender, RoutedEventArgs e)
    {
      iIndex = lstMinutes.SelectedIndex;
      lstMinutes.Visibility = Visibility.Collapsed;
      lstMin1.Visibility = Visibility.Visible;
      lstMin1.SelectedIndex = iIndex >= 0 ? iIndex / 5 : -1;
      txtTime.Text = OutputTime;
    }

    private void expander1_Expanded(object sender, RoutedEventArgs e)
    {
      iIndex = lstMin1.SelectedIndex;
      lstMin1.Visibility = Visibility.Collapsed;
      lstMinutes.Visibility = Visibility.Visible;
      lstMinutes.SelectedIndex = iIndex >= 0 ? iIndex * 5 : -1;
      txtTime.Text = OutputTime;
    }

    private void lstHours_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (Cmb.IsDropDownOpen)
        Cmb.IsDropDownOpen = false;
      txtTime.Text = OutputTime;
      ((UIElement)Parent).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void lstMinutes_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        if (Cmb.IsDropDownOpen)
          Cmb.IsDropDownOpen = false;
        txtTime.Text = OutputTime;
      }
    }

    private void txtTime_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Delete is swallowed so the fixed field layout can never lose characters.
      if (e.Key == Key.Delete)
      {
        e.Handled = true;
        return;
      }
      iStart = txtTime.SelectionStart;
      int iCount = EnableSecondsSelection ? 3 : 2;
      int iField = GetFieldIndex();
      string[] strParts;
      // Backspace and Left normalize the current field and move to the previous field; Right moves
      // to the next. Both wrap around the field count, so with two fields Left from hours selects
      // minutes.
      if (e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right)
      {
        strParts = SplitTime(iCount);
        strParts[iField] = NormalizeField(strParts[iField], MaxValue(iField));
        txtTime.Text = FormatTime(strParts);
        if (e.Key == Key.Right)
          SelectField((iField + 1) % iCount);
        else
          SelectField((iField + iCount - 1) % iCount);
        e.Handled = true;
      }
      else if (e.Key == Key.Down || e.Key == Key.Up)
      {
        // Up and Down step only the field under the caret and keep it selected.
        iVal = 0;
        strParts = txtTime.Text.Split(':');
        strParts[iField] = StepField(strParts[iField], e.Key, MaxValue(iField));
        txtTime.Text = FormatTime(strParts);
        SelectField(iField);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Handles every character input here and marks it handled, so the TextBox never inserts text
    /// itself. A digit at the field start replaces the first digit and selects the second. A digit
    /// elsewhere replaces the second digit and jumps to the next field. Non-digits leave the value
    /// but still move the selection.
    /// </summary>
    private void txtTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      chInput = Convert.ToChar(e.Text);
      iStart = txtTime.SelectionStart;
      int iCount = EnableSecondsSelection ? 3 : 2;
      int iField = GetFieldIndex();
      bool bDigit = chInput >= '0' && chInput <= '9';
      string[] strParts = txtTime.Text.Split(':');
      strText = strParts[iField];
      if (iStart == iField * 3)
      {
        if (bDigit)
        {
          strText = string.Format("{0}{1}", chInput, strText[1]);
          // Clearing all lists makes OutputTime take the typed text instead of old list picks.
          UnSelect(-1);
        }
        strParts[iField] = strText;
        txtTime.Text = FormatTime(strParts);
        txtTime.Select(iStart + 1, 1);
      }
      else
      {
        if (bDigit)
        {
          strText = string.Format("{0}{1}", strText[0], chInput);
          // The whole field is checked only after the second digit. With minutes "12:74", typing 9
          // gives "79", which is above 59 and so becomes "00".
          if (Convert.ToInt32(strText) > MaxValue(iField))
            strText = "00";
          UnSelect(-1);
        }
        strParts[iField] = strText;
        txtTime.Text = FormatTime(strParts);
        SelectField((iField + 1) % iCount);
      }
      e.Handled = true;
    }

    private void txtTime_LostFocus(object sender, RoutedEventArgs e)
    {
      // While the drop-down is open, losing focus does not rewrite the text; the drop-down
      // handlers commit instead.
      if (!Cmb.IsDropDownOpen)
        txtTime.Text = OutputTime;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      // Tab or Return with the drop-down open commits the list choice, closes it and advances
      // focus.
      if (Cmb.IsDropDownOpen && (e.Key == Key.Tab || e.Key == Key.Return))
      {
        txtTime.Text = OutputTime;
        Cmb.IsDropDownOpen = false;
        ((UIElement)Parent).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }

    /// <summary>
    /// Kind -1 clears every list. Kinds 0, 1 and 2 clear the hour, minute or second lists
    /// respectively.
    /// </summary>
    private void UnSelect(int iKind)
    {
      switch (iKind)
      {
        case -1:
          lstHours.SelectedIndex = -1;
          lstMin1.SelectedIndex = -1;
          lstMinutes.SelectedIndex = -1;
          lstSec1.SelectedIndex = -1;
          lstSeconds.SelectedIndex = -1;
          break;
        case 0:
          lstHours.SelectedIndex = -1;
          break;
        case 1:
          lstMin1.SelectedIndex = -1;
          lstMinutes.SelectedIndex = -1;
          break;
        case 2:
          lstSec1.SelectedIndex = -1;
          lstSeconds.SelectedIndex = -1;
          break;
      }
    }

    private void TXtBorder_Loaded(object sender, RoutedEventArgs e)
    {
      UnSelect(-1);
      if (EnableSecondsSelection)
      {
        lstSec1.Visibility = Visibility.Visible;
        expanderseconds.Visibility = Visibility.Visible;
        txtTime.Text = "00:00:00";
      }
      else
      {
        txtTime.Text = "00:00";
      }
      // Reattaches the drop-down's Popup under the text box and lets it close when the user clicks
      // outside it.
      pop = generalMethods.FindVisualDescendantByType<Popup>(Cmb);
      if (pop != null)
      {
        pop.PlacementTarget = txtTime;
        pop.StaysOpen = false;
        pop.PopupAnimation = PopupAnimation.Scroll;
      }
    }
  }
}
