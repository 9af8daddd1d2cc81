/*
 * Slider whose Value glides to a requested target over a 0.3-second storyboard instead of jumping.
 * Callers and bindings set AnimatedValue, and UpdateValue records it and starts the storyboard on
 * Value. Every Value change is copied back into AnimatedValue, and _isSyncingAnimatedValue keeps
 * those copies from starting a new animation. On completion, the reached value becomes Value's
 * local value and the animation is removed, so Value can be set directly again, for example by
 * dragging.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Boom3D.Controls
{
    public class AnimatedSlider : ExtendedSlider
    {
        /// <summary>
        /// Target value: changes from outside the control start an animation through
        /// OnAnimatedValueChanged, while internal writes are made with the sync flag set.
        /// </summary>
        public static readonly DependencyProperty AnimatedValueProperty =
            DependencyProperty.Register(nameof(AnimatedValue), typeof(double), typeof(AnimatedSlider),
                                new PropertyMetadata(0.0, OnAnimatedValueChanged));

        private readonly DoubleAnimation _valueAnimation;
        private readonly Storyboard _valueAnimationStoryBoard;

        private bool _isAnimation = true;
        /// <summary>
        /// Set only around internal writes to AnimatedValueProperty, so the change callback does
        /// not re-enter UpdateValue.
        /// </summary>
        private bool _isSyncingAnimatedValue;

        private static void OnAnimatedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (AnimatedSlider)d;
            if (!slider._isSyncingAnimatedValue)
            {
                slider.UpdateValue((double)e.NewValue);
            }
        }

        private void ValueAnimationStoryBoard_Completed(object sender, EventArgs e)
        {
            // Reads the animated value and stores it as the local value before the animation is
            // removed; without this, Value would fall back to its pre-animation base value.
            double finalValue = Value;
            Value = finalValue;
            BeginAnimation(ValueProperty, null);
        }
        public AnimatedSlider()
        {
            _valueAnimation = new DoubleAnimation { Duration = TimeSpan.FromSeconds(0.3) };
            Storyboard.SetTargetProperty(_valueAnimation, new PropertyPath("Value"));
            Storyboard.SetTarget(_valueAnimation, this);

            _valueAnimationStoryBoard = new Storyboard();
            _valueAnimationStoryBoard.Children.Add(_valueAnimation);
            _valueAnimationStoryBoard.Completed += ValueAnimationStoryBoard_Completed;

            ValueChanged += AnimatedSlider_ValueChanged;
        }

        private void AnimatedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _isSyncingAnimatedValue = true;
            SetValue(AnimatedValueProperty, e.NewValue);
            _isSyncingAnimatedValue = false;
        }

        public double AnimatedValue
        {
            get
            {
                return (double)GetValue(AnimatedValueProperty);
            }
            set
            {
                UpdateValue(value);
            }
        }

        public bool IsAnimationOn
        {
            get
            {
                return _isAnimation;
            }
            set
            {
                _isAnimation = value;
                if (value)
                {
                    _valueAnimation.Duration = TimeSpan.FromSeconds(0.3);
                }
                else
                {
                    // A zero duration makes the storyboard jump straight to the target, and
                    // Completed still runs.
                    _valueAnimation.Duration = TimeSpan.Zero;
                }
            }
        }

        private void UpdateValue(double value)
        {
            _isSyncingAnimatedValue = true;
            SetValue(AnimatedValueProperty, value);
            _isSyncingAnimatedValue = false;
            _valueAnimation.To = value;
            // With only To set, each run starts from the current animated value, so a request made
            // mid-animation continues from wherever Value is.
            _valueAnimationStoryBoard.Begin();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            MouseWheelMove(e.Delta);
        }

        private void MouseWheelMove(int delta)
        {
            // Wheel steps go through AnimatedValue so that they animate, stepping by LargeChange;
            // this override replaces ExtendedSlider's SmallChange stepping.
            if (delta > 0 && AnimatedValue <= Maximum)
            {
                AnimatedValue += LargeChange;
            }
            else
            {
                if (AnimatedValue > Minimum)
                {
                    AnimatedValue -= LargeChange;
                }
            }
        }
    }
}
