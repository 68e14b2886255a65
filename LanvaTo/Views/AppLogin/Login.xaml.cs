/*
 * Signs a teacher in by walking a chain of five combo boxes: school, grade, class, teacher and
 * subject. Loaded asks CDataProvider for the school list of strServer. Each selection handler then
 * builds the next list from the chosen entry and refills the next box through Fill, which
 * preselects the ID saved in CDataProvider. The Login button runs CDataProvider.Login on a worker
 * thread. When it succeeds, the UI thread stores the chosen codes and names and raises LoginEvent;
 * the server button instead raises ServerSettingEvent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanvaTo.Classes;
using LanvaTo.Classes.CustomEvent;

namespace LanvaTo.Views.AppLogin
{
    /// <summary>
    /// Sign-in to the school server (edition 1): school, grade, class, teacher, subject and
    /// password. LoginEvent codes: 0 quit, 3 back to the control window, 1 signed in, 5 signed
    /// in again.
    /// </summary>
    public partial class Login : UserControl
    {
        /// <summary>
        /// Raised only by the server button, with empty args.
        /// </summary>
        public event EventHandler ServerSettingEvent;

        #region Events
        /// <summary>
        /// Bubbling, so a parent element can handle the code with a
        /// CustomRoutedEventHandler&lt;int&gt;.
        /// </summary>
        public static readonly RoutedEvent LoginRoutedEvent = EventManager.RegisterRoutedEvent(
           "LoginEvent", RoutingStrategy.Bubble, typeof(CustomRoutedEventHandler<int>), typeof(Login));

        [Description("LoginEvent")]
        public event CustomRoutedEventHandler<int> LoginEvent
        {
            add { AddHandler(LoginRoutedEvent, value); }
            remove { RemoveHandler(LoginRoutedEvent, value); }
        }
        protected virtual void OnLoginEvent(int code)
        {
            RaiseEvent(new CustomRoutedEventArgs<int>(LoginRoutedEvent, code));
        }
        #endregion

        /// <summary>
        /// Set once in the constructor; an empty or whitespace value stops Loaded before any list
        /// is requested.
        /// </summary>
        private string strServer;
        /// <summary>
        /// Chooses the codes raised: 5 and 3 when true, 1 and 0 otherwise.
        /// </summary>
        private bool bRelogin;
        /// <summary>
        /// Each list lines up with its box, so box index i is list item i; the handlers and the
        /// login read the lists by SelectedIndex.
        /// </summary>
        private CSchoolCollection schoolList = new CSchoolCollection();
        private CSchoolCollection gradeList = new CSchoolCollection();
        private CSchoolCollection classList = new CSchoolCollection();
        private CSchoolCollection teacherList = new CSchoolCollection();
        private CSchoolCollection subjectList = new CSchoolCollection();

        public Login(string server, bool relogin)
        {
            InitializeComponent();
            strServer = server;
            bRelogin = relogin;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The saved password is shown even when no server is set.
            idPassword.Password = CDataProvider.strPassword;
            // With no server set (its setting was cancelled) only the server button can help.
            if (string.IsNullOrWhiteSpace(strServer))
                return;

            schoolList = CDataProvider.GetSchoolList(strServer);
            // A nonzero nError shows a message, but the box is still filled with whatever the list
            // holds.
            if (schoolList.nError != 0)
                ShowError(schoolList.nError.ToString());
            // Selecting the saved school fires idCmbSchool_SelectionChanged, which fills the grade
            // box and so on down the chain.
            Fill(idCmbSchool, schoolList, CDataProvider.strSchoolID);
        }

        /// <summary>
        /// Shows the names of a list and selects the entry saved last time. Each change of a box
        /// refills the next one, so a box without a choice leaves the ones below it empty.
        /// </summary>
        private static void Fill(ComboBox box, CSchoolCollection list, string strID)
        {
            // Cleared first: a new list keeps an equal name selected, and then nothing refills below.
            box.SelectedIndex = -1;
            box.ItemsSource = list.Select(s => s.strName).ToList();
            // A saved ID that is not in the list gives -1, so the box shows no choice.
            box.SelectedIndex = list.ToList().FindIndex(s => s.strID == strID);
        }

        private void idCmbSchool_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Grade, class and subject lists come from the chosen entry's strXML with no error
            // check; only the teacher list is built from an strID and checked.
            gradeList = idCmbSchool.SelectedIndex < 0 ? new CSchoolCollection() : CDataProvider.GetGradeList(schoolList[idCmbSchool.SelectedIndex].strXML);
            Fill(idCmbGrade, gradeList, CDataProvider.strGradeID);
        }

        private void idCmbGrade_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            classList = idCmbGrade.SelectedIndex < 0 ? new CSchoolCollection() : CDataProvider.GetClassList(gradeList[idCmbGrade.SelectedIndex].strXML);
            Fill(idCmbClass, classList, CDataProvider.strClassID);
        }

        private void idCmbClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            teacherList = idCmbClass.SelectedIndex < 0 ? new CSchoolCollection() : CDataProvider.GetTeacherList(classList[idCmbClass.SelectedIndex].strID);
            // The error shows only when no teachers came back at all.
            if (teacherList.Count == 0 && teacherList.nError != 0)
                ShowError(teacherList.nError.ToString());
            Fill(idCmbTeacher, teacherList, CDataProvider.strTeacherID);
        }

        private void idCmbTeacher_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            subjectList = idCmbTeacher.SelectedIndex < 0 ? new CSchoolCollection() : CDataProvider.GetSubjectList(teacherList[idCmbTeacher.SelectedIndex].strXML);
            Fill(idCmbSubject, subjectList, CDataProvider.strSubjectID);
        }

        private void idBtnLogin_Click(object sender, RoutedEventArgs e)
        {
            CommonData.CloseKeyboardWindow();
            string pswd = idPassword.Password;
            // All five boxes need a choice; the message closes itself after 10000 ms.
            if (new[] { idCmbSchool, idCmbGrade, idCmbClass, idCmbTeacher, idCmbSubject }.Any(c => c.SelectedIndex < 0))
            {
                AutoClosingMessageBox.Show(Properties.Resources.msgLoginUnselected, MessageBoxButton.OK, 10000);
                return;
            }
            if (string.IsNullOrEmpty(pswd))
            {
                AutoClosingMessageBox.Show(Properties.Resources.msgLoginNoPassword, MessageBoxButton.OK, 10000);
                return;
            }

            // Read on the UI thread before the task starts, so the continuation uses these
            // entries.
            CSchoolInfo school = schoolList[idCmbSchool.SelectedIndex];
            CSchoolInfo grade = gradeList[idCmbGrade.SelectedIndex];
            CSchoolInfo cls = classList[idCmbClass.SelectedIndex];
            CSchoolInfo teacher = teacherList[idCmbTeacher.SelectedIndex];
            CSchoolInfo subject = subjectList[idCmbSubject.SelectedIndex];

            // The sign-in loads the roster and textbooks off the UI thread; the form is disabled
            // under the ring until the answer is back.
            idPanel.IsEnabled = false;
            InteractWindow.showProgressRing(idMain);
            // The continuation runs on the UI thread through FromCurrentSynchronizationContext,
            // which the control updates and OnLoginEvent need.
            Task.Run(() => CDataProvider.Login(cls.strID, teacher.strID, subject.strID, pswd)).ContinueWith(t =>
            {
                InteractWindow.removeProgressRing(idMain);
                idPanel.IsEnabled = true;
                // On any other code the form stays open for another try.
                if (t.Result != WiDataCache.CErrorCode.NO_ERROR)
                {
                    ShowError(t.Result);
                    return;
                }

                // Uploads and file names read the codes and names.
                CDataProvider.strSchoolCode = school.strCode;
                CDataProvider.strGradeCode = grade.strCode;
                CDataProvider.strClassCode = cls.strCode;
                CDataProvider.strGrade = grade.strName;
                CDataProvider.strClass = cls.strName;
                CDataProvider.strTeacher = teacher.strName;
                CDataProvider.strSubject = subject.strName;
                // Receives the five chosen IDs and the password.
                CDataProvider.SaveDorvoRaXMLFile(school.strID, grade.strID, cls.strID, teacher.strID, subject.strID, pswd);
                CDataProvider.LoadTeacherInfo(teacher.strID);
                // Raised last, after the shared fields are set, so handlers can read them.
                OnLoginEvent(bRelogin ? 5 : 1);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A wrong password and an unknown account have their own message; any other code means
        /// the server gave no usable answer.
        /// </summary>
        private static void ShowError(string code)
        {
            string msg;
            // Matches against the error-code strings.
            switch (code)
            {
                case WiDataCache.CErrorCode.ERR_SERVER_PASSWORD:
                    msg = Properties.Resources.msgLoginPasswordError;
                    break;
                case WiDataCache.CErrorCode.ERR_SERVER_LOGIN_PARAM:
                    msg = Properties.Resources.msgLoginAccountError;
                    break;
                default:
                    msg = Properties.Resources.msgLoginNoAnswer;
                    break;
            }
            AutoClosingMessageBox.Show(msg, MessageBoxButton.OK, 10000);
        }

        private void idBtnServer_Click(object sender, RoutedEventArgs e)
        {
            CommonData.CloseKeyboardWindow();
            ServerSettingEvent?.Invoke(this, EventArgs.Empty);
        }

        private void idBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            CommonData.CloseKeyboardWindow();
            // Cancelling raises 3 on a repeat sign-in and 0 otherwise.
            OnLoginEvent(bRelogin ? 3 : 0);
        }

        private void idPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Shows the on-screen keyboard window; each button handler closes it through
            // CloseKeyboardWindow.
            CommonData.ShowAppWindow("IPTip_Main_Window", @"C:\Program Files\Common Files\Microsoft Shared\ink\TabTip.exe");
        }

        private void idPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Null args: idBtnLogin_Click never reads them.
            if (e.Key == Key.Return)
                idBtnLogin_Click(sender, null);
        }
    }
}
