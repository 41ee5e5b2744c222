using System;
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// Overlay element for DiagramnNode. The actual view of the Node can change depend on requirments.
    /// Just have to createa new thisNode and use it.
    /// </summary>
    [Serializable]
    public class CNode
    {
        public int m_iTag;
        public short iNode;
        public string strName1;
        public string strName2;
        public string strToolTip;
        public string strHeader;
        public System.Windows.Point pt;
        public bool bSelected;

        /// <summary>
        /// Set by the canvas code; the Location and ToolTip setters only affect it when it is
        /// non-null.
        /// </summary>
        public System.Windows.FrameworkElement elipse;


        public ContentControl content1;
        public ContentControl content2;

        public FrameworkElement feChild;
        public bool IsParentNode;
        /// <summary>
        /// Sequence starts at 1 unless it is set.
        /// </summary>
        public int m_Seq = 1;
        //For the non-serializable objects like attaching a button,combobox ..etc
        private object m_obj = new object();

        public CNode()
        {

            bSelected = false;
            strToolTip = null;
            feChild = null;
        }

        public CNode(short i, string str1, string str2, FrameworkElement fe, string strHeaderText)
        {
            iNode = i;
            strName1 = str1;
            strName2 = str2;
            bSelected = false;
            strToolTip = null;
            feChild = fe;
            strHeader = strHeaderText;
        }
        public CNode(short i, string str1, string str2, FrameworkElement fe, string strHeaderText, int iTag)
        {
            iNode = i;
            m_iTag = iTag;
            strName1 = str1;
            strName2 = str2;
            bSelected = false;
            strToolTip = null;
            feChild = fe;
            strHeader = strHeaderText;
        }
        public CNode(short i, string str1, string str2)
        {
            iNode = i;
            strName1 = str1;
            strName2 = str2;
            bSelected = false;
            strToolTip = null;
        }
        public CNode(short i, string str1, string str2,int iTag)
        {
            iNode = i;
            m_iTag = iTag;
            strName1 = str1;
            strName2 = str2;
            bSelected = false;
            strToolTip = null;
        }
        /// <summary>
        /// Sets or retrieves whether the node is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return bSelected;
            }
            set
            {
                bSelected = value;
            }
        }
        /// <summary>
        /// Sets or retrieves the name of the first node text block.
        /// </summary>
        public string Name1
        {
            get { return strName1; }
            set
            {
                strName1 = value;
                // A null or empty name is stored but leaves the displayed content unchanged.
                if (!String.IsNullOrEmpty(value) && content1 != null)
                {
                    content1.Content = value;
                }
            }
        }


        /// <summary>
        /// Sets or retrieves the name of the second node text block.
        /// </summary>
        public string Name2
        {
            get { return strName2; }
            set
            {
                strName2 = value;
                if (!String.IsNullOrEmpty(value) && content2 != null)
                {
                    content2.Content = value;
                }
            }
        }

        public string ToolTip
        {
            get { return strToolTip; }
            set
            {
                strToolTip = value;
                // A null or empty tooltip is stored, but the ellipse keeps its previous tooltip.
                if (!String.IsNullOrEmpty(value) && elipse != null)
                {
                    elipse.ToolTip = value;
                }
            }
        }
        public Int32 Tag
        {
            set { m_iTag = value; }
            get { return m_iTag; }
        }
        public Int32 Sequence
        {
            set { m_Seq = value; }
            get { return m_Seq; }
        }
        /// <summary>
        /// Sets or retrieves the node location
        /// </summary>
        public System.Windows.Point Location
        {
            get { return pt; }
            set
            {
                pt = value;

                if (elipse != null)
                {
                    Canvas.SetLeft(elipse, pt.X);
                    Canvas.SetTop(elipse, pt.Y);
                }

                if (content1 != null && !String.IsNullOrEmpty(Name1))
                {
                    Canvas.SetLeft(content1, pt.X);
                    Canvas.SetTop(content1, pt.Y + 41);
                }

                if (content2 != null && !String.IsNullOrEmpty(Name2))
                {
                    Canvas.SetLeft(content2, pt.X);
                    Canvas.SetTop(content2, pt.Y + 56);
                }
            }
        }
        /// <summary>
        /// Extra Information that needs along with the Node
        /// </summary>
        public object ExtraVal
        {
            set { m_obj = value; }
            get { return m_obj; }
        }
    }

    /// <summary>
    /// Overlay element for LinkControl.
    /// </summary>
    [Serializable]
    public class CLink
    {
        /// <summary>
        /// True if selected
        /// </summary>
        public Boolean bselect;

        /// <summary>
        /// LineArrow linking the selected to source state 
        /// </summary>
        public CLineArrow line;

        /// <summary>
        /// The source state
        /// </summary>
        public short iFrom = -1;

        /// <summary>
        /// The final state
        /// </summary>
        public short iTo = -1;
        /// <summary>
        /// -1 in iFrom or iTo means the end is not connected to a node.
        /// </summary>
        public CLink()
        {
            iFrom = -1;
            iTo = -1;
            bselect = false;
        }

        public CLink(short ifrom, short ito)
        {
            iFrom = ifrom;
            iTo = ito;
            bselect = false;
        }


    }
}
