/*
 * Shows the group list from CDataProvider.groupCollection in a grid and lets the user step the
 * selected group's score by ±1, ±10 or ±100. Each step is also applied to every student in that
 * group through CDataProvider.ModifyStudentScore. The selection handler enables the six step
 * buttons only while a group is selected. Any step sets a flag, so closing saves student scores
 * only when something changed, then raises CloseEvent. StudentAvatarChanged updates avatar URLs of
 * students found inside the groups.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LanvaTo.Classes;
using System.Windows;
using System.Windows.Threading;


namespace LanvaTo.Views.Score
{
    /// <summary>
    /// ModifyGroupScore.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyGroupScore : UserControl
    {
        /// <summary>
        /// Set by every step button and read only on close, so opening and closing the view without
        /// a step skips the save.
        /// </summary>
        private bool bChanged = false;
        /// <summary>
        /// Holds the collection taken from CDataProvider.groupCollection, which is also the grid's
        /// ItemsSource.
        /// </summary>
        private CGroupCollection groupCollection;
        /// <summary>
        /// Raised by the close button with null event args, after the save has run.
        /// </summary>
        public event EventHandler CloseEvent;

        public ModifyGroupScore()
        {
            InitializeComponent();

             groupCollection =CDataProvider.groupCollection;
             gridView.ItemsSource = groupCollection; 
		
        }
 

        /// <summary>
        /// Marking the feedback handled stops WPF from shifting the window when a touch pan reaches
        /// the end of the grid.
        /// </summary>
        private void gridView_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void idbtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.bChanged)
                CDataProvider.SaveStudentScore();

            if (CloseEvent != null)
                CloseEvent(this, null);

        }

        /// <summary>
        /// Matches students whose id equals nID + 1, so nID counts from zero: nID 4 matches a
        /// student with id "5". The inner loop stops at the first match in each group, but the
        /// outer loop goes on, so a student listed in several groups is updated in each of them.
        /// </summary>
        public  void StudentAvatarChanged(int nID,string url)
        {
            if (groupCollection.Count==0)return;

            for (int i = 0; i < groupCollection.Count; i++)
            {
                CGroupInfo groupInfo = groupCollection.ElementAt(i);

                for (int j = 0; j < groupInfo.studentList.Count; j++)
                {
                    CStudentInfo stu = groupInfo.studentList.ElementAt(j);
                    // stu.id is converted on every comparison, and text that Convert.ToInt32
                    // cannot parse throws here.
                    int sid = Convert.ToInt32(stu.id);
                    if ((nID + 1) == sid)
                    {
                        if (url.Length == 0)
                        {
                            stu.HeadURL = "";
                            break;
                        }

                        stu.HeadURL = url;
                        break;
                    }
                }

            }
        }

 
      
  
        /// <summary>
        /// Reads SelectedItem without a null check and relies on the step buttons being enabled
        /// only while a group is selected. GroupScore is held as text, so "12" becomes "13".
        /// </summary>
        private void idbtnAdd1_Click(object sender, RoutedEventArgs e)
        {
            this.bChanged = true;

 			CGroupInfo groupInfo = this.gridView.SelectedItem as CGroupInfo;
            // Convert.ToInt16 limits the parsed score to -32768..32767 and throws on text outside
            // that range or not numeric; by then bChanged is already set.
            int nScore=Convert.ToInt16(groupInfo.GroupScore);
            nScore++;
            groupInfo.GroupScore=nScore.ToString();

            // The group step is mirrored onto each member, so after +1 on a group of 4 students
            // the group score and each of the 4 student scores are 1 higher.
            for (int i = 0; i < groupInfo.studentList.Count; i++)
            {
                CStudentInfo stu = groupInfo.studentList.ElementAt(i);
                CDataProvider.ModifyStudentScore(stu, 1);
            }   
               
        }

        /// <summary>
        /// Same steps as idbtnAdd1_Click with a step of 10, so "12" becomes "22".
        /// </summary>
        private void idbtnAdd10_Click(object sender, RoutedEventArgs e)
        {
            this.bChanged = true;

            CGroupInfo groupInfo = this.gridView.SelectedItem as CGroupInfo;
            int nScore = Convert.ToInt16(groupInfo.GroupScore);
            nScore+=10;
            groupInfo.GroupScore = nScore.ToString();

            for (int i = 0; i < groupInfo.studentList.Count; i++)
            {
                CStudentInfo stu = groupInfo.studentList.ElementAt(i);
                CDataProvider.ModifyStudentScore(stu, 10);
            }   
        }

        /// <summary>
        /// Same steps with a step of 100, so "12" becomes "112".
        /// </summary>
        private void idbtnAdd100_Click(object sender, RoutedEventArgs e)
        {
            this.bChanged = true;

            CGroupInfo groupInfo = this.gridView.SelectedItem as CGroupInfo;
            int nScore = Convert.ToInt16(groupInfo.GroupScore);
            nScore += 100;
            groupInfo.GroupScore = nScore.ToString();

            for (int i = 0; i < groupInfo.studentList.Count; i++)
            {
                CStudentInfo stu = groupInfo.studentList.ElementAt(i);
                CDataProvider.ModifyStudentScore(stu, 100);
            }  

        }

        /// <summary>
        /// Negative steps have no floor, so "0" becomes "-1" and each member also loses 1.
        /// </summary>
        private void idbtnMinus1_Click(object sender, RoutedEventArgs e)
        {
            this.bChanged = true;

            CGroupInfo groupInfo = this.gridView.SelectedItem as CGroupInfo;
            int nScore = Convert.ToInt16(groupInfo.GroupScore);
            nScore--;
            groupInfo.GroupScore = nScore.ToString();

            for (int i = 0; i < groupInfo.studentList.Count; i++)
            {
                CStudentInfo stu = groupInfo.studentList.ElementAt(i);
                CDataProvider.ModifyStudentScore(stu, -1);
            }  
        }

        /// <summary>
        /// Same steps with a step of -10, so "5" becomes "-5".
        /// </summary>
        private void idbtnMinus10_Click(object sender, RoutedEventArgs e)
        {
            this.bChanged = true;

            CGroupInfo groupInfo = this.gridView.SelectedItem as CGroupInfo;
            int nScore = Convert.ToInt16(groupInfo.GroupScore);
            nScore-= 10;
            groupInfo.GroupScore = nScore.ToString();

            for (int i = 0; i < groupInfo.studentList.Count; i++)
            {
                CStudentInfo stu = groupInfo.studentList.ElementAt(i);
                CDataProvider.ModifyStudentScore(stu, -10);
            }  
        }

        /// <summary>
        /// Same steps with a step of -100.
        /// </summary>
        private void idbtnMinus100_Click(object sender, RoutedEventArgs e)
        {
            this.bChanged = true;

            CGroupInfo groupInfo = this.gridView.SelectedItem as CGroupInfo;
            int nScore = Convert.ToInt16(groupInfo.GroupScore);
            nScore-= 100;
            groupInfo.GroupScore = nScore.ToString();

            for (int i = 0; i < groupInfo.studentList.Count; i++)
            {
                CStudentInfo stu = groupInfo.studentList.ElementAt(i);
                CDataProvider.ModifyStudentScore(stu, -100);
            }  
        }

        /// <summary>
        /// Keeps the six step buttons in line with the selection, because their handlers use
        /// SelectedItem without checking it.
        /// </summary>
        private void gridView_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (gridView.SelectedItem == null)
            {
                this.idbtnAdd1.IsEnabled = false;
                this.idbtnAdd10.IsEnabled = false;
                this.idbtnAdd100.IsEnabled = false;
                this.idbtnMinus1.IsEnabled = false;
                this.idbtnMinus10.IsEnabled = false;
                this.idbtnMinus100.IsEnabled = false;
            }
            else
            {
                this.idbtnAdd1.IsEnabled =true;
                this.idbtnAdd10.IsEnabled = true;
                this.idbtnAdd100.IsEnabled = true;
                this.idbtnMinus1.IsEnabled = true;
                this.idbtnMinus10.IsEnabled = true;
                this.idbtnMinus100.IsEnabled = true;
  
            }

        }


    }
}
