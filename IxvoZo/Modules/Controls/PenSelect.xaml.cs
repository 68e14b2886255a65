/*
 * Shows a pen settings pop-up that edits one ToolPenInfo object in place and hands that same
 * object back when closed. The constructor copies the pen's thickness and colour index into a
 * preview curve, a slider and the matching colour button. The slider handler and the colour click
 * handlers write straight into that shared ToolPenInfo, so the caller's instance already holds
 * every change. Colour indexes 0 to 8 pick both a button and the entry of ToolPenInfo.colorArray
 * used for the preview. A mouse press whose sender is a Grid raises the bubbling SelectCompleted
 * event carrying that object.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IxvoZo.Modules.Classes;
using static IxvoZo.Modules.Classes.CustomEvent;

namespace IxvoZo.Modules.Controls {
    /// <summary>
    /// PenSelect.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PenSelect : UserControl {

        //----------------------------------------------------
        // 외부 이벤트 정의
        //----------------------------------------------------
        [Description("Select Completed")]
        public event CustomRoutedEventHandler<ToolPenInfo> SelectCompleted
        {
            // Handlers go through the WPF routed event system, so a parent element can also listen
            // for SelectCompleted, not only code holding this control.
            add { this.AddHandler(SelectCompletedEvent, value); }
            remove { this.RemoveHandler(SelectCompletedEvent, value); }
        }
        /// <summary>
        /// With the Bubble strategy, the event travels from this control up through its ancestors
        /// until a handler marks it handled.
        /// </summary>
        public static readonly RoutedEvent SelectCompletedEvent =
            EventManager.RegisterRoutedEvent("SelectCompleted", RoutingStrategy.Bubble, typeof(CustomRoutedEventHandler<ToolPenInfo>), typeof(PenSelect));

        /// <summary>
        /// The args carry the control's own ToolPenInfo reference, so handlers get the object the
        /// slider and buttons have already changed.
        /// </summary>
        protected virtual void OnSelectCompleted(ToolPenInfo param) {
            CustomRoutedEventArgs<ToolPenInfo> args = new CustomRoutedEventArgs<ToolPenInfo>(SelectCompletedEvent, param);
            RaiseEvent(args);
        }


        //----------------------------------------------------
        // 멤버 변수 선언부
        //----------------------------------------------------
        private ToolPenInfo penInfo = null;


        //------------------------------------------------
        // Event Function
        //------------------------------------------------
        public PenSelect(ToolPenInfo info) {

            // The pen info is stored before InitializeComponent, and the named elements used below
            // exist only after InitializeComponent has run.
            this.penInfo = info;
            InitializeComponent();

            idCurve.LineThickness = this.penInfo.penThickness;
            idCurve.LineColor = this.penInfo.GetCurrentColorValue();

            // Setting the slider here raises idSlider_ValueChanged, but the IsLoaded check there
            // keeps that call from touching the curve or the pen info.
            idSlider.Value = this.penInfo.penThickness;

            // An index outside 0 to 8 leaves every colour button unchecked, while the curve still
            // takes its colour from GetCurrentColorValue.
            if (this.penInfo.penColorIndex == 0) {
                idBtnColorBlack.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 1) {
                idBtnColorWhite.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 2) {
                idBtnColorGray.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 3) {
                idBtnColorGreen.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 4) {
                idBtnColorBlue.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 5) {
                idBtnColorRed.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 6) {
                idBtnColorLightGreen.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 7) {
                idBtnColorLightBlue.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 8) {
                idBtnColorPink.IsChecked = true;
            }
        }

        private void idSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            double value = e.NewValue;
            // The constructor's assignment to idSlider.Value fires this handler before the pop-up
            // is loaded, so that first change is ignored; every move by the user is taken.
            if (!this.IsLoaded) {
                return;
            }
            idCurve.LineThickness = value;
            this.penInfo.penThickness = value;
        }

        /// <summary>
        /// ChangeColorsState must run first because it reads the old index to clear the previous
        /// button; the preview colour then comes from colorArray at the same index the button
        /// stands for.
        /// </summary>
        private void idBtnColorBlack_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(0);
            idCurve.LineColor = ToolPenInfo.colorArray[0];
        }
        private void idBtnColorWhite_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(1);
            idCurve.LineColor = ToolPenInfo.colorArray[1];
        }
        private void idBtnColorGray_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(2);
            idCurve.LineColor = ToolPenInfo.colorArray[2];
        }
        private void idBtnColorGreen_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(3);
            idCurve.LineColor = ToolPenInfo.colorArray[3];
        }
        private void idBtnColorBlue_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(4);
            idCurve.LineColor = ToolPenInfo.colorArray[4];
        }
        private void idBtnColorRed_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(5);
            idCurve.LineColor = ToolPenInfo.colorArray[5];
        }
        private void idBtnColorLightGreen_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(6);
            idCurve.LineColor = ToolPenInfo.colorArray[6];
        }
        private void idBtnColorLightBlue_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(7);
            idCurve.LineColor = ToolPenInfo.colorArray[7];
        }
        private void idBtnColorPink_Click(object sender, RoutedEventArgs e) {
            this.ChangeColorsState(8);
            idCurve.LineColor = ToolPenInfo.colorArray[8];
        }
        /// <summary>
        /// Clears the button of the stored index, saves newColor, then checks the button for it.
        /// For example, with index 2 and a Red click, Gray is unchecked, the index becomes 5 and
        /// Red is checked. Clicking the already chosen colour unchecks and then rechecks the same
        /// button, so it ends up checked.
        /// </summary>
        private void ChangeColorsState(int newColor) {

            int nPrevColor = this.penInfo.penColorIndex;

            // 버튼스타일초기화
            if (nPrevColor == 0) {
                idBtnColorBlack.IsChecked = false;
            } else if (nPrevColor == 1) {
                idBtnColorWhite.IsChecked = false;
            } else if (nPrevColor == 2) {
                idBtnColorGray.IsChecked = false;
            } else if (nPrevColor == 3) {
                idBtnColorGreen.IsChecked = false;
            } else if (nPrevColor == 4) {
                idBtnColorBlue.IsChecked = false;
            }
            else if (nPrevColor == 5) {
                idBtnColorRed.IsChecked = false;
            } else if (nPrevColor == 6) {
                idBtnColorLightGreen.IsChecked = false;
            } else if (nPrevColor == 7) {
                idBtnColorLightBlue.IsChecked = false;
            } else if (nPrevColor == 8) {
                idBtnColorPink.IsChecked = false;
            }

            // 색 정보 수정
            this.penInfo.penColorIndex = newColor;

            // 버튼스타일설정
            if (this.penInfo.penColorIndex == 0) {
                idBtnColorBlack.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 1) {
                idBtnColorWhite.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 2) {
                idBtnColorGray.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 3) {
                idBtnColorGreen.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 4) {
                idBtnColorBlue.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 5) {
                idBtnColorRed.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 6) {
                idBtnColorLightGreen.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 7) {
                idBtnColorLightBlue.IsChecked = true;
            } else if (this.penInfo.penColorIndex == 8) {
                idBtnColorPink.IsChecked = true;
            }
        }

        /// <summary>
        /// Nothing happens on a press whose sender is not a Grid, so the event fires only for the
        /// element wired to this handler that is a Grid.
        /// </summary>
        private void idMask_MouseDown(object sender, MouseButtonEventArgs e) {

            UIElement click = sender as UIElement;

            if(click is Grid) {
                // The event is raised each time such a press happens, and carries the current pen
                // info with any thickness and colour changes already applied.
                this.OnSelectCompleted(this.penInfo);
            }
        }

        /// <summary>
        /// Only the top offset changes; the left margin stays at 2 and the right and bottom margins
        /// stay at 0.
        /// </summary>
        public void SetTopMargin(double nTop) {
            idMain.Margin = new Thickness(2, nTop, 0, 0);
        }
    }
}
