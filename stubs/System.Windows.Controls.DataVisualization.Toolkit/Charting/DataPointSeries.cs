// Replacement chart toolkit: the base of a series bound to items; reads each item's category and value by the given property paths.
namespace System.Windows.Controls.DataVisualization.Charting
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// A series here is a FrameworkElement that draws itself in OnRender without a Chart around it,
    /// whereas the toolkit's series are Controls that lay out templated data points inside a Chart.
    /// </summary>
    public abstract class DataPointSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(DataPointSeries),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnItemsSourceChanged));

        public static readonly DependencyProperty IndependentValuePathProperty = DependencyProperty.Register(
            "IndependentValuePath", typeof(string), typeof(DataPointSeries),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty DependentValuePathProperty = DependencyProperty.Register(
            "DependentValuePath", typeof(string), typeof(DataPointSeries),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Title is stored but never drawn by these series, unlike the toolkit, which can show it
        /// as the series' entry in the Chart's legend.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(DataPointSeries),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        protected static readonly Brush[] Palette =
        {
            Brushes.SteelBlue, Brushes.IndianRed, Brushes.SeaGreen, Brushes.Goldenrod,
            Brushes.MediumPurple, Brushes.Chocolate, Brushes.CadetBlue, Brushes.OliveDrab
        };

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string IndependentValuePath
        {
            get { return (string)GetValue(IndependentValuePathProperty); }
            set { SetValue(IndependentValuePathProperty, value); }
        }

        public string DependentValuePath
        {
            get { return (string)GetValue(DependentValuePathProperty); }
            set { SetValue(DependentValuePathProperty, value); }
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataPointSeries series = (DataPointSeries)d;
            INotifyCollectionChanged oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null) oldItems.CollectionChanged -= series.ItemsChanged;
            INotifyCollectionChanged newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null) newItems.CollectionChanged += series.ItemsChanged;
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private static object ReadPath(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path)) return item;
            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null) return null;
                PropertyDescriptor property = TypeDescriptor.GetProperties(value)[name];
                if (property == null) return null;
                value = property.GetValue(value);
            }
            return value;
        }

        /// <summary>The items as (category text, value) pairs in list order; a value that is no number counts 0.</summary>
        protected List<KeyValuePair<string, double>> Points()
        {
            List<KeyValuePair<string, double>> points = new List<KeyValuePair<string, double>>();
            if (ItemsSource == null) return points;
            foreach (object item in ItemsSource)
            {
                object category = ReadPath(item, IndependentValuePath);
                object value = ReadPath(item, DependentValuePath);
                double number;
                if (value == null || !double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                    number = 0;
                points.Add(new KeyValuePair<string, double>(Convert.ToString(category, CultureInfo.CurrentCulture), number));
            }
            return points;
        }

        protected FormattedText Text(string text, double size)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), size, Brushes.Black, 1.0);
        }
    }
}
