// Replacement for the Transitionals library (not served here): fades and blurs the old content out while the new content fades in sharp.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Transitionals.Controls;

namespace Transitionals.Transitions
{
    public class FadeAndBlurTransition : Transition
    {
        private const double MAX_BLUR_RADIUS = 30;

        protected internal override void BeginTransition(TransitionElement transitionElement, ContentPresenter oldContent, ContentPresenter newContent)
        {
            BlurEffect oldBlur = new BlurEffect { Radius = 0 };
            BlurEffect newBlur = new BlurEffect { Radius = MAX_BLUR_RADIUS };
            oldContent.Effect = oldBlur;
            newContent.Effect = newBlur;

            DoubleAnimation fadeOut = new DoubleAnimation(1, 0, Duration);
            DoubleAnimation fadeIn = new DoubleAnimation(0, 1, Duration);
            fadeIn.Completed += delegate { EndTransition(transitionElement, oldContent, newContent); };

            oldBlur.BeginAnimation(BlurEffect.RadiusProperty, new DoubleAnimation(0, MAX_BLUR_RADIUS, Duration));
            newBlur.BeginAnimation(BlurEffect.RadiusProperty, new DoubleAnimation(MAX_BLUR_RADIUS, 0, Duration));
            oldContent.BeginAnimation(UIElement.OpacityProperty, fadeOut);
            newContent.BeginAnimation(UIElement.OpacityProperty, fadeIn);
        }
    }
}
