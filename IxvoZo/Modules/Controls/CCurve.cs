/*
 * Draws a curve made of two elliptical arcs as a single stroked Path inside id_drawArea, and
 * redraws it whenever LineColor, LineThickness or the control's size changes. Each trigger funnels
 * into CurvePropertyChanged, which throws away the old Path and builds a new one from the current
 * Width, Height, colour and thickness. Because nothing redraws on an IsShadow change alone, a new
 * IsShadow value shows only after the next colour, thickness or size change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxvoZo.Modules.Controls {
	/// <summary>
	/// Логика взаимодействия для Работы с овалом
	/// </summary>
	public partial class CCurve : UserControl {
		/// <summary>
		/// IsShadow is read only when the curve is rebuilt by a colour, thickness or size change.
		/// </summary>
		public static readonly DependencyProperty IsShadowProperty = DependencyProperty.Register(
			"IsShadow", typeof(bool), typeof(CCurve),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender)
			);
		public bool IsShadow {
			get { return (bool)this.GetValue(IsShadowProperty); }
			set {
				this.SetValue(IsShadowProperty, value);
			}
		}

		public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register(
			"LineThickness", typeof(double), typeof(CCurve),
			new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.AffectsRender, CCurve.LineThicknessChanged)
			);
		public double LineThickness {
			get { return (double)this.GetValue(LineThicknessProperty); }
			set {
				this.SetValue(LineThicknessProperty, value);
			}
		}

		private static void LineThicknessChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			CCurve curve = (CCurve)sender;
			double newValue = (double)e.NewValue;
			// The thickness is truncated to an int before drawing, so 2.7 draws as 2.
			curve.ThicknessPropertyChanged(curve, (int)newValue);
		}

		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
			"LineColor", typeof(Color), typeof(CCurve),
			new FrameworkPropertyMetadata( Colors.Black, FrameworkPropertyMetadataOptions.AffectsRender, CCurve.LineColorChanged)
			);

		public Color LineColor {
			get { return (Color)this.GetValue(LineColorProperty); }
			set {
				this.SetValue(LineColorProperty, value);
			}
		}

		private static void LineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			CCurve curve = (CCurve)sender;
			Color newValue = (Color)e.NewValue;
			curve.ColorPropertyChanged(curve, newValue);
		}

		public CCurve() {
			this.InitializeComponent();
		}


		/// <summary>
		/// Rebuilds the curve with the current colour and truncated thickness so the geometry
		/// follows the new size.
		/// </summary>
		void ChangeAreaSize(object sender, SizeChangedEventArgs e) {
			this.CurvePropertyChanged(this, this.LineColor, (int)this.LineThickness);
		}
		
		void ColorPropertyChanged(CCurve curve, Color color) {
			this.CurvePropertyChanged(curve, color, (int) this.LineThickness);
		}

		void ThicknessPropertyChanged(CCurve curve, int thickness) {
			this.CurvePropertyChanged(curve, this.LineColor, thickness);
		}
		

		void CurvePropertyChanged(CCurve curve, Color color, int thickness) {
			// Clearing first keeps each rebuild from stacking a new Path on top of the old ones.
			curve.id_drawArea.Children.Clear();

			// Sizes come from Width and Height rather than the laid-out size; for Width 105 and
			// Height 40, pathWidth is 100, pathDepth is 52.5 and the curve sits on y = 20.
			double pathWidth = curve.Width - 5;
			double pathHeight = curve.Height;
			double pathDepth = curve.Width/4*2;
			// Half the stroke, rounded down, is read from LineThickness itself rather than the
			// thickness argument; thickness 3 gives 1, so the curve starts at (2, 20) and ends at
			// (99, 20).
			double scaleCorrection = Math.Floor(curve.LineThickness / 2);
			#region #Geometrical

			System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
			geometry.FillRule = FillRule.Nonzero;

			PathFigure pfig = new PathFigure();
			pfig.StartPoint = new Point(scaleCorrection + 1, pathHeight/2);
			geometry.Figures.Add(pfig);

			// First arc: in the example its radii are 50 by 26.25 and it ends at (50, 20), bulging
			// clockwise.
			var arcSegment = new ArcSegment {
				Size = new Size(pathWidth / 2 /*устанавливаем скругление*/, pathDepth / 2/* и глубину arc - сегмента*/),
				Point = new Point(pathWidth / 2, pathHeight/2)
				, SweepDirection = SweepDirection.Clockwise //выгибаем наружу
			};

			pfig.Segments.Add(arcSegment);

			// Second arc uses a circle of radius pathWidth and the default counter-clockwise
			// sweep, so it is a shallow bend back to the right end.
			var arcSegment2 = new ArcSegment {
				Size = new Size(pathWidth, pathWidth),
				Point = new Point(pathWidth - scaleCorrection, pathHeight / 2)
				
			};

			
			pfig.Segments.Add(arcSegment2);

			



			System.Windows.Shapes.Path element = new System.Windows.Shapes.Path();
			element.StrokeLineJoin = PenLineJoin.Round;
			element.Stroke = new SolidColorBrush(color);
			element.StrokeThickness =  thickness;
			element.Data = geometry;
			element.Margin = new Thickness(0, 0, 0, 0);
			element.Width = curve.Width;
			element.Height = curve.Height;
			element.StrokeStartLineCap = PenLineCap.Round;
			element.StrokeEndLineCap = PenLineCap.Round;

			// The shadow is solid black, offset one unit with Direction 0.
			if (curve.IsShadow) {
				element.Effect = new System.Windows.Media.Effects.DropShadowEffect {
					Color = new Color { A = 255, R = 0, G = 0, B = 0 },
					Direction = 0,
					ShadowDepth = 1,
					Opacity = 1
				};
			}
			curve.id_drawArea.Children.Add(element);
			#endregion


		}
	}
}
