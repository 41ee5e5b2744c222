// Replacement for the Transitionals library (not served here): the element that shows its content and runs a transition when the content changes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Transitionals.Controls
{
    /// <summary>
    /// Shows Content. When Content is replaced and a Transition is set, the old content stays on
    /// screen beside the new one until the transition has run; without a Transition the new content
    /// simply replaces the old.
    /// </summary>
    public class TransitionElement : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(TransitionElement),
                new FrameworkPropertyMetadata(null, OnContentChanged));

        public static readonly DependencyProperty TransitionProperty =
            DependencyProperty.Register("Transition", typeof(Transition), typeof(TransitionElement),
                new PropertyMetadata(null));

        private readonly Grid m_grdChildren = new Grid();
        private ContentPresenter m_cpCurrent = new ContentPresenter();
        private ContentPresenter m_cpPrevious;

        public TransitionElement()
        {
            m_grdChildren.Children.Add(m_cpCurrent);
            AddVisualChild(m_grdChildren);
            AddLogicalChild(m_grdChildren);
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public Transition Transition
        {
            get { return (Transition)GetValue(TransitionProperty); }
            set { SetValue(TransitionProperty, value); }
        }

        public bool IsTransitioning
        {
            get { return m_cpPrevious != null; }
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TransitionElement)d).ChangeContent(e.NewValue);
        }

        private void ChangeContent(object newContent)
        {
            // A transition still running is finished first, so the content it holds is free to be shown again.
            if (m_cpPrevious != null)
                RemovePrevious();

            Transition transition = Transition;
            if (transition == null || m_cpCurrent.Content == null || !IsLoaded)
            {
                m_cpCurrent.Content = newContent;
                return;
            }
            m_cpPrevious = m_cpCurrent;
            m_cpCurrent = new ContentPresenter();
            m_cpCurrent.Content = newContent;
            m_grdChildren.Children.Add(m_cpCurrent);
            transition.BeginTransition(this, m_cpPrevious, m_cpCurrent);
        }

        internal void OnTransitionCompleted(Transition transition, ContentPresenter oldContent, ContentPresenter newContent)
        {
            if (oldContent == m_cpPrevious)
                RemovePrevious();
            newContent.ClearValue(UIElement.OpacityProperty);
            newContent.ClearValue(UIElement.EffectProperty);
        }

        private void RemovePrevious()
        {
            ContentPresenter cpPrevious = m_cpPrevious;
            m_cpPrevious = null;
            cpPrevious.BeginAnimation(UIElement.OpacityProperty, null);
            m_grdChildren.Children.Remove(cpPrevious);
            cpPrevious.Content = null;
            m_cpCurrent.BeginAnimation(UIElement.OpacityProperty, null);
            m_cpCurrent.ClearValue(UIElement.OpacityProperty);
            m_cpCurrent.ClearValue(UIElement.EffectProperty);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_grdChildren;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            m_grdChildren.Measure(availableSize);
            return m_grdChildren.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_grdChildren.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
