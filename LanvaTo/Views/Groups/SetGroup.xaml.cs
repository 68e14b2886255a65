using System;
using System.Windows;
using System.Windows.Controls;
using LanvaTo.Classes;

namespace LanvaTo.Views.Groups
{
    /// <summary>
    /// Who a grouping command is for; InteractWindow maps codes 66, 67 and 68 to it.
    /// </summary>
    public enum ModifyAuthority
    {
        INTERACT,
        STUDENT,
        BOY,
        GIRL
    }

    /// <summary>
    /// The teacher picks a group count and a rule; OK makes the groups shown the class groups.
    /// </summary>
    public partial class SetGroup : UserControl
    {
        public event EventHandler CloseEvent;
        private CGroupCollection groupList;

        /// <summary>
        /// authority (a ModifyAuthority) goes unused: the student data has no gender, so every
        /// grouping command groups the whole class.
        /// </summary>
        public SetGroup(int authority)
        {
            InitializeComponent();

            // From 2 groups up to one per student.
            for (int i = 2; i <= Math.Max(2, CDataProvider.studentCollection.Count); i++)
            {
                idCmbCount.Items.Add(i);
            }
            idCmbCount.SelectedIndex = 0;
        }

        private void ShowGroups(int nType)
        {
            groupList = CDataProvider.GetGroupList(nType, (int)idCmbCount.SelectedItem);
            gridView.ItemsSource = groupList;
            idBtnOK.IsEnabled = true;
        }

        private void idBtnByScore_Click(object sender, RoutedEventArgs e)
        {
            ShowGroups(1);
        }

        private void idBtnAtRandom_Click(object sender, RoutedEventArgs e)
        {
            ShowGroups(2);
        }

        private void idBtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The shared collection is refilled in place, so views that hold it see the new groups.
            CDataProvider.groupCollection.Clear();
            foreach (CGroupInfo gi in groupList)
            {
                CDataProvider.groupCollection.Add(gi);
            }
            idBtnClose_Click(sender, e);
        }

        private void idBtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseEvent != null)
                CloseEvent(this, null);
        }
    }
}
