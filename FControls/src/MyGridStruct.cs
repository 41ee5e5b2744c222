/*
 * Keeps the layout record of one ribbon group: its limits, its customize flag and one
 * MyControlStruct per control. FillInfo overloads add entries, and GetInfo looks them up
 * case-insensitively by header text or by image source. UpdateInfo rewrites an entry's row and
 * column after CRibbonCustomizationGrid moves a button. When headers or image sources repeat,
 * lookups and updates use only the first matching entry in insertion order.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace FControls
{
   public class MyGroupStruct
   {
      public int irow=0;
      public int icol = 0;
      public int iMaxCol;
      public int iMaxRow;
      public bool bCustomize;
      public bool bFill = false;
     
      /// <summary>
      /// Entries stay in the order the FillInfo calls added them.
      /// </summary>
      public List<MyControlStruct> ContolInfo = new List<MyControlStruct>();
      public MyGroupStruct()
      {}
      /// <summary>
      /// Takes the column limit first, then the row limit.
      /// </summary>
      public MyGroupStruct(int iMaxC,int iMaxR,bool blnCustomize)
      {
          iMaxRow = iMaxR;
          iMaxCol = iMaxC;
          bCustomize = blnCustomize;                 
      }
      /// <summary>
      /// Matches the FButton's Content text against Header. Any other object type, or a text with
      /// no match, leaves the list unchanged.
      /// </summary>
      public void UpdateInfo(object fbtn, int irow, int icol)
      {
         if (fbtn != null)
         {
            if (fbtn is FButton)
            {
               string strBtnName = null;
               strBtnName = ((FButton)fbtn).Content.ToString();
               foreach (MyControlStruct ctrlI in ContolInfo)
               {
                  if (string.Compare(ctrlI.Header, strBtnName, true) == 0)
                  {
                     ctrlI.irow = irow;
                     ctrlI.icol = icol;
                     break;
                  }
               }
            }           
         }         
      }
      /// <summary>
      /// Reads the grid attached properties when called, so the button must already be placed. Its
      /// Content text becomes the Header used by later lookups.
      /// </summary>
      public void FillInfo(FButton fbtn)
      { 
         if (fbtn != null && fbtn != null)
         {
            MyControlStruct ctrlInfo = new MyControlStruct();
            ctrlInfo.irow = Grid.GetRow(fbtn);
            ctrlInfo.iRowSpan = Grid.GetRowSpan(fbtn);
            ctrlInfo.icol = Grid.GetColumn(fbtn);
            ctrlInfo.iColSpan = Grid.GetColumnSpan(fbtn);
            ctrlInfo.Header = fbtn.Content.ToString();
            ctrlInfo.ImageHeight = fbtn.ImageHeight;
            ctrlInfo.RelationType = fbtn.TextImageRelation;
            ctrlInfo.SplitMode = fbtn.Mode;
            ContolInfo.Add(ctrlInfo);
         }
      }
      /// <summary>
      /// This entry has no Header, so only GetInfo(Image) can find it, by the image's source
      /// string.
      /// </summary>
      public void FillInfo(Image img, int rw, int cl, int rsp, int csp, enumImageAlign rel,int imeHeight )
      {
         if (img != null && img != null)
         {
            MyControlStruct ctrlInfo = new MyControlStruct();
            ctrlInfo.UrlImage = img.Source.ToString();
            ctrlInfo.irow = rw;
            ctrlInfo.iRowSpan = rsp;
            ctrlInfo.icol = cl;
            ctrlInfo.iColSpan = csp;
            ctrlInfo.ImageAlign = rel;
            ctrlInfo.ImageHeight = imeHeight;            
            ContolInfo.Add(ctrlInfo);
         }
      }
      public void FillInfo(string header,Image img, int rw, int cl, int rsp, int csp, enumImageAlign rel, int imeHeight)
      {
          if (img != null && img != null)
          {
              MyControlStruct ctrlInfo = new MyControlStruct();
              ctrlInfo.Header = header;
              ctrlInfo.UrlImage = img.Source.ToString();
              ctrlInfo.irow = rw;
              ctrlInfo.iRowSpan = rsp;
              ctrlInfo.icol = cl;
              ctrlInfo.iColSpan = csp;
              ctrlInfo.ImageAlign = rel;
              ctrlInfo.ImageHeight = imeHeight;
              ContolInfo.Add(ctrlInfo);
          }
      }
      /// <summary>
      /// Text-only entries get a fixed ImageHeight of 24.
      /// </summary>
      public void FillInfo(string obj, int rw, int cl, int rsp, int csp)
      {
          if (obj != null && obj != null)

         {
            MyControlStruct ctrlInfo = new MyControlStruct();
            ctrlInfo.Header = obj.ToString();
            ctrlInfo.irow = rw;
            ctrlInfo.iRowSpan = rsp;
            ctrlInfo.icol = cl;
            ctrlInfo.iColSpan = csp;
            ctrlInfo.ImageHeight = 24;
            ContolInfo.Add(ctrlInfo);
         }
      }
      public void FillInfo(string obj, int rw, int cl, int rsp, int csp,enumTextImageRelation rel,int imeHeight)
      {
          if (obj != null && obj != null)

         {
            MyControlStruct ctrlInfo = new MyControlStruct();
            ctrlInfo.Header = obj.ToString();
            ctrlInfo.irow = rw;
            ctrlInfo.iRowSpan = rsp;
            ctrlInfo.icol = cl;
            ctrlInfo.iColSpan = csp;
            ctrlInfo.RelationType = rel;
            ctrlInfo.ImageHeight = imeHeight;            
            ContolInfo.Add(ctrlInfo);
         }
      }
      public void FillInfo(Button fbtn)
      {
         if (fbtn != null && fbtn != null)
         {
            MyControlStruct ctrlInfo = new MyControlStruct();
            ctrlInfo.irow = Grid.GetRow(fbtn);
            ctrlInfo.iRowSpan = Grid.GetRowSpan(fbtn);
            ctrlInfo.icol = Grid.GetColumn(fbtn);
            ctrlInfo.iColSpan = Grid.GetColumnSpan(fbtn);
            // Drops the first three characters of Name, so "btnSave" gives "Save". A Name shorter
            // than three characters throws ArgumentOutOfRangeException.
            ctrlInfo.Header = fbtn.Name.Substring(3);
            ContolInfo.Add(ctrlInfo);
         }
      }
      /// <summary>
      /// The key is an FButton's Content or a MenuItem's Header. Any other type, or no match,
      /// returns null.
      /// </summary>
      public MyControlStruct GetInfo(object obj)
      {
         if (obj != null)
         {
            
            if (obj is FButton || obj is MenuItem)
            {
               string strBtnName = null;
               if (obj is FButton)
               {
                  strBtnName = ((FButton)obj).Content.ToString();
               }
               else
               {
                  strBtnName = ((MenuItem)obj).Header.ToString();
               }
               foreach (MyControlStruct ctrlI in ContolInfo)
               {
                  if (string.Compare(ctrlI.Header, strBtnName, true) == 0)
                  {
                     return ctrlI;
                  }
               }
            }
         }         
         return null;
      }
      /// <summary>
      /// Compares Source.ToString() with UrlImage, ignoring case.
      /// </summary>
      public MyControlStruct GetInfo(Image obj)
      {
         if (obj != null)
         {
            string imgName= obj.Source.ToString();
            foreach (MyControlStruct ctrlI in ContolInfo)
            {
               if (string.Compare(ctrlI.UrlImage, imgName, true) == 0)
               {
                  return ctrlI;
               }
            }
         }
         return null;
      }
   }
   /// <summary>
   /// One control's grid cell and display settings. Spans default to 1 and the position defaults to
   /// row 0, column 0.
   /// </summary>
   public class MyControlStruct
   {      
      public int irow = 0;
      public int icol = 0;      
      public int iRowSpan = 1;
      public int iColSpan = 1;
      public SplitButtonMode SplitMode;
      public string Header;
      public string UrlImage = null;
      public enumTextImageRelation RelationType;
      public enumImageAlign ImageAlign;
      public double ImageHeight =0;
      public MyControlStruct()
      { }
      public MyControlStruct(int iRow, int iCol)
      {
         irow = iRow;
         icol = iCol;
      }
      public MyControlStruct(int iRow, int iCol, int iRSpan, int iCSpan, SplitButtonMode bSpltMode)
      {
         irow = iRow;
         icol = iCol;
         iRowSpan = iRSpan;
         iColSpan = iCSpan;
         SplitMode = bSpltMode;
      }
   }
}
