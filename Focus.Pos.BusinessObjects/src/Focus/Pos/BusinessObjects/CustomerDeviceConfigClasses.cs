/*
 * Collects serializable configuration and view objects: an export bundle of templates, layouts and
 * panels, grid dimensions for a layout, a left panel's shortcuts with those dimensions, a product
 * id and name pair, and a line item wrapper used when returning goods. CustLineWiseUIR extends
 * CustLineWise with return quantities, amounts, RMA number lists and selection state, and most of
 * its setters raise change notification through the inherited OnPropertyChanged. Its two copying
 * constructors fill a new line from an existing one by walking the properties TypeDescriptor
 * reports and assigning each value in turn.
 */
using Focus.Infocus.DataStructs;
using Focus.Transactions.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Focus.Masters.DataStructs;
using Focus.TranSettings.DataStructs;
namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Holds Exported Templates
    /// </summary>
    [Serializable()]
    [DataContract()][XmlRoot]
    public class CustExport
    {
        /// <summary>
        /// XmlElement on these lists makes XmlSerializer write each item as a repeated element
        /// directly under the root rather than inside a wrapper element.
        /// </summary>
        [XmlElement(Type = typeof(List<CustTemplate>))]
        [DataMember()]
        public List<CustTemplate> PosTemplate { get; set; }

        [XmlElement(Type = typeof(List<CustLayout>))]
        [DataMember()]
        public List<CustLayout> PosLayout { get; set; }

        [XmlElement(Type = typeof(List<CustBottomPanel>))]
        [DataMember()]
        public List<CustBottomPanel> PosBottomPanel { get; set; }


        [XmlElement(Type = typeof(List<CustLeftPanel>))]
        [DataMember()]
        public List<CustLeftPanel> PosLeftPanel { get; set; }



    }

    [Serializable()]
    [DataContract()]
    public class CustLayoutTypeRowsColumns
    {
        /// <summary>
        /// Stored as short, so row and column counts are limited to the range of Int16.
        /// </summary>
        private short layoutType;
        private short layoutColumns;
        private short layoutRows;

        [DataMember]
        public short LayoutType
        {
            get { return layoutType; }
            set { layoutType = value; }
        }

        [DataMember]
        public short LayoutColumns
        {
            get { return layoutColumns; }
            set { layoutColumns = value; }
        }

        [DataMember]
        public short LayoutRows
        {
            get { return layoutRows; }
            set { layoutRows = value; }
        }
    }

    [Serializable()]
    public class CustLineWiseUIR : CustLineWise
    {
        private Double returned;
        private Double qtyToReturn;
        private bool isSelected;
        /// <summary>
        /// Starts Collapsed, so set details stay hidden until something sets this to Visible.
        /// </summary>
        private System.Windows.Visibility isSetDetailsVisible = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility IsSetDetailsVisible
        {
            get { return isSetDetailsVisible; }
            set
            {
                isSetDetailsVisible = value;
                OnPropertyChanged("IsSetDetailsVisible");
            }
        }
        /// <summary>
        /// Unlike the surrounding properties, these two collections raise no change notification
        /// when replaced; bound views only see changes made inside the existing collection.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CustLineWiseUIR> SetsDetails { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<CustLineWiseUIR> DynamicSetsDetailsUIR { get; set; }
        public CustLineWiseUIR()
        {

        }
        /// <summary>
        /// This loop runs after base(LineItem), so whatever it copies overwrites what the base
        /// constructor set. It copies every property TypeDescriptor reports for the source line.
        /// </summary>
        public CustLineWiseUIR(CustLineWise LineItem)
            : base(LineItem)
        {

            // Uses the runtime type of LineItem, so if it is actually a CustLineWiseUIR its return
            // fields are copied as well; for a plain CustLineWise only the base properties are
            // copied. Values go straight from GetValue to SetValue, so for the list properties
            // declared here both lines end up sharing the same instances.
            var properties = TypeDescriptor.GetProperties(LineItem);
            // For each property we want to copy
            foreach (PropertyDescriptor property in properties)
            {
                // Grab the value on the source
                property.SetValue(this, property.GetValue(LineItem));
            }
        }
        /// <summary>
        /// The base parameterless constructor runs first, then every property TypeDescriptor
        /// reports for this type, including return quantities, amounts, RMA lists and visibility
        /// state, is read from LineItem and assigned here.
        /// </summary>
        public CustLineWiseUIR(CustLineWiseUIR LineItem)
        {

            var properties = TypeDescriptor.GetProperties(this);
            // For each property we want to copy
            foreach (PropertyDescriptor property in properties)
            {
                // Grab the value on the source
                property.SetValue(this, property.GetValue(LineItem));
            }
        }
        /// <summary>
        /// Returned, QtyToReturn and IsSelected each store their value and then notify under their
        /// own name, so those name strings have to stay equal to the property names.
        /// </summary>
        public Double Returned
        {
            get { return returned; }
            set
            {
                returned = value;
                OnPropertyChanged("Returned");
            }
        }
        public Double QtyToReturn
        {
            get { return qtyToReturn; }
            set
            {
                qtyToReturn = value;
                OnPropertyChanged("QtyToReturn");
            }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private double _ReturnedDiscount;
        public double ReturnedDiscount
        {
            get
            {
                return _ReturnedDiscount;
            }
            set
            {
                _ReturnedDiscount = value;
                OnPropertyChanged("ReturnedDiscount");
            }
        }

        private double _ReturnedGross;
        public double ReturnedGross
        {
            get
            {
                return _ReturnedGross;
            }
            set
            {
                _ReturnedGross = value;
                OnPropertyChanged("ReturnedGross");
            }
        }

        /// <summary>
        /// Returned NetAmount
        /// </summary>
        private double _ReturnedNetAmt;
        public double ReturnedNetAmt
        {
            get
            {
                return _ReturnedNetAmt;
            }
            set
            {
                _ReturnedNetAmt = value;
                OnPropertyChanged("ReturnedNetAmt");
            }
        }
        /// <summary>
        /// Plain auto properties without change notification; an update to either is not pushed to
        /// bound views.
        /// </summary>
        public DynamicLineWiseFields[] ReturnedDynamicLineFields { get; set; }

        public int DynamicSetSerialNo { get; set; }

        /// <summary>
        /// The RMA numbers corresponding to what is returned
        /// </summary>
        private List<string> _ReturnedRMANos;
        /// <summary>
        /// Keeps the list reference as given; notification fires only when a new list is assigned,
        /// not when items are added to or removed from it.
        /// </summary>
        public List<string> ReturnedRMANos
        {
            get
            {
                return _ReturnedRMANos;
            }
            set
            {
                _ReturnedRMANos = value;
                OnPropertyChanged("ReturnedRMANos");
            }
        }

        /// <summary>
        /// The RMA numbers corresponding to what is being returned
        /// </summary>
        private List<string> _ReturningRMANos;
        public List<string> ReturningRMANos
        {
            get
            {
                return _ReturningRMANos;
            }
            set
            {
                _ReturningRMANos = value;
                OnPropertyChanged("ReturningRMANos");
            }
        }
        

        /// <summary>
        /// Only stores the flag and raises a change notification; nothing in this class reads it to
        /// block a return or exchange.
        /// </summary>
        private bool _DoNotAllowSalesReturnOrExchange;
        public bool DoNotAllowSalesReturnOrExchange
        {
            get
            {
                return _DoNotAllowSalesReturnOrExchange;
            }
            set
            {
                _DoNotAllowSalesReturnOrExchange = value;
                OnPropertyChanged("DoNotAllowSalesReturnOrExchange");
            }
        }
    }

    [Serializable()]
    [DataContract()]
    public class CustomLeftPanelDisplay
    {
        /// <summary>
        /// Both members are stored as given, with no copying or null check, so callers get null for
        /// either when nothing was set.
        /// </summary>
        private IList<CustShortcutsDisplay> shortcutsDisplay;
        [DataMember]
        public IList<CustShortcutsDisplay> ShortcutsDisplay
        {
            get { return shortcutsDisplay; }
            set { shortcutsDisplay = value; }
        }
        private CustLayoutTypeRowsColumns layoutTypeRowsColumns;
        [DataMember]
        public CustLayoutTypeRowsColumns LayoutTypeRowsColumns
        {
            get { return layoutTypeRowsColumns; }
            set { layoutTypeRowsColumns = value; }
        }
    }

    [Serializable()]
    [DataContract()]
    public class CustProductDetails
    {
        private int productid;
       
        private string productname;
        
       
        /// <summary>
        /// Identifier and display name carried together; neither is validated.
        /// </summary>
        [DataMember]
        public int ProductId
        {
            get { return productid; }
            set { productid = value; }
        }

        [DataMember]
        public string ProductName
        {
            get { return productname; }
            set { productname = value; }
        }
    }
}
