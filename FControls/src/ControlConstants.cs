/*
 * Declares the delegate types that the controls use as event signatures. Most follow the
 * sender-and-arguments pattern with WPF input or routed event arguments, while a few pass a plain
 * value in place of an event-arguments object.
 */
using System;

namespace FControls
{
    /// <summary>
    /// Button click event handler delegate.
    /// </summary>
    public delegate void OnButtonClick(object sender, System.Windows.Input.MouseEventArgs e);
    public delegate void OnRBtnClick(object sender, System.Windows.Input.MouseEventArgs e);
    public delegate void OnClick(object sender, EventArgs e);
    public delegate void OnListItemSelectionChange(object sender, EventArgs e);
    /// <summary>
    /// Passes only the page number and no sender, so a handler cannot tell which pager raised the
    /// event.
    /// </summary>
    public delegate void OnPageChange(int CurrentPage);
    public delegate void ListItemSelectedWithMouse(object sender, System.Windows.Input.MouseButtonEventArgs e);
    public delegate void UpKeyEventHandler(object sender, System.Windows.Input.KeyEventArgs e);
    /// <summary>
    /// The first argument is an int id in place of a sender, so handlers receive the selected id
    /// but not the source control.
    /// </summary>
    public delegate void OnCMBSelectionChanged(int iId, System.Windows.RoutedEventArgs e);
    public delegate void TimeChangedEventHandler(object sender, System.Windows.RoutedEventArgs e);
    public delegate void UserCtrlDoubleClickEventHandler(object node, System.Windows.Input.MouseButtonEventArgs e);
    public delegate void ScheduleDoubleClickEventHandler(object node, ScheduleArgs e);

    public delegate void OnFormulaTextChange(object sender, EventArgs e);

    public delegate void PrevioustMonthClickEventHandler(object sender, EventArgs e);
    public delegate void NextMonthClickEventHandler(object sender, EventArgs e);

    /// <summary>
    /// MenuItemClick event handler.
    /// </summary>
    public delegate void MenuItemClickEventHandler(object sender, System.Windows.RoutedEventArgs e);
    public delegate void LinkClickHandler(object link, LinkArgs e);

    public delegate void OptionEventHandler(object sender, OptionArgs o);

    //If OptionCtrltext Leave is Fired
    public delegate void OptionCtrlTextLeave(object sender, EventArgs e);

    /// <summary>
    /// Carries the image as raw bytes rather than as an event-arguments object.
    /// </summary>
    public delegate void onMaximize(byte[] imgSource);
       
    public delegate void NodeClickEventHandler(object node,System.Windows.Input.MouseEventArgs e);
    public delegate void NodeDoubleClickEventHandler(object node, System.Windows.Input.MouseEventArgs e);

    /// <summary>
    /// Passes the new text directly as a string instead of wrapping it in event arguments.
    /// </summary>
    public delegate void TextChangedEventHandler(object sender, string text);
}
