/*
 * Styles each row of the PTIII6 data grid as it loads, choosing its background and whether it
 * accepts input from its zero-based index. Rows 15, 16, 20 and 21 get the brush from col and are
 * disabled. Rows 0, 13, 14 and 17–19 get the brush from color and stay enabled. Rows 1–12 keep the
 * default background but are disabled.
 */
namespace DradeVel.UI
{
  using System.Web;
  using System.Web.UI;
  using System.Windows;
  using System.Windows.Controls;
  using Focus.Conn;
  using DradeVel.BL;
  using DradeVel.DataStructs;
  using Focus.GSTN.API;


  /// <summary>
  /// Interaction logic for grdMainGSTR9.xaml
  /// </summary>
  public partial class grdMainGSTR9 : Grid
  {
    private void dgPTIII6_LoadingRow(object sender, DataGridRowEventArgs e)
    {
      System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(255, 252, 214, 122);
      System.Windows.Media.Color color3 = System.Windows.Media.Color.FromArgb(255, 166, 166, 166);
      System.Windows.Media.Color col = System.Windows.Media.Color.FromArgb(255, 173, 216, 230);

      int index = e.Row.GetIndex();
      if (index == 15 || index == 16 || index == 20 || index == 21)
      {
        e.Row.Background = new System.Windows.Media.SolidColorBrush(col);  
      }
      else if (index == 0 || index == 13 || index == 14 || index == 17 || index == 18 || index == 19)
      {
        e.Row.Background = new System.Windows.Media.SolidColorBrush(color);
      }
      else
      {
        // Clearing the value, rather than leaving it alone, drops any brush a reused row container
        // kept from an earlier index.
        e.Row.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
      }
      if(index == 1 || index == 2 || index == 3 || index == 4 || index == 5 || index == 6 || index == 7 || index == 8 ||
        index == 9 || index == 10 || index == 11 || index == 12 || index == 15 || index == 16 || index == 20 || index == 21)
      {
        e.Row.IsEnabled = false; 
      }
      else
      {
        // Setting true explicitly means a reused container from a disabled index does not stay
        // disabled.
        e.Row.IsEnabled = true;
      }
    }
  }
}
