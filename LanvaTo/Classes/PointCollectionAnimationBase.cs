using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LanvaTo.Classes
{
    /// <summary>
    /// Base class for animating from a PointCollection to another.
    /// </summary>
    public abstract class PointCollectionAnimationBase : AnimationTimeline
    {
        /// <summary>
        /// Implemented the same as GetCurrentValueCore with no type checking, as this is called from a sealed method.
        /// </summary>
        protected abstract PointCollection GetCurrentValueCore(PointCollection defaultOriginValue, PointCollection defaultDestinationValue, AnimationClock animationClock);

        /// <summary>
        /// Override of <see cref="System.Windows.Media.Animation.AnimationTimeline.TargetPropertyType"/>.
        /// </summary>
        public override Type TargetPropertyType
        {
            // WPF checks this type when the animation is applied, so subclasses can only animate
            // PointCollection properties.
            get
            {
                return typeof(PointCollection);
            }
        }

        /// <summary>
        /// Override of <see cref="System.Windows.Media.Animation.AnimationTimeline.GetCurrentValue(Object,Object,AnimationClock)"/>.
        /// </summary>
        public sealed override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // Arguments that are not PointCollection become null through 'as', so
            // GetCurrentValueCore must accept a null origin or destination.
            return GetCurrentValue(
                defaultOriginValue as PointCollection,
                defaultDestinationValue as PointCollection,
                animationClock);
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public PointCollection GetCurrentValue(PointCollection defaultOriginValue, PointCollection defaultDestinationValue, AnimationClock animationClock)
        {
            // The object overload is sealed, so subclasses change behaviour only through
            // GetCurrentValueCore. This overload forwards unchanged.
            return GetCurrentValueCore(defaultOriginValue, defaultDestinationValue, animationClock);
        }

    }
}
