/*
 * Static helpers walk the WPF visual tree: one climbs parents to the nearest ancestor of a
 * requested type, one searches descendants depth-first for the first FMDITabPanel, and one copies
 * an element by writing it to XAML and reading it back.
 */
using System.Windows;
using System.Windows.Media;

namespace FControls {
  internal class MDITabHelper {

    public static T FindParentControl<T>(DependencyObject outerDepObj)
                                         where T : DependencyObject {
      // The starting object itself is never tested; only its ancestors are.
      DependencyObject dObj = VisualTreeHelper.GetParent(outerDepObj);

      if (dObj == null) return null;

      if (dObj is T)
        return dObj as T;

      while ((dObj = VisualTreeHelper.GetParent(dObj)) != null) {
        if (dObj is T)
          return dObj as T;
      }

      return null;
    }

    public static FMDITabPanel FindVirtualizingTabPanel(Visual visual) {
                   
      if (visual == null)
        return null;

      // Each child's whole subtree is searched before its next sibling.
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
        var child = VisualTreeHelper.GetChild(visual, i) as Visual;

        if (child != null) {
          if (child is FMDITabPanel)
            return child as FMDITabPanel;

          var childItem = FindVirtualizingTabPanel(child);

          if (childItem != null)
            return childItem as FMDITabPanel;
        }
      }

      return null;
    }

    public static object CloneElement(object elementToClone) {
      // The returned object is a new tree built from the saved markup.
      string savedControl = System.Windows.Markup.XamlWriter.Save(elementToClone);
      System.IO.StringReader stringReader = new System.IO.StringReader(savedControl); 
      System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(stringReader);

      return System.Windows.Markup.XamlReader.Load(xmlReader); 
    }
  }
}
