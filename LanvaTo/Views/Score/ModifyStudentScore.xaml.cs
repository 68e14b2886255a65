/*
 * Lists the student collection from CDataProvider.studentCollection in a grid sorted by seat
 * number. The user can re-sort it by seat, pinyin name or score, and can change scores. The
 * toolbar step buttons call the CDataProvider.ModifyStudentScore overload that takes only a step.
 * Each row's own buttons select that row's student, change its score by one and refresh the sort.
 * Closing always saves scores, clears CommonData.bShowKeyboard and raises CloseEvent.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LanvaTo.Classes;
using System.Windows.Data;
using System.Windows;
using System.Windows.Threading;


namespace LanvaTo.Views.Score
{
    /// <summary>
    /// ModifyStudentScore.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyStudentScore : UserControl
    {
 
        public event EventHandler CloseEvent;
        private CStudentCollection studentCollection;
        public ModifyStudentScore()
        {
            InitializeComponent();

			studentCollection=CDataProvider.studentCollection;
            gridView.ItemsSource = studentCollection; 

            // GetDefaultView returns the view shared by every binding to this collection that has
            // no view of its own, so this sort also orders any other such list of the same
            // students.
            CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(gridView.ItemsSource);
            cv.SortDescriptions.Clear();
            cv.SortDescriptions.Add(new SortDescription("nSeatID", ListSortDirection.Ascending));
    	    
        }

        /// <summary>
        /// Marking the feedback handled stops WPF from shifting the window when a touch pan reaches
        /// the end of the grid.
        /// </summary>
        private void gridView_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

   

        /// <summary>
        /// The three sort buttons are set by hand so that exactly one shows as checked. Clearing
        /// SortDescriptions first keeps the new key from being added behind the old one as a
        /// secondary sort.
        /// </summary>
        private void idbtnSortByNo_Click(object sender, RoutedEventArgs e)
        {
            this.idbtnSortByNo.IsChecked = true;
            this.idbtnSortByName.IsChecked = false;
            this.idbtnSortByScore.IsChecked = false;

            CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(gridView.ItemsSource);
            cv.SortDescriptions.Clear();
            cv.SortDescriptions.Add(new SortDescription("nSeatID", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Orders ascending by the strPinyin property of each student.
        /// </summary>
        private void idbtnSortByName_Click(object sender, RoutedEventArgs e)
        {

            this.idbtnSortByNo.IsChecked = false;
            this.idbtnSortByName.IsChecked = true;
            this.idbtnSortByScore.IsChecked = false;

            CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(gridView.ItemsSource);
            cv.SortDescriptions.Clear();
            cv.SortDescriptions.Add(new SortDescription("strPinyin", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Descending, so the student with the highest nScore comes first.
        /// </summary>
        private void idbtnSortByScore_Click(object sender, RoutedEventArgs e)
        {
            this.idbtnSortByNo.IsChecked = false;
            this.idbtnSortByName.IsChecked = false;
            this.idbtnSortByScore.IsChecked = true;

            CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(gridView.ItemsSource);
            cv.SortDescriptions.Clear();
            cv.SortDescriptions.Add(new SortDescription("nScore", ListSortDirection.Descending));
        }

        /// <summary>
        /// Saves on every close, whether or not a score changed, before the owner is notified.
        /// </summary>
        private void idbtnClose_Click(object sender, RoutedEventArgs e)
        {
            CDataProvider.SaveStudentScore();
            CommonData.bShowKeyboard = false;

            if (CloseEvent != null)
                CloseEvent(this, null);
        }

        /// <summary>
        /// The step goes to CDataProvider.ModifyStudentScore without a student, so which students
        /// change is decided there. No refresh of the sort follows.
        /// </summary>
        private void idbtnAdd1_Click(object sender, RoutedEventArgs e)
        { 
            CDataProvider.ModifyStudentScore(1);
        }

        private void idbtnAdd10_Click(object sender, RoutedEventArgs e)
        {
            CDataProvider.ModifyStudentScore(10);
        }

        private void idbtnAdd100_Click(object sender, RoutedEventArgs e)
        {
            CDataProvider.ModifyStudentScore(100);
        }

        private void idbtnMinus1_Click(object sender, RoutedEventArgs e)
        {
            CDataProvider.ModifyStudentScore(-1);
        }

        private void idbtnMinus10_Click(object sender, RoutedEventArgs e)
        {
            CDataProvider.ModifyStudentScore(-10);
        }

        private void idbtnMinus100_Click(object sender, RoutedEventArgs e)
        {
            CDataProvider.ModifyStudentScore(-100);
        }

        /// <summary>
        /// The button's DataContext is the row's CStudentInfo. Selecting it first makes the changed
        /// student the grid's selected item.
        /// </summary>
        private void idBtnAdd_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            CStudentInfo stu = btn.DataContext as CStudentInfo;
            this.gridView.SelectedItem = stu;
           
            CDataProvider.ModifyStudentScore(stu, 1);
            // The sort key nScore raises no change notice, so the order is refreshed here.
            CollectionViewSource.GetDefaultView(gridView.ItemsSource).Refresh();
        }

        /// <summary>
        /// Mirror of idBtnAdd_Click with a step of -1.
        /// </summary>
        private void idBtnMinus_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            CStudentInfo stu = btn.DataContext as CStudentInfo;
            this.gridView.SelectedItem = stu;

            CDataProvider.ModifyStudentScore(stu, -1);
            // The sort key nScore raises no change notice, so the order is refreshed here.
            CollectionViewSource.GetDefaultView(gridView.ItemsSource).Refresh();
        }

  


    }
}
