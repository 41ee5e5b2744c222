/*
 * Static entry points that each build a new FMessegeBoxForm, set its buttons, icon, message text
 * and caption, then block on ShowDialog and return the Result field the form writes before it
 * closes. Buttons must be configured before ShowDialog, because the form turns each button's Tag,
 * or the stored button set, into the result. Result only has meaning once ShowDialog has returned.
 */
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using System.Windows.Media.Animation;

namespace FControls
{
    public class FMessageBox
    {
        /// <summary>
        /// Shows an OK-only box with no caption set. Passing MessageBoxImage.None still lands in
        /// the default branch of SetImages, so the information image appears.
        /// </summary>
        public static MessageBoxResult Show(string text)
        {
            FMessegeBoxForm MessegeBox = new FMessegeBoxForm();
            MessegeBox.SetButtonContent(MessageBoxButton.OK);
            MessegeBox.SetImages(MessageBoxImage.None);
            MessegeBox.txtMessegeText.Text = text;
            MessegeBox.ShowDialog();
            return MessegeBox.Result;
        }

        public static MessageBoxResult Show(string text, string Caption)
        {
            FMessegeBoxForm MessegeBox = new FMessegeBoxForm();
            MessegeBox.SetButtonContent(MessageBoxButton.OK);
            MessegeBox.SetImages(MessageBoxImage.None);
            MessegeBox.txtMessegeText.Text = text;
            MessegeBox.cntCaption.Content = Caption;
            MessegeBox.ShowDialog();
            return MessegeBox.Result;
        }

        public static MessageBoxResult Show(string text, string Caption, MessageBoxButton button)
        {
            FMessegeBoxForm MessegeBox = new FMessegeBoxForm();
            MessegeBox.SetButtonContent(button);
            MessegeBox.SetImages(MessageBoxImage.None);
            MessegeBox.txtMessegeText.Text = text;
            MessegeBox.cntCaption.Content = Caption;
            MessegeBox.ShowDialog();
            return MessegeBox.Result;
        }
        /// <summary>
        /// Unlike the overloads above, this one applies the caller's icon. Information, Warning and
        /// Error share values with Asterisk, Exclamation and Hand, so they map to the same images.
        /// </summary>
        public static MessageBoxResult Show(string text, string Caption, MessageBoxButton button,MessageBoxImage Icon)
        {
            FMessegeBoxForm MessegeBox = new FMessegeBoxForm();
            MessegeBox.SetButtonContent(button);
            MessegeBox.txtMessegeText.Text = text;
            MessegeBox.cntCaption.Content = Caption;
            MessegeBox.SetImages(Icon);
            MessegeBox.ShowDialog();
            return MessegeBox.Result;
        }

        /// <summary>
        /// Builds a Log/Send box without calling SetButtonContent, so m_MB keeps its default
        /// MessageBoxButton.OK and Enter yields OK. ErrorText becomes the message. Through their
        /// Tag values in Button_Click, Log maps to OK and Send maps to Yes.
        /// </summary>
        public static MessageBoxResult ShowError(string text, string caption, string ErrorText, string comp)
        {
            FMessegeBoxForm MessegeBox = new FMessegeBoxForm();

            MessegeBox.cntCaption.Content = caption;
            MessegeBox.txtMessegeText.Text = ErrorText;
            MessegeBox.btnCancel.Visibility = System.Windows.Visibility.Collapsed; 
            MessegeBox.btnOk.Content = GlobalPref.GetResourceValueResx("Log");
            MessegeBox.btnOk.Tag = enButtons.LOG;
            MessegeBox.btnSend.Content = GlobalPref.GetResourceValueResx("Send");
            MessegeBox.btnSend.Tag = enButtons.SEND;
            MessegeBox.cntCaption.Content = caption;
            MessegeBox.SetImages(MessageBoxImage.Hand);
            MessegeBox.ShowDialog();
     
            return MessegeBox.Result;
        }

        private void MesgeBoxSize(string szMessage)
        {
        }
    }
}
