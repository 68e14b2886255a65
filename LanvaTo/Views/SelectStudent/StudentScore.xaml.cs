using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Microsoft.Win32;
using LanvaTo.Classes;

namespace LanvaTo.Views.SelectStudent
{
    /// <summary>
    /// The class with scores and badges; a tap on a student asks for that student's details.
    /// </summary>
    public partial class StudentScore : UserControl
    {
        public event EventHandler CloseEvent;

        public static readonly RoutedEvent SelectStudentRoutedEvent = EventManager.RegisterRoutedEvent(
            "SelectStudentEvent", RoutingStrategy.Bubble, typeof(Classes.CustomEvent.CustomRoutedEventHandler<CStudentInfo>), typeof(StudentScore));

        [Description("SelectStudentEvent")]
        public event Classes.CustomEvent.CustomRoutedEventHandler<CStudentInfo> SelectStudentEvent
        {
            add
            {
                AddHandler(SelectStudentRoutedEvent, value);
            }
            remove
            {
                RemoveHandler(SelectStudentRoutedEvent, value);
            }
        }

        public StudentScore()
        {
            InitializeComponent();

            // GetStudentScoreList recomputes every student's badges from the current score.
            gridView.ItemsSource = CDataProvider.GetStudentScoreList();
        }

        private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CStudentInfo si = gridView.SelectedItem as CStudentInfo;
            if (si == null)
                return;

            // The selection is cleared, so the same student can be tapped again.
            gridView.SelectedItem = null;
            RaiseEvent(new CustomRoutedEventArgs<CStudentInfo>(SelectStudentRoutedEvent, si));
        }

        private void idBtnExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx";
            saveDlg.DefaultExt = ".xls";
            saveDlg.FileName = CDataProvider.strClass + CDataProvider.strSubject + string.Format("{0:yyyyMMdd}", DateTime.Now);
            // The dialog is owned by the topmost overlay window, or it would open behind it.
            if (saveDlg.ShowDialog(Window.GetWindow(this)) != true)
                return;

            // The export returns 1 when the file is saved.
            if (CDataProvider.GenerateScoreList(saveDlg.FileName, CDataProvider.strClass, CDataProvider.strSubject) == 1)
                AutoClosingMessageBox.Show(string.Format(LanvaTo.Properties.Resources.strExportScoreOK, saveDlg.FileName), MessageBoxButton.OK, 10000);
            else
                AutoClosingMessageBox.Show(LanvaTo.Properties.Resources.strExportScoreFail, MessageBoxButton.OK, 10000);
        }

        private void idBtnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openDlg = new OpenFileDialog();
            openDlg.Filter = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx";
            if (openDlg.ShowDialog(Window.GetWindow(this)) != true)
                return;

            // The sheet must be of this class and subject; status 0 means its scores were added.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(CDataProvider.ImportStudentScore(openDlg.FileName, CDataProvider.strClass, CDataProvider.strSubject));
            if (doc.SelectSingleNode("root/status").InnerText == "0")
            {
                CDataProvider.UpdateStudentsScore();
                AutoClosingMessageBox.Show(LanvaTo.Properties.Resources.strImportScoreOK, MessageBoxButton.OK, 10000);
            }
            else
            {
                AutoClosingMessageBox.Show(LanvaTo.Properties.Resources.strImportScoreFail, MessageBoxButton.OK, 10000);
            }
        }

        private void idBtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseEvent != null)
                CloseEvent(this, null);
        }
    }
}
