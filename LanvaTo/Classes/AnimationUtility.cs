/*
 * Builds and starts WPF storyboards that move or resize a UIElement on a canvas, working from
 * short XML storyboard descriptions. ParseAnimation takes an XML text from the paired In/Out
 * lists, or one given by the caller. It parses each DoubleAnimation entry, turns percentage values
 * into pixels using the canvas size, targets the element and begins the storyboard. It returns the
 * XML of the other direction at the same index, so the caller can play that one later. When a
 * storyboard completes, the static OnAnimationCompleted event is raised with the animated element,
 * and all state lives in the two static lists and the event's subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace LanvaTo.Classes
{
    class AnimationUtility
    {
        /// <summary>
        /// Out entries end with the element offset by a full canvas extent or shrunk to 50%. Entry
        /// i is paired with InAnimationList entry i, so both lists must keep the same order and
        /// length. The TargetName attribute is never read; the target comes from ParseAnimation's
        /// element argument, and Duration values are milliseconds.
        /// </summary>
        private static List<string> OutAnimationList = new List<string>()
        {
            //从上往下
            @"<Storyboard TargetName=''>
                    <DoubleAnimation Property='(Canvas.Top)' From='0' To='-100%' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Bottom)' From='0' To='100%' Duration='500' />
                    <DoubleAnimation Property='Width' From='100%' To='100%' Duration='500' />
                    <DoubleAnimation Property='Height' From='100%' To='100%' Duration='500' />
                </Storyboard>",

            //从中心往左
            @"<Storyboard TargetName=''>
                    <DoubleAnimation Property='(Canvas.Left)' From='0' To='100%' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Bottom)' From='0' To='100%' Duration='500' />
	                <DoubleAnimation Property='(Canvas.Right)' From='0' To='-100%' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Top)' From='0' To='-100%' Duration='500' />
                    <DoubleAnimation Property='Width' From='100%' To='50%' Duration='500' />
                    <DoubleAnimation Property='Height' From='100%' To='50%' Duration='500' />
                </Storyboard>",

            //从右向左
            @"<Storyboard TargetName=''>
	                <DoubleAnimation Property='(Canvas.Left)' From='0' To='-100%' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Top)' From='0' To='-100%' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Right)' From='100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Bottom)' From='100%' To='0' Duration='500' />
                    <DoubleAnimation Property='Width' From='100%' To='100%' Duration='500' />
                    <DoubleAnimation Property='Height' From='100%' To='100%' Duration='500' />
                </Storyboard>"

        };

        /// <summary>
        /// In entries all end at offset 0 with full width and height, bringing the element back
        /// after the Out entry with the same index.
        /// </summary>
        private static List<string> InAnimationList = new List<string>()
        {
            //从下往上
            @"<Storyboard TargetName=''>
                    <DoubleAnimation Property='(Canvas.Top)' From='100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Bottom)' From='-100%' To='0' Duration='500' />
                    <DoubleAnimation Property='Width' From='100%' To='100%' Duration='500' />
                    <DoubleAnimation Property='Height' From='100%' To='100%' Duration='500' />
                </Storyboard>",
            
            //从外向内
            @"<Storyboard TargetName=''>
	                <DoubleAnimation Property='(Canvas.Left)' From='-100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Bottom)' From='-100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Right)' From='100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Top)' From='100%' To='0' Duration='500' />
                    <DoubleAnimation Property='Width' From='50%' To='100%' Duration='500' />
                    <DoubleAnimation Property='Height' From='50%' To='100%' Duration='500' />
                </Storyboard>",

            //从右往左
            @"<Storyboard TargetName=''>
                    <DoubleAnimation Property='(Canvas.Left)' From='100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Top)' From='100%' To='0' Duration='500' />
	                <DoubleAnimation Property='(Canvas.Right)' From='-100%' To='0' Duration='500' />
                    <DoubleAnimation Property='(Canvas.Bottom)' From='-100%' To='0' Duration='500' />
                    <DoubleAnimation Property='Width' From='50%' To='100%' Duration='500' />
                    <DoubleAnimation Property='Height' From='50%' To='100%' Duration='500' />
                </Storyboard>"

        };

        /// <summary>
        /// Returns an empty string when index is at or past the end; negative indexes are not
        /// checked here, so callers clamp them first, as ParseAnimation does.
        /// </summary>
        private static string GetInAnimation(int index)
        {
            string animations = "";
            
            if (index < InAnimationList.Count)
            {
                animations = InAnimationList[index];
            }
            
            return animations;
        }

        /// <summary>
        /// Same lookup as GetInAnimation, but against the Out list.
        /// </summary>
        private static string GetOutAnimation(int index)
        {
            string animations = "";
            
            if (index < OutAnimationList.Count)
            {
                animations = OutAnimationList[index];
            }

            return animations;
        }

        /// <summary>
        /// Returns the XML for the direction opposite aniType: 0 gives the Out entry and any other
        /// value gives the In entry. A negative index, or one above the count, is reset to 0. For
        /// example, aniType 0 and index 5 with three entries gives OutAnimationList[0], while an
        /// index equal to the count passes the reset and yields "".
        /// </summary>
        public static string GetMatchAnimation(int aniType = 1, int index = 0)
        {
            string antimation = "";

            if (aniType == 0)
            {
                if (index < 0 || index > InAnimationList.Count)
                    index = 0;

                // Both counts are checked so that a text is returned only for an index present in
                // both lists, keeping the pairs aligned.
                if (index < InAnimationList.Count && index < OutAnimationList.Count)
                    antimation = OutAnimationList[index];
                
            }
            else
            {
                if (index < 0 || index > OutAnimationList.Count)
                    index = 0;

                if (index < OutAnimationList.Count && index < InAnimationList.Count)
                    antimation = InAnimationList[index];
            }

            return antimation;
        }

        /// <summary>
        /// Plays an animation on element and returns the paired XML. With no animationXml, aniType
        /// 0 plays the In entry and returns the Out entry, 1 plays Out and returns In, and any
        /// other aniType returns "". When the caller supplies animationXml, that text is played and
        /// "" is returned.
        /// </summary>
        public static string ParseAnimation(UIElement element, Size canvasSize, 
            int aniType, int index = 0, string animationXml = "")
        {
            string antimation = "";
            if (animationXml == "")
            {
                // Clamping here is needed because GetInAnimation and GetOutAnimation only test the
                // upper bound.
                if (index < 0) index = 0;

                switch (aniType)
                {
                    case 0:
                        animationXml = GetInAnimation(index);
                        antimation = GetOutAnimation(index);
                        break;
                    case 1:
                        animationXml = GetOutAnimation(index);
                        antimation = GetInAnimation(index);
                        break;
                    default:
                        break;
                }
               
            }

            // Nothing to play, so no storyboard is built and only the looked-up pair text is
            // returned.
            if (animationXml == "")
                return antimation;

            try
            {
                XDocument doc = XDocument.Parse(animationXml);
                // Takes the child elements of every Storyboard element anywhere in the document.
                // Children other than DoubleAnimation, or without a non-empty Property, are
                // skipped below.
                var elements = from x in doc.Descendants("Storyboard").Elements() select x;
                if (elements.Count() <= 0)
                    return "";

                // Completed is subscribed before Begin, so OnAnimationCompleted fires once all
                // children have finished.
                Storyboard storyboard = new Storyboard();
                foreach (XElement elem in elements)
                {
                    if (elem.Name == "DoubleAnimation")
                    {
                        if (elem.Attribute("Property") != null && elem.Attribute("Property").Value != "")
                        {
                            //选择属性
                            string property = elem.Attribute("Property").Value;

                            DoubleAnimation animation = CreateDoubleAnimation(elem, canvasSize);
                            //设置动画的目标对象
                            Storyboard.SetTarget(animation, element);
                            // The Property text goes straight to PropertyPath, so attached
                            // properties need the bracketed form, such as (Canvas.Top).
                            Storyboard.SetTargetProperty(animation,
                                new PropertyPath(property));

                            storyboard.Children.Add(animation);
                        }
                    }
                }

                //动画完成后的事件
                storyboard.Completed += new EventHandler(storyboard_Completed);

                //开始执行动画
                storyboard.Begin();
            }
            catch (Exception)
            {
                // Malformed XML, or any failure while building or starting the storyboard, makes
                // the method return "" instead of the paired XML.
                return "";
            }

            return antimation;
        }

        /// <summary>
        /// 安全地解析动画中的整型数值
        /// </summary>
        private static int SafeParseInt(string value, int defaultvalue = 0)
        {
            // TryParse writes 0 to the out value on failure, so the default has to be restored
            // explicitly.
            int iValue = defaultvalue;

            bool parsed = int.TryParse(value, out iValue);
            if (!parsed)
                iValue = defaultvalue;

            return iValue;
        }

        /// <summary>
        /// 安全解析浮点型数值
        /// </summary>
        private static double SafeParseFloat(string value, float defaultValue = 0.0f)
        {
            // Parsed as float using the current culture's number format, then widened to double on
            // return. On failure the default is restored because TryParse writes 0.
            float fValue = defaultValue;

            bool parsed = float.TryParse(value, out fValue);
            if (!parsed)
                fValue = defaultValue;

            return fValue;
        }

        private static Color SafeParseColor(string value, Color defaultValue)
        {
            Color color = defaultValue;
            try
            {
                // ColorConverter accepts color names or hex forms such as #AARRGGBB. Any
                // conversion exception falls back to defaultValue.
                color = (Color)ColorConverter.ConvertFromString(value);
            }
            catch (Exception)
            {
                color = defaultValue;
            }

            return color;
        }

        /// <summary>
        /// 解析坐标数据，如果是百分比，则转换成绝对值
        /// </summary>
        private static double ValidPositonValue(string value, double rateValue = 0.0)
        {
            // A percentage becomes a share of rateValue: "-100%" with rateValue 600 gives (600 *
            // -100) / 100 = -600. A plain number is used as pixels, and unparseable text yields 0.
            double dValue = 0.0;

            if (value.EndsWith("%"))
            {
                dValue = (rateValue * SafeParseFloat(value.TrimEnd('%'), 0)) / 100;
            }
            else
            {
                dValue = SafeParseFloat(value, 0);
            }

            return dValue;
        }

        private enum ControlProperty
        {
           None,
           Left, 
           Top,
           Right,
           Bottom, 
           Width, 
           Height

        }

        /// <summary>
        /// Case-insensitive substring match, tested in the order left, top, right, bottom, width,
        /// height, and the first hit wins. "(Canvas.Left)" gives Left, and a name containing none
        /// of these gives None.
        /// </summary>
        private static ControlProperty CheckProperty(string property)
        {
            ControlProperty cp = ControlProperty.None;

            if (property.ToLower().Contains("left"))
            {
                cp = ControlProperty.Left;
            }
            else if (property.ToLower().Contains("top"))
            {
                cp = ControlProperty.Top;
            }
            else if (property.ToLower().Contains("right"))
            {
                cp = ControlProperty.Right;
            }
            else if (property.ToLower().Contains("bottom"))
            {
                cp = ControlProperty.Bottom;
            }
            else if (property.ToLower().Contains("width"))
            {
                cp = ControlProperty.Width;
            }
            else if (property.ToLower().Contains("height"))
            {
                cp = ControlProperty.Height;
            }

            return cp;
        }

        /// <summary>
        /// Left, Right and Width scale percentages by the canvas width; Top, Bottom and Height
        /// scale by its height. For example, Width "50%" on an 800 by 600 canvas gives 400, and a
        /// None property gives 0 whatever the value.
        /// </summary>
        private static double GetValidPropertyValue(string property, string value, Size regionsize)
        {
            double dValue = 0;

            switch (CheckProperty(property))
            {
                case ControlProperty.Left:
                case ControlProperty.Right:
                case ControlProperty.Width:
                    dValue = ValidPositonValue(value, regionsize.Width);
                    break;
                case ControlProperty.Top:
                case ControlProperty.Bottom:
                case ControlProperty.Height:
                    dValue = ValidPositonValue(value, regionsize.Height);
                    break;
                default:
                    break;
            }

            return dValue;
        }

        /// <summary>
        /// Builds one DoubleAnimation that accelerates over its first third and decelerates over
        /// its last third. A missing or empty From or To stays unset, so WPF starts or ends at the
        /// property's current or base value.
        /// </summary>
        private static DoubleAnimation CreateDoubleAnimation(XElement elem, Size canvasSize)
        {
            DoubleAnimation animation = new DoubleAnimation();

            animation.AccelerationRatio = 0.33;
            animation.DecelerationRatio = 0.33;
            if (elem.Attribute("From") != null && elem.Attribute("From").Value != "")
            {
                // The Property attribute is read without a null check because ParseAnimation only
                // calls this after confirming it is present and non-empty.
                animation.From = GetValidPropertyValue(elem.Attribute("Property").Value,
                    elem.Attribute("From").Value, canvasSize);
            }

            if (elem.Attribute("To") != null && elem.Attribute("To").Value != "")
            {
                animation.To = GetValidPropertyValue(elem.Attribute("Property").Value,
                    elem.Attribute("To").Value, canvasSize);
            }

            if (elem.Attribute("Duration") != null && elem.Attribute("Duration").Value != "")
            {
                // Duration is taken as milliseconds, so "500" gives half a second and unparseable
                // text gives a zero duration.
                animation.Duration = new TimeSpan(0, 0, 0, 0, SafeParseInt(elem.Attribute("Duration").Value, 0));
            }

            return animation;
        }
        /// <summary>
        /// Handlers receive the UIElement the storyboard's first animation targeted, or null when
        /// that target is not a UIElement.
        /// </summary>
        public delegate void OnCompleteDelegate(UIElement control);
        
        public static event OnCompleteDelegate OnAnimationCompleted;

        /// <summary>
        /// For a Storyboard the sender is its ClockGroup, and the first child's target is reported;
        /// ParseAnimation gives every child the same element. A storyboard with no children raises
        /// nothing, and a lone AnimationClock reports its own target.
        /// </summary>
        private static void storyboard_Completed(object sender, EventArgs e)
        {
            //触发动画结束消息
            if (OnAnimationCompleted != null)
            {
                if (sender is ClockGroup && (sender as ClockGroup).Timeline.Children.Count > 0)
                {
                    AnimationTimeline ani = (sender as ClockGroup).Timeline.Children[0] as AnimationTimeline;
                    Object target = Storyboard.GetTarget(ani);
                    OnAnimationCompleted((target as UIElement));

                }

                if (sender is AnimationClock)
                {
                    AnimationTimeline ani = (sender as AnimationClock).Timeline;
                    Object target = Storyboard.GetTarget(ani);
                    OnAnimationCompleted((target as UIElement));
                }
            }
        }
    }
}
