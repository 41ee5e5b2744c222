// Replacement for the Transitionals library (not served here): the base of a transition between two contents.
using System;
using System.Windows;
using System.Windows.Controls;
using Transitionals.Controls;

namespace Transitionals
{
    /// <summary>
    /// Moves a TransitionElement from its old content to its new one. A transition runs its
    /// animations on the two presenters and calls EndTransition when they are done.
    /// </summary>
    public abstract class Transition : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(Transition),
                new PropertyMetadata(new Duration(TimeSpan.FromSeconds(0.5))));

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        protected internal abstract void BeginTransition(TransitionElement transitionElement, ContentPresenter oldContent, ContentPresenter newContent);

        protected void EndTransition(TransitionElement transitionElement, ContentPresenter oldContent, ContentPresenter newContent)
        {
            transitionElement.OnTransitionCompleted(this, oldContent, newContent);
        }
    }
}
