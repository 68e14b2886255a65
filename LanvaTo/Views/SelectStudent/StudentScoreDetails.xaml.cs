/*
 * Lists one student's score items for the date picked in idDate. Setting the date in the
 * constructor fires the date handler, which loads today's items, and CloseEvent goes out with null
 * args.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanvaTo.Classes;

namespace LanvaTo.Views.SelectStudent
{
    /// <summary>
    /// One student's score items for the day picked, today first.
    /// </summary>
    public partial class StudentScoreDetails : UserControl
    {
        public event EventHandler CloseEvent;
        private CStudentInfo student;

        public StudentScoreDetails(CStudentInfo si)
        {
            // Set before the date, because the date handler reads it.
            student = si;
            InitializeComponent();

            idName.Text = si.Name;
            // Setting the date loads its items through idDate_SelectedDateChanged.
            idDate.SelectedDate = DateTime.Today;
        }

        private void idDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared date keeps the items already shown.
            if (idDate.SelectedDate != null)
                gridView.ItemsSource = CDataProvider.GetScoreDetailByStudent(idDate.SelectedDate.Value, student);
        }

        private void idBtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseEvent != null)
                CloseEvent(this, null);
        }
    }
}
