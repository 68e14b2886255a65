using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using LanvaTo.Classes;

namespace LanvaTo.Views.Materials
{
    /// <summary>
    /// MaterialDetail.xaml: the files of one textbook with their download status; a tap on a
    /// downloaded file opens it with the program the system associates with it.
    /// </summary>
    public partial class MaterialDetail : UserControl
    {
        public event EventHandler CloseEvent;
        public event EventHandler SelectMaterialEvent;

        public MaterialDetail(CMaterialInfo material)
        {
            InitializeComponent();

            idTxtName.Text = material.name;
            idFileList.ItemsSource = material.fileList;
        }

        private void idFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CMaterialFileInfo file = idFileList.SelectedItem as CMaterialFileInfo;
            // Status 2 is a complete download; others are still loading or failed.
            if (file == null || file.nStatus != 2)
            {
                idFileList.SelectedItem = null;
                return;
            }
            try
            {
                Process.Start(file.filePath);
            }
            catch (Exception ex)
            {
                idFileList.SelectedItem = null;
                MessageBox.Show(ex.Message, CommonData.msgTitle, MessageBoxButton.OK);
                return;
            }
            if (this.SelectMaterialEvent != null)
                this.SelectMaterialEvent(this, EventArgs.Empty);
        }

        private void idBtnBack_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseEvent != null)
                this.CloseEvent(this, EventArgs.Empty);
        }
    }
}
