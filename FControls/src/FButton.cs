/*
 * FButton extends the WPF Button with three features: a text-and-image layout, a split button
 * whose arrow part opens a ContextMenu, and helpers that build that menu from ids. The layout
 * values are dependency properties (row, column, span and alignment for image and text), which the
 * TextImageRelation callback rewrites as a set. OnApplyTemplate then fetches named template
 * children and places the image and content into a StackPanel in the order that relation picks.
 * Menu state is kept in the button's own ContextMenu, created on demand by
 * EnsureContextMenuIsValid. IsContextMenuOpen and the placement properties are kept in step with
 * that menu both ways.
 */
namespace FControls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Media;
    using Focus.Common.DataStructs;
    
    /// <summary>
    /// ContentProperty("Items") sends child elements written in XAML through the Items getter into
    /// the context menu, so declaring children creates the menu. The PART_DropDown part is
    /// optional: if it is missing, no click handler is attached.
    /// </summary>
    [TemplatePart(Name = "PART_DropDown", Type = typeof(Button))]
    [ContentProperty("Items")]
    [DefaultProperty("Items")]
    public class FButton : Button
    {
        #region Constructors

        /// <summary>
        /// These local values match the None branch of OnImageAlignChanged. TextImageRelation
        /// defaults to None, and a property-changed callback never runs for a default value.
        /// Without these lines the initial layout would use the metadata defaults (row 0, column 0,
        /// span 1, Stretch). Being local values, they also outrank Style setters for the same
        /// properties.
        /// </summary>
        public FButton()
        {
             ImageSetRow = 1;
             ImageSetColumn = 1;
             TextSetRow = 1;
             TextSetColumn = 2;
             ImageSetColumnSpan = 1;
             TextSetColumnSpan = 1;
             TextSetRowSpan = 3;
             ImageSetRowSpan = 3;
             ImageHorizontalAlignment = HorizontalAlignment.Center;
             ImageVerticalAlignment = VerticalAlignment.Center;
             TextHorizontalAlignment = HorizontalAlignment.Center;
             TextVerticalAlignment = VerticalAlignment.Center;

         
        }
        /// <summary>
        /// Registers every dependency property before any instance exists, so the static readonly
        /// fields are set before the instance constructor calls SetValue on them.
        /// </summary>
        static FButton()
        {
            TextSetRowProperty = DependencyProperty.Register("TextSetRow", typeof(int),
               typeof(FButton), new PropertyMetadata(0));
            TextSetColumnProperty = DependencyProperty.Register("TextSetColumn", typeof(int),
               typeof(FButton), new PropertyMetadata(0));
            ImageSetRowProperty = DependencyProperty.Register("ImageSetRow", typeof(int),
               typeof(FButton), new PropertyMetadata(0));
            ImageSetColumnProperty = DependencyProperty.Register("ImageSetColumn", typeof(int),
               typeof(FButton), new PropertyMetadata(0));
            TextSetRowSpanProperty = DependencyProperty.Register("TextSetRowSpan", typeof(int),
               typeof(FButton), new PropertyMetadata(1));
            TextSetColumnSpanProperty = DependencyProperty.Register("TextSetColumnSpan", typeof(int),
               typeof(FButton), new PropertyMetadata(1));
            ImageSetRowSpanProperty = DependencyProperty.Register("ImageSetRowSpan", typeof(int),
              typeof(FButton), new PropertyMetadata(1));
            ImageSetColumnSpanProperty = DependencyProperty.Register("ImageSetColumnSpan", typeof(int),
              typeof(FButton), new PropertyMetadata(1));
            // The callback runs only when the value changes from the Normal default, so a button
            // left at Normal never enters OnAppliesStyleChanged.
            ApplyStyleProperty = DependencyProperty.Register("ApplyStyle", typeof(ApplyStyle),
            typeof(FButton), new PropertyMetadata(ApplyStyle.Normal, OnAppliesStyleChanged));
            TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment),
             typeof(FButton), new PropertyMetadata(TextAlignment.Center));
            TextHorizontalAlignmentProperty = DependencyProperty.Register("TextHorizontalAlignment", typeof(HorizontalAlignment),
            typeof(FButton), new PropertyMetadata(HorizontalAlignment.Stretch));
            TextVerticalAlignmentProperty = DependencyProperty.Register("TextVerticalAlignment", typeof(VerticalAlignment),
            typeof(FButton), new PropertyMetadata(VerticalAlignment.Stretch));
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource),
            typeof(FButton), new PropertyMetadata((ImageSource)null));
            ImageAlignmentProperty = DependencyProperty.Register("ImageAlignment", typeof(enumImageAlign),
            typeof(FButton), new PropertyMetadata(enumImageAlign.MiddleCenter));
            ImageHorizontalAlignmentProperty = DependencyProperty.Register("ImageHorizontalAlignment", typeof(HorizontalAlignment),
            typeof(FButton), new PropertyMetadata(HorizontalAlignment.Stretch));
            ImageVerticalAlignmentProperty = DependencyProperty.Register("ImageVerticalAlignment", typeof(VerticalAlignment),
            typeof(FButton), new PropertyMetadata(VerticalAlignment.Stretch));
            ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double),
            typeof(FButton), new PropertyMetadata(Double.NaN));
            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double),
            typeof(FButton), new PropertyMetadata(Double.NaN));
            // A change of TextImageRelation is handled by OnImageAlignChanged, which rewrites
            // rows, columns, spans and alignments together.
            TextImageRelationProperty = DependencyProperty.Register("TextImageRelation", typeof(enumTextImageRelation),
            typeof(FButton), new PropertyMetadata(enumTextImageRelation.None,OnImageAlignChanged));
            // Any change of the background image, even to null, runs OnBackGroundChange, which
            // resets the image alignments to Stretch.
            BackGroundImageSourceProperty = DependencyProperty.Register("BackGroundImageSource", typeof(ImageSource),
            typeof(FButton), new PropertyMetadata(null,OnBackGroundChange));

            // Makes WPF look up the default style keyed by the FButton type instead of the one for
            // Button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FButton), new FrameworkPropertyMetadata(typeof(FButton)));

            // Setting this property opens or closes the menu through OnIsContextMenuOpenChanged.
            // The menu's Opened and Closed events write it back.
            IsContextMenuOpenProperty = DependencyProperty.Register("IsContextMenuOpen", typeof(bool),
                typeof(FButton), new FrameworkPropertyMetadata(false, OnIsContextMenuOpenChanged));
            ModeProperty = DependencyProperty.Register("Mode", typeof(SplitButtonMode), typeof(FButton),
                new FrameworkPropertyMetadata(SplitButtonMode.Split));
            // AddOwner reuses the ContextMenuService properties rather than registering new ones.
            // The metadata here gives FButton its own defaults (Bottom, Rect.Empty, 0.0) and
            // callbacks that copy each new value onto the button's ContextMenu.
            PlacementProperty = ContextMenuService.PlacementProperty.AddOwner(typeof(FButton),
                new FrameworkPropertyMetadata(PlacementMode.Bottom, OnPlacementChanged));
            PlacementRectangleProperty = ContextMenuService.PlacementRectangleProperty.AddOwner(typeof(FButton),
                new FrameworkPropertyMetadata(Rect.Empty, OnPlacementRectangleChanged));
            HorizontalOffsetProperty = ContextMenuService.HorizontalOffsetProperty.AddOwner(typeof(FButton),
                new FrameworkPropertyMetadata(0.0, OnHorizontalOffsetChanged));
            VerticalOffsetProperty = ContextMenuService.VerticalOffsetProperty.AddOwner(typeof(FButton),
                new FrameworkPropertyMetadata(0.0, OnVerticalOffsetChanged));

        }
        #endregion

        /// <summary>
        /// Maps a relation to a fixed pair of image and text alignments; for example,
        /// ImageBeforeText puts the image Left and the text Right, both centred vertically. A
        /// relation with no case here, such as None, leaves all four alignments as they were.
        /// </summary>
        public static void OnTextImageRelationChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FButton o = (FButton)sender;
            switch ((enumTextImageRelation)e.NewValue)
            {
                case enumTextImageRelation.ImageAboveText:
                     o.ImageHorizontalAlignment = HorizontalAlignment.Center;
                     o.ImageVerticalAlignment = VerticalAlignment.Top;
                     o.TextHorizontalAlignment = HorizontalAlignment.Center;
                     o.TextVerticalAlignment = VerticalAlignment.Bottom;
                    break;
                case enumTextImageRelation.ImageBeforeText:
                     o.ImageHorizontalAlignment = HorizontalAlignment.Left;
                     o.ImageVerticalAlignment = VerticalAlignment.Center;
                     o.TextHorizontalAlignment = HorizontalAlignment.Right;
                     o.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
                case enumTextImageRelation.Overlay:
                     o.ImageHorizontalAlignment = HorizontalAlignment.Center;
                     o.ImageVerticalAlignment = VerticalAlignment.Center;
                     o.TextHorizontalAlignment = HorizontalAlignment.Center;
                     o.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
                case enumTextImageRelation.TextAboveImage:
                     o.ImageHorizontalAlignment = HorizontalAlignment.Center;
                     o.ImageVerticalAlignment = VerticalAlignment.Bottom;
                     o.TextHorizontalAlignment = HorizontalAlignment.Center;
                     o.TextVerticalAlignment = VerticalAlignment.Top;
                    break;
                case enumTextImageRelation.TextBeforeImage:
                     o.ImageHorizontalAlignment = HorizontalAlignment.Right;
                     o.ImageVerticalAlignment = VerticalAlignment.Center;
                     o.TextHorizontalAlignment = HorizontalAlignment.Left;
                     o.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
                
            }
        }

        /// <summary>
        /// Resets only the image alignments. Because it runs on every change of
        /// BackGroundImageSource, it overwrites any image alignment set earlier, including those
        /// set by OnImageAlignChanged.
        /// </summary>
        public static void OnBackGroundChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FButton o = (FButton)sender;
            o.ImageHorizontalAlignment = HorizontalAlignment.Stretch;
            o.ImageVerticalAlignment = VerticalAlignment.Stretch;
        } 
        #region Properties
        public enumImageAlign ImageAlignment
        {
            get { return (enumImageAlign)GetValue(ImageAlignmentProperty); }
            set { SetValue(ImageAlignmentProperty, value); }
        }
        public ImageSource BackGroundImageSource
        {
            get { return (ImageSource)GetValue(BackGroundImageSourceProperty); }
            set { SetValue(BackGroundImageSourceProperty, value); }
        }
       
        public enumTextImageRelation TextImageRelation
        {
            get { return (enumTextImageRelation)GetValue(TextImageRelationProperty); }
            set { SetValue(TextImageRelationProperty, value); }
        }
        public ApplyStyle ApplyStyle
        {
            get { return (ApplyStyle)GetValue(ApplyStyleProperty); }
            set { SetValue(ApplyStyleProperty, value); }
        }
        public HorizontalAlignment ImageHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(ImageHorizontalAlignmentProperty); }
            set { SetValue(ImageHorizontalAlignmentProperty, value); }
        }
        public VerticalAlignment ImageVerticalAlignment
     {
            get { return (VerticalAlignment)GetValue(ImageVerticalAlignmentProperty); }
            set { SetValue(ImageVerticalAlignmentProperty, value); }
        }
        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }
        public VerticalAlignment TextVerticalAlignment
     {
            get { return (VerticalAlignment)GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        
        public int TextSetRow
        {
            get { return (int)GetValue(TextSetRowProperty); }
            set { SetValue(TextSetRowProperty, value); }
        }

        public int TextSetColumn
        {
            get { return (int)GetValue(TextSetColumnProperty); }
            set { SetValue(TextSetColumnProperty, value); }
        }

        public int ImageSetRow
        {
            get { return (int)GetValue(ImageSetRowProperty); }
            set { SetValue(ImageSetRowProperty, value); }
        }

        public int ImageSetColumn
        {
            get { return (int)GetValue(ImageSetColumnProperty); }
            set { SetValue(ImageSetColumnProperty, value); }
        }


        public int TextSetRowSpan
        {
            get { return (int)GetValue(TextSetRowSpanProperty); }
            set { SetValue(TextSetRowSpanProperty, value); }
        }

        public int TextSetColumnSpan
        {
            get { return (int)GetValue(TextSetColumnSpanProperty); }
            set { SetValue(TextSetColumnSpanProperty, value); }
        }

        public int ImageSetRowSpan
        {
            get { return (int)GetValue(ImageSetRowSpanProperty); }
            set { SetValue(ImageSetRowSpanProperty, value); }
        }

        public int ImageSetColumnSpan
        {
            get { return (int)GetValue(ImageSetColumnSpanProperty); }
            set { SetValue(ImageSetColumnSpanProperty, value); }
        }


        /// <summary>
        /// Picks a style from the ApplyStyle value. The `as` check returns quietly when the sender
        /// is not an FButton.
        /// </summary>
        static   void OnAppliesStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FButton btnT = d as FButton;
            
            if (btnT == null)
            {
                return;
            }
            
            switch ((ApplyStyle)e.NewValue)
            {
                case ApplyStyle.Ribbon:
                    // TryFindResource searches the element tree and then the application
                    // resources. If "StyleRibbon" is missing or is not a Style, the cast gives
                    // null and the explicit Style is cleared.
                    btnT.Style = btnT.TryFindResource("StyleRibbon") as Style;
                    break;
                case ApplyStyle.Normal:
                    btnT.TryFindResource("StyleTabStrip");
                    break;
            }

        }
        #endregion


        /// <summary>
        /// Rewrites the layout values as one set for each relation. For example, ImageAboveText
        /// puts the image at row 1 and the text at row 2, each spanning 3 columns from column 1 and
        /// 1 row, all centred. A non-FButton sender is ignored. Only the dependency properties
        /// change here; the stack order built by CreateControls does not change.
        /// </summary>
        static void OnImageAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FButton originator = d as FButton;
            if (originator == null)
            {
                return;
            }
            switch ((enumTextImageRelation)e.NewValue)
            {
                case enumTextImageRelation.ImageAboveText:
                    originator.ImageSetRow = 1;
                    originator.ImageSetColumn = 1;
                    originator.ImageSetColumnSpan = 3;
                    originator.ImageSetRowSpan = 1;
                    originator.TextSetRow = 2;
                    originator.TextSetColumn = 1;
                    originator.TextSetColumnSpan = 3;
                    originator.TextSetRowSpan = 1;
                    originator.ImageHorizontalAlignment = HorizontalAlignment.Center; 
                    originator.ImageVerticalAlignment = VerticalAlignment.Center; 
                    originator.TextHorizontalAlignment = HorizontalAlignment.Center;
                    originator.TextVerticalAlignment = VerticalAlignment.Center;
                    originator.TextAlignment = TextAlignment.Center;
                    break;
                case enumTextImageRelation.ImageBeforeText:
                    originator.ImageSetRow = 1;
                    originator.ImageSetColumn = 1;
                    originator.TextSetRow = 1;
                    originator.TextSetColumn = 2;
                    originator.ImageSetColumnSpan = 1;
                    originator.TextSetColumnSpan = 1;
                    originator.TextSetRowSpan = 3;
                    originator.ImageSetRowSpan = 3;
                    originator.ImageHorizontalAlignment = HorizontalAlignment.Center;
                    originator.ImageVerticalAlignment = VerticalAlignment.Center;
                    originator.TextHorizontalAlignment = HorizontalAlignment.Center;
                    originator.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
                // Overlay moves both image and text to row 0, column 0. It keeps whatever spans
                // and alignments the previous relation left.
                case enumTextImageRelation.Overlay:
                    originator.ImageSetRow = 0;
                    originator.ImageSetColumn = 0;
                    originator.TextSetRow = 0;
                    originator.TextSetColumn = 0;
                    break;
                case enumTextImageRelation.TextAboveImage:
                    originator.TextSetRow = 1;
                    originator.TextSetColumn = 1;
                    originator.TextSetColumnSpan = 3;
                    originator.TextSetRowSpan = 1;
                    originator.ImageSetRow = 2;
                    originator.ImageSetColumn = 1;
                    originator.ImageSetColumnSpan =3;
                    originator.ImageSetRowSpan =1;
                    originator.ImageHorizontalAlignment = HorizontalAlignment.Center;
                    originator.ImageVerticalAlignment = VerticalAlignment.Center;
                    originator.TextHorizontalAlignment = HorizontalAlignment.Center;
                    originator.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
                // Puts text in column 1 and image in column 2, each with a column span of 3. The
                // alignments set by an earlier relation are kept.
                case enumTextImageRelation.TextBeforeImage:
                    originator.ImageSetRow = 1 ;
                    originator.ImageSetColumn = 2 ;
                    originator.TextSetRow = 1 ;
                    originator.TextSetColumn =  1;
                    originator.ImageSetColumnSpan = 3 ;
                    originator.TextSetColumnSpan =3;
                    originator.TextSetRowSpan = 1;
                    originator.ImageSetRowSpan = 1;
                    break;
                // Same values as the constructor, so switching back to None restores the initial
                // layout.
                case enumTextImageRelation.None:
                    originator.ImageSetRow = 1 ;
                    originator.ImageSetColumn =  1;
                    originator.TextSetRow =  1;
                    originator.TextSetColumn =   2;
                    originator.ImageSetColumnSpan = 1 ;
                    originator.TextSetColumnSpan = 1 ;
                    originator.TextSetRowSpan = 3 ;
                    originator.ImageSetRowSpan = 3 ;
                    originator.ImageHorizontalAlignment = HorizontalAlignment.Center;
                    originator.ImageVerticalAlignment = VerticalAlignment.Center;
                    originator.TextHorizontalAlignment = HorizontalAlignment.Center;
                    originator.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
            }

        }
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }


        #region Dependency Properties

        public static readonly DependencyProperty HorizontalOffsetProperty;
        public static readonly DependencyProperty IsContextMenuOpenProperty;
        public static readonly DependencyProperty ModeProperty;
        public static readonly DependencyProperty PlacementProperty;
        public static readonly DependencyProperty PlacementRectangleProperty;
        public static readonly DependencyProperty VerticalOffsetProperty;

        public static readonly DependencyProperty ContentAlignment;
        public static readonly DependencyProperty TextSetRowProperty;
        public static readonly DependencyProperty TextSetColumnProperty;
        public static readonly DependencyProperty ImageSetRowProperty;
        public static readonly DependencyProperty ImageSetColumnProperty;
        public static readonly DependencyProperty TextSetRowSpanProperty;
        public static readonly DependencyProperty TextSetColumnSpanProperty;
        public static readonly DependencyProperty ImageSetRowSpanProperty;
        public static readonly DependencyProperty ImageSetColumnSpanProperty;
        public static readonly DependencyProperty ApplyStyleProperty;
        public static readonly DependencyProperty TextAlignmentProperty;
        public static readonly DependencyProperty TextHorizontalAlignmentProperty;
        public static readonly DependencyProperty TextVerticalAlignmentProperty;
        public static readonly DependencyProperty ImageSourceProperty;
        public static readonly DependencyProperty ImageAlignmentProperty;
        public static readonly DependencyProperty ImageHorizontalAlignmentProperty;
        public static readonly DependencyProperty ImageVerticalAlignmentProperty;
        public static readonly DependencyProperty ImageWidthProperty;
        public static readonly DependencyProperty ImageHeightProperty;
        public static readonly DependencyProperty TextImageRelationProperty;
        public static readonly DependencyProperty BackGroundImageSourceProperty;


        
       
#endregion
        #region Member Vars
        /// <summary>
        /// Named children of the control template. They stay null until OnApplyTemplate fills them,
        /// and are null afterwards if the template has no element of that name and type.
        /// </summary>
        private StackPanel stkHost;
        private ContentControl tbContent;
        private Image imgBg;
        #endregion
        #region Public Methods
        /// <summary>
        /// Runs whenever a template is applied. It wires the dropdown part, caches the named
        /// template children and then builds the stack.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part is read as ButtonBase, so any ButtonBase subclass works even though
            // TemplatePart declares Button. An absent part or one of another type gives null, and
            // no Click handler is added.
            ButtonBase dropDown = Template.FindName("PART_DropDown", this) as ButtonBase;
            if (dropDown != null)
            {
                dropDown.Click += Dropdown_Click;
            }
            this.stkHost = GetChildControl<StackPanel>("stkHost");
            this.imgBg = GetChildControl<Image>("imgBG");
            this.tbContent = GetChildControl<ContentControl>("tbContent");
           
            // CreateControls needs stkHost, imgBg and tbContent to be non-null. If the template
            // has no stkHost, the first access to its Children throws NullReferenceException.
            CreateControls();
        }
        #endregion
       /// <summary>
       /// Fills stkHost with the image and content in the order TextImageRelation asks for, reading
       /// the properties once. Only OnApplyTemplate calls it, so a later change of
       /// TextImageRelation or ImageHeight does not rebuild the stack until the template is applied
       /// again.
       /// </summary>
       private void CreateControls()
        {
         
            // Both elements are removed first so the adds below set the order from scratch. Adding
            // an element that is already a child of the panel would throw, because it already has
            // a visual parent.
            stkHost.Children.Remove(imgBg);
            stkHost.Children.Remove(tbContent);

            // ImageHeight defaults to NaN, which WPF treats as auto size, so by default the image
            // keeps its natural size. An unset ImageWidth keeps the square box of ImageHeight.
            this.imgBg.Height = ImageHeight ;
            this.imgBg.Width = double.IsNaN(ImageWidth) ? ImageHeight : ImageWidth;
            switch(TextImageRelation)
            {
                    case enumTextImageRelation.ImageAboveText:

                        stkHost.Orientation= Orientation.Vertical;
                        // The image is added only if its Source is set and has positive width and
                        // height. Otherwise an empty image would still take space in the stack.
                        if (this.imgBg.Source != null && imgBg.Source.Width > 0 && imgBg.Source.Height > 0)
                        {
                            stkHost.Children.Add(imgBg);
                        }
                        stkHost.Children.Add(tbContent);
                        break;
                    case enumTextImageRelation.ImageBeforeText:
                        stkHost.Orientation = Orientation.Horizontal;
                        if (this.imgBg.Source != null && imgBg.Source.Width > 0 && imgBg.Source.Height > 0)
                        {
                            stkHost.Children.Add(imgBg);
                        }
                        stkHost.Children.Add(tbContent);
                        break;
                    // In this case only the image goes into the stack; the content is not added.
                    case enumTextImageRelation.Overlay:
                        stkHost.Orientation = Orientation.Vertical;
                        if (this.imgBg.Source != null && imgBg.Source.Width > 0 && imgBg.Source.Height > 0)
                        {
                            stkHost.Children.Add(imgBg);
                        }
                        break;
                    case enumTextImageRelation.TextAboveImage:
                        stkHost.Orientation = Orientation.Vertical;
                        stkHost.Children.Add(tbContent);
                        // In this case only a non-null Source is needed; the size is not checked.
                        if (this.imgBg.Source != null )
                        {
                            stkHost.Children.Add(imgBg);
                        }
                        
                          break;
                    case enumTextImageRelation.TextBeforeImage:
                        stkHost.Orientation = Orientation.Horizontal ;
                          stkHost.Children.Add(tbContent);
                        if (this.imgBg.Source != null && imgBg.Source.Width > 0 && imgBg.Source.Height > 0)
                        {
                            stkHost.Children.Add(imgBg);
                        }
                        break;
                    // Only the content is added, so the image is never shown in the None layout.
                    case enumTextImageRelation.None:
                        stkHost.Orientation = Orientation.Horizontal;
                        stkHost.Children.Add(tbContent);
                        break;
            }
                
               
        }
        #region Protected Methods
        /// <summary>
        /// GetTemplateChild finds a named element in the applied template. The `as T` cast returns
        /// null when the name is missing or the element is of another type.
        /// </summary>
        protected T GetChildControl<T>(string ctrlName) where T : DependencyObject
        {
            return GetTemplateChild(ctrlName) as T;
        }
        #endregion

        /// <summary>
        /// In Dropdown mode a click anywhere on the button toggles the menu, and the Click event is
        /// not raised. Any other mode raises the normal Button click.
        /// </summary>
        protected override void OnClick()
        {
            SplitButtonMode mode = Mode;
            if (mode == SplitButtonMode.Dropdown)
            {
                OnDropdown();
            }
            else
                base.OnClick();
        }

     

       

       


        #region Public Properties

        /// <summary>
        /// Reading Items creates the ContextMenu if there is none, so the getter never returns
        /// items of a null menu.
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                EnsureContextMenuIsValid();
                return this.ContextMenu.Items;
            }
        }
        public bool IsContextMenuOpen
        {
            get { return (bool)GetValue(IsContextMenuOpenProperty); }
            set { SetValue(IsContextMenuOpenProperty, value); }
        }
        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }
        public Rect PlacementRectangle
        {
            get { return (Rect)GetValue(PlacementRectangleProperty); }
            set { SetValue(PlacementRectangleProperty, value); }
        }
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        /// <summary>
        /// Mode has no change callback; it is read on each click in OnClick.
        /// </summary>
        public SplitButtonMode Mode
        {
            get { return (SplitButtonMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }
        #endregion

        #region Property Changed Callbacks

        /// <summary>
        /// Drives the ContextMenu from the property. It returns early when the menu has no items,
        /// so setting true on an empty menu leaves the property true while the menu stays closed.
        /// </summary>
        private static void OnIsContextMenuOpenChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            var pb = (FButton)d;
            pb.EnsureContextMenuIsValid();
            if (!pb.ContextMenu.HasItems) return;

            var newValue = (bool)e.NewValue;
            // The IsOpen checks stop a feedback loop. Opening the menu raises Opened, which sets
            // IsContextMenuOpen to true again. That value is unchanged, so WPF does not call this
            // callback again.
            if (newValue && !pb.ContextMenu.IsOpen)
            {
                pb.ContextMenu.IsOpen = true;
            }
            else if (!newValue && pb.ContextMenu.IsOpen)
            {
                pb.ContextMenu.IsOpen = false;
            }
        }
        /// <summary>
        /// Pushes the new placement onto the menu. It creates the menu if needed so that a
        /// placement set before any item exists is not lost.
        /// </summary>
        private static void OnPlacementChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            FButton pb = d as FButton;
            if (pb == null) return;
            pb.EnsureContextMenuIsValid();
            pb.ContextMenu.Placement = (PlacementMode)e.NewValue;
        }
        /// <summary>
        /// Same pattern as OnPlacementChanged, for the placement rectangle.
        /// </summary>
        private static void OnPlacementRectangleChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            FButton pb = d as FButton;
            if (pb == null) return;
            pb.EnsureContextMenuIsValid();
            pb.ContextMenu.PlacementRectangle = (Rect)e.NewValue;
        }
        /// <summary>
        /// Same pattern, for the horizontal offset.
        /// </summary>
        private static void OnHorizontalOffsetChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            FButton pb = d as FButton;
            if (pb == null) return;
            pb.EnsureContextMenuIsValid();
            pb.ContextMenu.HorizontalOffset = (double)e.NewValue;
        }
        /// <summary>
        /// Same pattern, for the vertical offset.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject d,
                   DependencyPropertyChangedEventArgs e)
        {
            FButton pb = d as FButton;
            if (pb == null) return;
            pb.EnsureContextMenuIsValid();
            pb.ContextMenu.VerticalOffset = (double)e.NewValue;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates the menu lazily and attaches it to this button. Opened and Closed are wired only
        /// when the menu is created here; a ContextMenu assigned from outside is reused as it is,
        /// without those handlers.
        /// </summary>
        private void EnsureContextMenuIsValid()
        {
            if (this.ContextMenu == null)
            {
                this.ContextMenu = new ContextMenu();
                this.ContextMenu.PlacementTarget = this;
                // Only Placement is copied when the menu is created. Rectangle and offsets reach
                // the menu only through their change callbacks.
                this.ContextMenu.Placement = Placement;
                this.ContextMenu.Opened += (sender, routedEventArgs) =>
                {
                    IsContextMenuOpen = true;
                };
                this.ContextMenu.Closed += (sender, routedEventArgs) =>
                {
                    IsContextMenuOpen = false;
                };
            }
        }
        /// <summary>
        /// Shared by the dropdown part's click and Dropdown-mode clicks. Any exception is caught
        /// and its message is passed to General.TraceError, so a click never raises it.
        /// </summary>
        private void OnDropdown()
        {
            try
            {
                EnsureContextMenuIsValid();
                if (!this.ContextMenu.HasItems) return;
                // Toggles by IsContextMenuOpen rather than by the menu's own IsOpen; the Opened
                // and Closed handlers keep the two in step.
                this.ContextMenu.IsOpen = !IsContextMenuOpen;
            }
            catch (Exception ex)
            {

                General.TraceError(ex.Message);

            }
        }
        #endregion

        /// <summary>
        /// Depth-first search over the menu tree. It starts at the top-level Items when menuParent
        /// is null and otherwise searches the parent's children. Each node is tested with
        /// ActionMenuStruct.Equal before its subtree is searched, and the first match wins. If
        /// nothing matches, it returns null.
        /// </summary>
        private MenuItem FindMenu(MenuItem menuParent, ActionMenuStruct Tag)
        {
            MenuItem menuR = null;
            // The foreach casts every item to MenuItem, and the test casts every Tag to
            // ActionMenuStruct. Any other item or tag type throws InvalidCastException.
            foreach (MenuItem menu in menuParent == null ? this.Items : menuParent.Items)
            {
                if (((ActionMenuStruct)menu.Tag).Equal(Tag))
                {
                    return menu;
                }

                menuR = FindMenu(menu, Tag);
                if (menuR != null) return menuR;
            }
            return null;
        }
        /// <summary>
        /// Removes an item from the button's menu.
        /// </summary>
        /// <param name="strItemName"></param>
        public void RemoveItem(string strItemName)
        {
            try
            {
                // Searches only the top level, matching Header.ToString() exactly. Any exception,
                // such as an item with a null Header, is caught and traced.
                foreach (MenuItem menu in Items)
                {
                    if (((MenuItem)menu).Header.ToString() == strItemName)
                    {
                        // The break is required: removing from Items while the foreach continues
                        // would make the next step of the enumerator throw, because the collection
                        // has changed.
                        Items.Remove(menu);
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Adds a top-level item tagged with parent id 0. Its click is routed through menu_Click to
        /// ActionMenuItemClick.
        /// </summary>
        public void AddItem(string strHeader, int iMenuId)
        {
            var item = new MenuItem();
            item.Header = strHeader;
            item.Tag = new ActionMenuStruct(0, iMenuId);
            item.Click += menu_Click;
            Items.Add(item);

        }
        /// <summary>
        /// Looks for the parent with FindMenu, using a key made of iParentId and the new iMenuId.
        /// If no node's tag is Equal to that key, the call returns without adding anything.
        /// </summary>
        public void AddItem(string strHeader, int iMenuId, int iParentId)
        {
            MenuItem mParent = FindMenu(null, new ActionMenuStruct(iParentId, iMenuId));
            if (mParent == null) return;
            var item = new MenuItem();
            item.Header = strHeader;
            item.Tag = new ActionMenuStruct(iParentId, iMenuId);
            item.Click += menu_Click;
            mParent.Items.Add(item);
        }
        /// <summary>
        /// Same as the overload above, plus an icon built from imgS. An invalid URI string or an
        /// image that fails to load throws here, because nothing catches it.
        /// </summary>
        public void AddItem(string strHeader, int iMenuId, int iParentId, string imgS)
        {
            MenuItem mParent = FindMenu(null, new ActionMenuStruct(iParentId, iMenuId));
            if (mParent == null) return;
            var item = new MenuItem();
            item.Header = strHeader;

            // RelativeOrAbsolute accepts both relative paths and absolute URIs.
            Uri oUri = new Uri(imgS, System.UriKind.RelativeOrAbsolute);
            Image oImage = new Image();
            oImage.Source = new BitmapImage(oUri);
            item.Icon = oImage;
            item.Tag = new ActionMenuStruct(iParentId, iMenuId);
            item.Click += menu_Click;
            mParent.Items.Add(item);
        }
        /// <summary>
        /// Adds a top-level item with an icon. The ImageHeight parameter hides the ImageHeight
        /// property and sets the item's Height, not the icon's.
        /// </summary>
        public void AddItem(string strHeader, int iMenuId, string imgS, double ImageHeight)
        {
            var item = new MenuItem();
            item.Header = strHeader;
            item.Tag = new ActionMenuStruct(0, iMenuId);
            Uri oUri = new Uri(imgS, System.UriKind.RelativeOrAbsolute);
            Image oImage = new Image();

            // A failed image load is caught and ignored. The item is still added, with an Image
            // that has no Source.
            try
            {
                oImage.Source = new BitmapImage(oUri);
            }
            catch
            {

            }
            item.Height = ImageHeight;
            item.Icon = oImage;
            item.Click += menu_Click;
            Items.Add(item);

        }

        #region Events


        /// <summary>
        /// Raised once for each click on a menu item added by the AddItem overloads.
        /// </summary>
        public event MenuItemClickEventHandler ActionMenuItemClick;
        #endregion
        #region Event Raising
        /// <summary>
        /// Checks for subscribers before invoking, since invoking a null event delegate would throw
        /// NullReferenceException.
        /// </summary>
        protected virtual void OnActionMenuItemClick(RoutedEventArgs e)
        {
            if (ActionMenuItemClick != null)
            {
                ActionMenuItemClick(this, e);
            }
        }
        #endregion
        /// <summary>
        /// SelectedItemID is a plain CLR property backed by this field, not a dependency property,
        /// so it cannot be the target of a binding.
        /// </summary>
        private int iSelectedID = 0;
        public int SelectedItemID
        {
            get { return iSelectedID ; }
            set { iSelectedID = value ; }
        }
        # region Event handlers

        /// <summary>
        /// Builds new args whose Source is the clicked MenuItem. Subscribers can read the item and
        /// its ActionMenuStruct Tag from args.Source.
        /// </summary>
        void menu_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs(e.RoutedEvent, sender);
            OnActionMenuItemClick(args);
        }
        /// <summary>
        /// Handled stops the bubbling Click of the dropdown part from reaching Click handlers on
        /// the FButton and its ancestors, so opening the menu is not also reported as a button
        /// click.
        /// </summary>
        private void Dropdown_Click(object sender, RoutedEventArgs e)
        {
            OnDropdown();
            e.Handled = true;
        }
        #endregion
    }
}
