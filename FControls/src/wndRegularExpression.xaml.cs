/*
 * Implements a dialog for building a .NET regular expression piece by piece and testing it against
 * a sample string. Radio buttons and check boxes each produce a small pattern fragment in a
 * preview box (Results, textGroup or textSpecialChar), and the Insert buttons append that fragment
 * to the expression editor. The character-class fragment is rebuilt from two pieces of shared
 * state: rBtn, the last class button handled, and strRep, the current quantifier suffix.
 * Quantifier, Lazy and Absent changes therefore all route back through NamedClass_CheckedChanged.
 * The caller passes a starting pattern in through RegularExpressionText and reads it back after
 * the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FocusWpfControls;
using System.Text.RegularExpressions; 

namespace FControls
{
	/// <summary>
	/// Interaction logic for wndRegularExpression.xaml
	/// </summary>
	public partial class wndRegularExpression : CustomWindow
	{
    /// <summary>
    /// Holds the pattern exchanged with the caller: it is loaded into the editor on Loaded,
    /// replaced by the editor text on OK, and set to an empty string on Cancel.
    /// </summary>
    private string strRE;
    /// <summary>
    /// Quantifier suffix appended to every character-class fragment, such as "+", "{2,5}" or "*?".
    /// It starts as null, which string concatenation treats as empty.
    /// </summary>
    private string strRep;
    /// <summary>
    /// Last character-class radio button passed to NamedClass_CheckedChanged, so that quantifier,
    /// Lazy and Absent changes can rebuild its fragment. It must be non-null before any of those
    /// handlers run, because NamedClass_CheckedChanged reads its IsChecked.
    /// </summary>
    private RadioButton rBtn;

    public wndRegularExpression()
    {
      this.InitializeComponent();
      // These captions are set in code; the initial help text below is the same text that the
      // rbtnSyntax case shows.
      this.Named.Content = "Named Capture (?<Name>)";
      this.Balancing.Content = "Balancing Grp (?<N1-N2>)";
      this.MatchPrefix.Content = "Match prefix but exclude it (?<=)";
      this.NotMatchSuffix.Content = "Match if suffix is not present (?<!)";
      this.textHelp.Text = 
        @"\       escape (enable or disable meta character meaning) 

|       alternation

(...)   group

[...]   character class ";
     }

    /// <summary>
    /// Compiles the editor text and reports whether it matches the sample string.
    /// </summary>
    private void btnResult_Click(object sender, RoutedEventArgs e)
    {
      Regex oTest;
      try
      {
        // The Regex constructor throws ArgumentException for a malformed pattern such as "(ab";
        // the message is shown and the test stops.
        oTest = new Regex(textRExpression.Text);
      }
      catch(ArgumentException ex)
      {
        MessageBox.Show("Invalid Regular Expression: " + ex.Message);
        return;
      }
      // IsMatch succeeds if the pattern matches anywhere in the sample unless it is anchored, so
      // the pattern \d with the sample "a1b" reports Valid String.
      if(oTest.IsMatch(textString.Text)==true)
        MessageBox.Show("Valid String");
			else
        MessageBox.Show("Not Valid String");
     }

    /// <summary>
    /// The three Insert handlers always append to the end of the expression, not at the caret.
    /// </summary>
    private void InsertBtn_Click(object sender, RoutedEventArgs e)
    {
       textRExpression.Text = textRExpression.Text + Results.Text;
    }

private void btnGroupInsert_Click(object sender, RoutedEventArgs e)
    {
       textRExpression.Text = textRExpression.Text + textGroup.Text;    
    }

   private void buttonSCInsert_Click(object sender, RoutedEventArgs e)
    {
      textRExpression.Text = textRExpression.Text + textSpecialChar.Text;
    }

          /// <summary>
          /// Shows the help text for whichever help radio button became checked. Unchecked events
          /// and names not listed leave the text as it is.
          /// </summary>
          private void rbtnCharacterclass_CheckChanged(object sender, RoutedEventArgs e)
     {
       RadioButton oTest = (RadioButton)sender;
       if(oTest.IsChecked.Value == true)
        switch(oTest.Name)
			{
			case "rbtnSyntax":
				textHelp.Text = 
                @"\       escape (enable or disable meta character meaning) 

|       alternation

(...)   group

[...]   character class ";
				break;
			case "rbtnCharacters":
				textHelp.Text = 
                @"\t            horizontal tab (0x09) 

\v           vertical tab   (0x0B)

\n           newline        (0x0A)

\r            return         (0x0D)

\b           back space     (0x08)

\f            form feed      (0x0C)

\a           bell           (0x07)

\e           escape         (0x1B)

\nnn       octal char            (encoded byte value)

\xHH      hexadecimal char      (encoded byte value)

\x{7HHHHHHH} wide hexadecimal char (character code point value)

\cx          control char          (character code point value)

\C-x         control char          (character code point value)

\M-x         meta  (x|0x80)        (character code point value)

\M-\C-x      meta control char     (character code point value)

 (* \b is effective in character class [...] only)";
				break;
			case "rbtnQuantifier":
				textHelp.Text = 
                @" greedy

?       1 or 0 times

*        0 or more times

+       1 or more times

{n,m}   at least n but not more than m times

{n,}    at least n times

{,n}    at least 0 but not more than n times ({0,n})

{n}     n times

reluctant

??      1 or 0 times

*?       0 or more times

+?      1 or more times

{n,m}?  at least n but not more than m times 

{n,}?   at least n times

{,n}?   at least 0 but not more than n times (== {0,n}?)

possessive (greedy and does not backtrack after repeated)

?+      1 or 0 times

*+       0 or more times

++      1 or more times

({n,m}+, {n,}+, {n}+ are possessive op. in ONIG_SYNTAX_JAVA only)";
				break;
			case "rbtnAnchors":
				textHelp.Text = 
                @"       beginning of the line

$       end of the line

\b      word boundary

\B      not word boundary

\A      beginning of string

\Z      end of string, or before newline at the end

\z      end of string

\G      matching start position (*)";
				break;
			case "rbtnCharacterclass":
				textHelp.Text = 
                @"...    negative class (lowest precedence operator)

 x-y     range from x to y

 [...]   set (character class in character class)

 ..&&..  intersection (low precedence at the next of )

 ex. [a-w&&[c-g]z] ==> ([a-w] AND ([c-g] OR z)) ==> [abh-w]

 * If you want to use '[', '-', ']' as a normal character

 in a character class, you should escape these characters by ''.";
				break;
			case "rbtnExtended":
				textHelp.Text = 
                @"   (?#...)            comment

   (?imx-imx)         option on/off

              i: ignore case

              m: multi-line (dot(.) match newline)

              x: extended form

   (?imx-imx:subexp)  option on/off for subexp

   (?:subexp)         not captured group

   (subexp)           captured group

   (?=subexp)         look-ahead

   (?!subexp)         negative look-ahead

   (?<=subexp)        look-behind

   (?<!subexp)        negative look-behind

   Subexp of look-behind must be fixed character

   length. But different character length is allowed

   in top level alternatives only. ex. (?<=a|bc) is+

   OK. (?<=aaa(?:b|cd)) is not allowed.

   In negative-look-behind, captured group is not

   allowed, but shy group(?:) is allowed.

   (?>subexp)         atomic group

   do not backtrack in subexp.

	 (?<name>subexp)    define named group

	 (All characters of the name must be a word

	 character. And first character must not be a digit

	 or uppper case)

	 Not only a name but a number is assigned like a

	 captured group.

	 Assigning the same name as two or more subexps is

	 allowed. In this case, a subexp call can not be

	 performed although the back reference is possible.";
				break;
			case "rbtnBackreference":
				textHelp.Text = 
                @"\n               back reference by group number (n >= 1)

\k<name>    back reference by group name

	In the back reference by the multiplex definition name,

	a subexp with a large number is referred to preferentially.

	(When not matched, a group of the small number is referred to.)";
				break;
			case "rbtnSubexp":
				textHelp.Text = 
                @"\g<name>    call by group name 

\g<n>          call by group number (n >= 1)

	* left-most recursive call is not allowed.

	ex. (?<name>a|\g<name>b)   => error

	(?<name>a|b\g<name>c)  => OK

	* Call by group number is forbidden if named group is defined in the

	pattern and ONIG_OPTION_CAPTURE_GROUP is not setted.

	* If the option status of called group is different from calling

	position then the group is option is effective.";
				break;
			case "rbtnCapturedgroup":
				textHelp.Text = 
                @"Behavior of the no-named group (...) changes with the following

 conditions. (But named group is not changed.)

 case 1. /.../     (named group is not used, no option)

 (...) is treated as a captured group.

 case 2. /.../g    (named group is not used, 'g' option)

 (...) is treated as a no-captured group (?:...).

 case 3. /..(?<name>..)../   (named group is used, no option)

 (...) is treated as a no-captured group (?:...).

  numbered-backref/call is not allowed.

 case 4. /..(?<name>..)../G  (named group is used, 'G' option)

 (...) is treated as a captured group.

 numbered-backref/call is allowed.";
				break;
			}
     }

     /// <summary>
     /// Sets the default selections: Anything with no quantifier and the syntax help page. rBtn is
     /// assigned here so that later handlers that pass it on have a button to work with.
     /// </summary>
     private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      Anything.IsChecked = true;
      rBtn = Anything;
      Once.IsChecked = true;
      // Shows the pattern supplied through RegularExpressionText; if none was supplied, the null
      // value leaves the editor empty.
      textRExpression.Text = strRE;    
      rbtnSyntax.IsChecked = true;
    }

    /// <summary>
    /// Adds or removes the lazy "?" on strRep, then rebuilds the current class fragment. For
    /// example, "+" becomes "+?" when checked and returns to "+" when unchecked, because unchecking
    /// removes the last character.
    /// </summary>
    private void Lazy_CheckedChanged(object sender, RoutedEventArgs e)
    {
      if( Lazy.IsChecked.Value == true)
          strRep = strRep + "?";
			else if(!string.IsNullOrEmpty(strRep))
				strRep = strRep.Substring(0, strRep.Length -1);

      NamedClass_CheckedChanged(rBtn, null);
    }

   /// <summary>
   /// Builds the Results fragment for the class button in sender and records that button in rBtn.
   /// Absent selects the negated form, for example \d becomes \D and a specific character c becomes
   /// [^c]. strRep is appended in either form.
   /// </summary>
   private void NamedClass_CheckedChanged(object sender, RoutedEventArgs e)
    {
      rBtn = (RadioButton)sender;

     if(rBtn.IsChecked.Value == true)
			 if(Absent.IsChecked.Value == false)
			 {
       switch(rBtn.Name)
       {
         case "Anything":
           Results.Text = "." + strRep;
           break; 
         case "Alphanumeric":
           Results.Text = @"\w" + strRep;
           break;
				 case "Digit":
           Results.Text = @"\d" + strRep;
           break;
				 case "Whitespace":
           Results.Text = @"\s" + strRep;
           break;
				 case "Specific":
           Results.Text = TheCharacter.Text + strRep;
           break;
				 case "NamedClass":
           NamedBox.IsEnabled = true;
					 // If nothing is selected, selecting the first item changes the selection;
					 // otherwise the selection handler is called directly so the fragment picks up
					 // the current strRep and Absent state.
					 if(NamedBox.SelectedIndex == -1)
							NamedBox.SelectedIndex = 0;
						 else
  						NamedBox_SelectedIndexChanged(null,null);
           break;
				 case "SpecifiedSet":
           SpecifiedBox.IsEnabled = true;
  					if(SpecifiedBox.SelectedIndex == -1)
							SpecifiedBox.SelectedIndex = 0;
						else
  						SpecifiedBox_SelectedIndexChanged(null,null);
           break;
			 }
			 }
			else
 			 {
        // Negated branch. Here Anything yields only the quantifier, because "." has no
        // single-token negation.
        switch(rBtn.Name)
        {
         case "Anything":
           Results.Text = "" + strRep;
           break; 
         case "Alphanumeric":
           Results.Text = @"\W" + strRep;
           break;
				 case "Digit":
           Results.Text = @"\D" + strRep;
           break;
				 case "Whitespace":
           Results.Text = @"\S" + strRep;
           break;
				 case "Specific":
           Results.Text = "[^" + TheCharacter.Text + "]" + strRep;
           break;
				 case "NamedClass":
           NamedBox.IsEnabled = true;
					if(NamedBox.SelectedIndex == -1)
							NamedBox.SelectedIndex = 0;
						else
  						NamedBox_SelectedIndexChanged(null,null);
           break;
				 case "SpecifiedSet":
           SpecifiedBox.IsEnabled = true;
 					if(SpecifiedBox.SelectedIndex == -1)
							SpecifiedBox.SelectedIndex = 0;
						else
  						SpecifiedBox_SelectedIndexChanged(null,null);
           break;
         }
   			}
       else
       {
         // When a combo-backed class button is unchecked, its combo box is disabled again.
         if(rBtn.Name == "NamedClass")
           NamedBox.IsEnabled = false;
				 if(rBtn.Name == "SpecifiedSet")
           SpecifiedBox.IsEnabled = false;
			 }
    
    }

     /// <summary>
     /// Builds a Unicode category or block fragment from the selected item's caption. For example,
     /// "Lu" with strRep "+" gives \p{Lu}+, or \P{Lu}+ when Absent is checked.
     /// </summary>
     private void NamedBox_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
   {
			 if(Absent.IsChecked.Value == false)
       Results.Text = @"\p{" + ComboString(NamedBox.SelectedItem) + "}" + strRep;
			 else
       Results.Text = @"\P{" + ComboString(NamedBox.SelectedItem) + "}" + strRep;
      
   }

    /// <summary>
    /// Returns the caption of a ComboBoxItem, or an empty string when nothing is selected. Items
    /// are expected to be ComboBoxItem instances.
    /// </summary>
    private string ComboString(object obj)
    {
      if(obj != null)
      return (obj as ComboBoxItem).Content.ToString();
      else
        return string.Empty;
    }
    
    /// <summary>
    /// Wraps the selected set in brackets, for example "a-z" gives [a-z], or [^a-z] when Absent is
    /// checked.
    /// </summary>
    private void SpecifiedBox_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
			 if(Absent.IsChecked.Value == false)
       Results.Text = "[" + ComboString(SpecifiedBox.SelectedItem) + "]" + strRep;
			 else
       Results.Text = "[^" + ComboString(SpecifiedBox.SelectedItem) + "]" + strRep;
    }

    /// <summary>
    /// Rebuilds the current class fragment so that it switches between its plain and negated forms.
    /// </summary>
    private void Absent_CheckedChanged(object sender, RoutedEventArgs e)
    {
     NamedClass_CheckedChanged(rBtn, null);
    }

     /// <summary>
     /// Maps the checked quantifier button to strRep and enables the N and M boxes only for the
     /// counted forms. For example, FromNtoM with N=2 and M=5 gives "{2,5}". It then reapplies Lazy
     /// and rebuilds the current class fragment.
     /// </summary>
     private void ZeroOrOne_CheckedChanged(object sender, RoutedEventArgs e)
    {
      RadioButton oTest = (RadioButton)sender;
      if(oTest.IsChecked.Value == true)
        switch(oTest.Name)
       {
         case "Once":
					 strRep = "";
           NBox.IsEnabled = false;
           MBox.IsEnabled = false;
           break; 
         case "Any":
					 strRep = "*";
 					 NBox.IsEnabled = false;
           MBox.IsEnabled = false;
					 break;
				 case "OneOrMore":
					 strRep = "+";
           NBox.IsEnabled = false;
           MBox.IsEnabled = false;
           break;
				 case "ZeroOrOne":
					 strRep = "?";
           NBox.IsEnabled = false;
           MBox.IsEnabled = false;
           break;
				 case "ExactlyN":
           NBox.IsEnabled = true;
           MBox.IsEnabled = true;
			     // The count boxes are read only when the button becomes checked, so later edits
			     // to N or M do not change strRep until a quantifier button is checked again.
			     strRep = "{" + NBox.Text + "}";
           break;
			 case "AtLeastN":
           NBox.IsEnabled = true;
           MBox.IsEnabled = true;
					 strRep = "{" + NBox.Text + ",}";
           break;
         case "FromNtoM":
           NBox.IsEnabled = true;
           MBox.IsEnabled = true;
					 strRep = "{" + NBox.Text + "," + MBox.Text + "}";
           break;
       }
			 // Once sets strRep to empty, and the lazy suffix is not reapplied for it. Every other
			 // quantifier gets "?" appended again, because it was just overwritten.
			 if(oTest.Name!="Once")
         if(Lazy.IsChecked.Value == true)
            Lazy_CheckedChanged(Lazy, null);

			 NamedClass_CheckedChanged(rBtn, null);
    }

     /// <summary>
     /// Takes the last two characters of the button caption as the escape to insert. For example, a
     /// caption ending in \t gives "\t".
     /// </summary>
     private void Bell_CheckedChanged(object sender, RoutedEventArgs e)
    {
      RadioButton oTest = (RadioButton)sender;
			if(oTest.IsChecked.Value == true)
			  {
			  string cstr = oTest.Content.ToString();
			  textSpecialChar.Text = cstr.Substring(cstr.Length-2, 2);
			  }
    }

    /// <summary>
    /// Like Bell_CheckedChanged, but takes only the final character of the caption, for
    /// single-character anchors.
    /// </summary>
    private void Begin_CheckedChanged(object sender, RoutedEventArgs e)
    {
      RadioButton oTest = (RadioButton)sender;
			if(oTest.IsChecked.Value == true)
			  {
			  string cstr = oTest.Content.ToString();
			  textSpecialChar.Text = cstr.Substring(cstr.Length-1, 1);
			  }
    }
    
/// <summary>
/// Puts an empty group template of the checked kind into textGroup. The Named, Balancing and
/// Comment templates embed the current text of their input boxes. For example, the names "open" and
/// "close" give "(?&lt;open-close&gt;)".
/// </summary>
private void NotMatchPrefix_CheckedChanged(object sender, RoutedEventArgs e)
     { 
       RadioButton oTest = (RadioButton)sender;
       if(oTest.IsChecked.Value == true)
        switch(oTest.Name)
       {
         case "Numbered":
           textGroup.Text = "()";
           break;
			 case "Noncapturing":
           textGroup.Text = "(?:)";
           break;
			 case "Named":
           textGroup.Text = "(?<" + textNameCapture.Text + ">)";
           break;
			 case "Balancing":
           textGroup.Text = "(?<" + textNameCapture.Text + "-" + textName2Capture.Text + ">)";
           break;
			 case "MatchSuffix":
           textGroup.Text = "(?=)";
           break;
			 case "MatchPrefix":
           textGroup.Text = "(?<=)";
           break;
			 case "NotMatchSuffix":
           textGroup.Text = "(?<!)";
           break;
			 case "NotMatchPrefix":
           textGroup.Text = "(?!)";
           break;
			 case "Greedy":
           textGroup.Text = "(?>)";
           break;
			 case "Comment":
           textGroup.Text = "(?#" + textCommentBox.Text + ")";
           break;
			 }
     }
   
     /// <summary>
     /// Keeps the group template in step with its input box. If the matching radio button is
     /// already checked, the template is rebuilt directly; otherwise that button is checked, which
     /// makes its group type the selection.
     /// </summary>
     private void textCommentBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
     {
			 TextBox rtb = (TextBox)sender;   

			 if(rtb.Name == "textNameCapture")
				 if(Named.IsChecked.Value == true)
				 NotMatchPrefix_CheckedChanged(Named, null);
				 else
				 Named.IsChecked = true;
			 else if(rtb.Name == "textName2Capture")
				 if(Balancing.IsChecked.Value == true)
				 NotMatchPrefix_CheckedChanged(Balancing, null);
				 else
				 Balancing.IsChecked = true;
       else if(rtb.Name == "textCommentBox")
				 if(Comment.IsChecked.Value == true)
				 NotMatchPrefix_CheckedChanged(Comment, null);
				 else
				 Comment.IsChecked = true;
       
     }
   
     /// <summary>
     /// Passes Specific as the sender, which also makes Specific the current rBtn. Results changes
     /// only while Specific is checked.
     /// </summary>
     private void TheCharacter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
     {
       NamedClass_CheckedChanged(Specific, null);
     }
   
      /// <summary>
      /// Handles the Within and Until option check boxes. When both are off, the option panel is
      /// disabled and the match group box is re-enabled; otherwise an inline option group is built
      /// from the option check boxes.
      /// </summary>
      private void Until_CheckedChanged(object sender, RoutedEventArgs e)
    {
      if( Within.IsChecked == false && Until.IsChecked == false)
       {
          OptionBox.IsEnabled = false;
          GroupBoxMatch.IsEnabled = true;
 		  	textGroup.Text = "";
       }
      else
      {
          OptionBox.IsEnabled = true;
          GroupBoxMatch.IsEnabled = false;
 		 		   textGroup.Text = "";
       
		    // cstr collects the letters to switch on and cstr2 the letters to switch off.
		    string cstr = "";
        string cstr2 = "";
 
				// Each child of the OptionBox grid must be a CheckBox whose caption ends in its
				// option letter. For example, with captions ending i, m and x and only i checked,
				// this gives cstr "i" and cstr2 "mx".
				for(int i=0;i<((Grid)(OptionBox.Content)).Children.Count;i++)
  	     if(((CheckBox)((Grid)(OptionBox.Content)).Children[i]).IsChecked.Value == true)
			   {
			    cstr += ((CheckBox)((Grid)(OptionBox.Content)).Children[i]).Content.ToString().Substring(((CheckBox)((Grid)(OptionBox.Content)).Children[i]).Content.ToString().Length-1, 1);
			   }
         else
        {
			    cstr2 += ((CheckBox)((Grid)(OptionBox.Content)).Children[i]).Content.ToString().Substring(((CheckBox)((Grid)(OptionBox.Content)).Children[i]).Content.ToString().Length-1, 1);
        }

        // The sender decides the form, so IgnorePattern_CheckedChanged passes Within or Until
        // explicitly. Checking one clears the other so that only one form is active.
        if(((CheckBox)(sender)).Name == "Within")
        {
          if(Within.IsChecked.Value == true)
            Until.IsChecked = false;
           // Scoped form applied to a subexpression, for example "(?i-mx:)".
           textGroup.Text = "(?" + cstr + "-" + cstr2 + ":)";
        }
        else if(((CheckBox)(sender)).Name == "Until")
        {
          if(Until.IsChecked.Value == true)
            Within.IsChecked = false;
           // Unscoped form, which applies to the rest of the pattern, for example "(?i-mx)".
           textGroup.Text = "(?" + cstr + "-" + cstr2 + ")";
        }
      }
    }
   
    /// <summary>
    /// Rebuilds the option group after an option letter is toggled, but only while Within or Until
    /// is on.
    /// </summary>
    private void IgnorePattern_CheckedChanged(object sender, RoutedEventArgs e)
    {
       if(Within.IsChecked.Value == true)
         Until_CheckedChanged(Within, null);
       else if(Until.IsChecked.Value == true)
         Until_CheckedChanged(Until, null);
    }

    /// <summary>
    /// Runs the text handler as a keystroke arrives, reading SpecifiedBox.Text as it stands at that
    /// moment.
    /// </summary>
    private void SpecifiedBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        SpecifiedBox_TextChanged(sender, null);
    }

 	
		/// <summary>
		/// Uses the box's typed text as the set rather than a selected item, bracketed and negated
		/// in the same way as SpecifiedBox_SelectedIndexChanged.
		/// </summary>
		private void SpecifiedBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
			 if(Absent.IsChecked.Value == false)
       Results.Text = "[" + SpecifiedBox.Text + "]" + strRep;
			 else
       Results.Text = "[^" + SpecifiedBox.Text + "]" + strRep;
    }
    
    /// <summary>
    /// Set this before showing the window to preload the editor, and read it after closing to get
    /// the result; it is empty after Cancel.
    /// </summary>
    public string RegularExpressionText
    {
      get { return strRE; }
      set { strRE = value; }
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      // Commits the editor text as the dialog's result before closing.
      strRE = textRExpression.Text;
      this.Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      strRE = "";
      this.Close();
    }
  }
}
