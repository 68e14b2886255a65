/*
 * Runs a full-screen WPF overlay window that turns numeric commands from a separate control window
 * into overlay panels, sounds, screen captures and a login flow. Window_Loaded fixes the window
 * size and rotation, loads the XML data, then opens either the login panel or the control window
 * depending on CommonData.AppMode. Each panel is held in its own field, and a null field means the
 * panel is not shown. Opening a panel hides the control window, and closing it removes the panel
 * from idGrid, unsubscribes its handlers, clears the field and shows the control window again.
 * Screen captures run on a worker thread and finish on the dispatcher.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using LanvaTo.Classes;
using LanvaTo.Controls;
using LanvaTo.Controls.NineListView;
using LanvaTo.Controls.ScreenCapture;
using LanvaTo.Views.AppLogin;
using LanvaTo.Views.AppMenus;
using LanvaTo.Views.Countdown;
using LanvaTo.Views.Groups;
using LanvaTo.Views.Materials;
using LanvaTo.Views.Score;
using LanvaTo.Views.SelectStudent;
using LanvaTo.Views.SetRandom;
using LanvaTo.Views.TouchContainer;

namespace LanvaTo
{
    /// <summary>
    /// Interaction logic for InteractWindow.xaml
    /// </summary>
    public partial class InteractWindow : Window
    {
        /// <summary>
        /// Panel fields below stay null while their panel is absent from idGrid; each open path
        /// assigns the field and each close path resets it to null, and the On* methods test for
        /// null to decide between opening and closing.
        /// </summary>
        private Login login;
        private ServerSetting setServer;
        /// <summary>
        /// randSelection and countDown share the TouchContainer type but are built with different
        /// constructors, one from selection XML and one from a single count value.
        /// </summary>
        private Views.TouchContainer.TouchContainer randSelection;
        private Views.TouchContainer.TouchContainer countDown;
        private SetCountDown setCountDown;
        private ModifyStudentScore modifyStudentScore;
        private ModifyGroupScore modifyGroupScore;
        private SetGroup setGroup;
        private StudentScore studentScore;
        private StudentScoreDetails studentScoreDetail;
        private Material materials;
        private MaterialDetail materialDetail;
        private PublishSetting publishSetting;
        private SetRandom setRandom;
        /// <summary>
        /// Most recent screen capture; each new capture replaces it and disposes the previous
        /// bitmap, and the save code reads it on the dispatcher after the worker thread has set it.
        /// </summary>
        private System.Drawing.Bitmap screenSnapshot;
        /// <summary>
        /// True while a login panel opened by OnRelogin is active; setServer_CancelEvent passes it
        /// to the Login it recreates, and Login_LoginEvent resets it to false.
        /// </summary>
        private bool bReLog;
        /// <summary>
        /// Created once by ShowControlWindow and kept afterwards; later calls only show or hide its
        /// content.
        /// </summary>
        private ControlWindow controlwin;
        private AppAbout m_appAbout;
        /// <summary>
        /// Path of a recording handed in through OnSaveScreen; the recording save and upload
        /// methods read it later, and an empty or whitespace value makes SaveRec2Local return at
        /// once.
        /// </summary>
        private string strRecPath = "";

        /// <summary>
        /// Raised with null event arguments only when a login reports result 5, after the group
        /// collection and provider data have been reset.
        /// </summary>
        public event EventHandler regloginEvent;

        public InteractWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sizing comes first so the window covers the screen before any panel is added; the
            // DisplaySettingsChanged subscription repeats the sizing whenever the display changes.
            SetFullScreenMode();

            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            // The XML data is loaded before either branch, so the login and control windows start
            // with it in place.
            CDataProvider.LoadDorvoRaXMLFile();

            // AppMode 1 starts with server setup or login; any other mode goes straight to the
            // control window.
            if (CommonData.AppMode == 1)
            {
                InitialLogin();
            }
            else
            {
                ShowControlWindow();
            }
        }
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            SetFullScreenMode();
        }
        private void SetFullScreenMode()
        {
            // Uses the primary screen only; the window is pinned to its origin and sized to its
            // width and height.
            double width = SystemParameters.PrimaryScreenWidth;
            double height = SystemParameters.PrimaryScreenHeight;

            // A portrait screen turns the content 90 degrees: 1080 by 1920 gives width < height
            // and Angle 90, while 1920 by 1080 gives Angle 0.
            if (width < height)
            {
                id_windowRotate.Angle = 90;
            }
            else
            {
                id_windowRotate.Angle = 0;
            }

            this.WindowState = WindowState.Maximized;
            // Topmost keeps this overlay above other windows, including the owner.
            this.Topmost = true;

            this.Top = 0;
            this.Left = 0;
            this.Width = width;
            this.Height = height;
        }

        private void ShowControlWindow()
        {
            // The control window is owned by this window, so it stays above it; after the first
            // call only its content visibility is toggled.
            if (controlwin == null)
            {
                controlwin = new ControlWindow(CommonData.AppMode);
                controlwin.SendCommand += controlwin_SendCommand;
                controlwin.Owner = this;
                controlwin.Show();
            }
            else
            {
                controlwin.ShowWindowContent(true);
            }
        }
        void controlwin_SendCommand(object sender, CustomRoutedEventArgs<object> e)
        {
            ControlCommandValid(e.param, e.oldParam);
        }
        /// <summary>
        /// Does nothing if the control window has never been created.
        /// </summary>
        void  HideControlWindow()
        {
            if (controlwin != null)
            {
                controlwin.ShowWindowContent(false);
            }
        }
        private void ShowAppAboutWin()
        {
            // The about panel goes into idTopLayout, not idGrid, so ControlCommandHandler's
            // cleanup of idGrid panels leaves it alone.
            if (m_appAbout == null)
            {
                m_appAbout = new AppAbout();
                m_appAbout.CloseEvent += m_appAbout_CloseEvent;
            }
            // WPF throws when an element already in a panel is added again, so a repeat command
            // leaves the single instance in place.
            if (!idTopLayout.Children.Contains(m_appAbout))
            {
                idTopLayout.Children.Add(m_appAbout);
            }
        }

        void m_appAbout_CloseEvent(object sender, EventArgs e)
        {
            RemoveAppAboutWin();
        }

        /// <summary>
        /// The instance is discarded rather than kept, so the next ShowAppAboutWin creates a fresh
        /// one.
        /// </summary>
        private void RemoveAppAboutWin()
        {
            if (m_appAbout != null)
            {
                if (idTopLayout.Children.Contains(m_appAbout))
                {
                    idTopLayout.Children.Remove(m_appAbout);
                }
                m_appAbout.CloseEvent -= m_appAbout_CloseEvent;
                m_appAbout = null;
            }
        }

        private void ControlCommandValid(object newCom, object oldCom)
        {
            // The command number comes from StateExecute only for an unselected item with
            // GroupType 2, otherwise from Execute; int.Parse throws if the chosen string is not a
            // whole number.
            CDViewInfo _newCom = newCom as CDViewInfo;
            int nType = -1;
            if (_newCom.GroupType == 2 && !_newCom.IsSelect)
            {
                nType = int.Parse(_newCom.StateExecute);
            }
            else
            {
                nType = int.Parse(_newCom.Execute);
            }
            
            ControlCommandHandler(nType);
        }

        private void ControlCommandHandler(int nType)
        {
            // Commands 25 and 64 skip this cleanup so that OnRandom and OnCountDown can see their
            // own open panel and toggle it off; every other command first closes the count-down
            // setup panel and any random selection. A running count-down is not touched here.
            switch (nType)
            {
                case 25:
                case 64:
                    break;
                default:
                    if (setCountDown != null)
                    {
                        idGrid.Children.Remove(setCountDown);
                        setCountDown.SetCompleted -= setCountDown_SetCompleted;
                        setCountDown.Cancel -= setCountDown_Cancel;
                        setCountDown = null;
                    }
                    if (randSelection != null)
                    {
                        randSelection.Stop();
                        idGrid.Children.Remove(randSelection);
                        randSelection = null;
                    }
                    break;
            }

            // Numbers with no case, and those in the empty group below, only get the cleanup
            // above.
            switch (nType)
            {
                case 8:
                    this.OnMaterials();
                    break;

                case 13:
                    this.OnEncourage(0);
                    break;
                case 14:
                    this.OnEncourage(1);
                    break;
                case 15:
                    this.OnEncourage(2);
                    break;
                case 16:
                    this.OnSaveScreen(1, "");
                    break;
                case 25:
                    this.OnRandom();
                    break;
                case 28:
                    this.OnStudentScore();
                    break;
                case 9:
                case 10:
                case 11:
                case 12:
                case 57:
                case 58:
                case 59:
                case 60:
                case 61:
                case 63:
                    break;
                case 47:
                    this.OnQuitCommand();
                    break;
                case 56:
                    this.OnStartProjector();
                    break;
                case 38:
                    this.ShowAppAboutWin();
                    break;
                case 39:
                    this.OnRelogin();
                    break;
                case 64:
                    this.OnCountDown();
                    break;
                case 62:
                    this.OnAddScoreByStudent();
                    break;
                case 65:
                    this.OnAddScoreByGroup();
                    break;
                case 66:
                case 67:
                case 68:
                    this.OnSetGroup(nType);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Closes the owner window rather than this one.
        /// </summary>
        private void OnQuitCommand()
        {
            this.Owner.Close();
        }
        private void OnEncourage(int type)
        {
            CSoundPlayer.PlayCountAudio(type);
        }
        private void OnStartProjector()
        {
            (this.Owner as MainWindow).ShowPhotogram();
        }
        private void OnRelogin()
        {
            // Each call adds a new Login panel to idGrid; bReLog is set before construction so the
            // panel is built in relogin mode.
            HideControlWindow();

            bReLog = true;
            login = new Login(CDataProvider.strServer, bReLog);
            login.LoginEvent += Login_LoginEvent;
            login.ServerSettingEvent += Login_ServerSettingEvent;
            idGrid.Children.Add(login);
        }

        private void OnRandom()
        {
            // In AppMode 0 the random value is first chosen in a SetRandom panel, and the
            // selection appears only once that panel completes; in other modes the selection is
            // toggled directly.
            if (CommonData.AppMode == 0) //login is not needed.
            {
                if (randSelection != null)
                {
                    randSelection.Stop();
                    idGrid.Children.Remove(randSelection);
                    randSelection = null;
                }
                if (countDown != null)
                {
                    countDown.Stop();
                    idGrid.Children.Remove(countDown);
                    countDown.TimeUpEvent -= countDown_TimeUpEvent;
                    countDown = null;
                }
                // The SetRandom panel opens only while no count-down setup panel exists.
                if (setCountDown == null)
                {
                    HideControlWindow();
                    setRandom = new SetRandom(CommonData.randomVal);
                    setRandom.SetRandomCompleted += setRandom_SetRandomCompleted;
                    setRandom.Cancel += setRandom_Cancel;
                    idGrid.Children.Add(setRandom);
                }
            }
            else
            {
                if (countDown != null)
                {
                    countDown.Stop();
                    idGrid.Children.Remove(countDown);
                    countDown.TimeUpEvent -= countDown_TimeUpEvent;
                    countDown = null;
                }
                // Because command 25 bypasses the shared cleanup, a second 25 lands here with
                // randSelection set and closes it.
                if (randSelection == null)
                {
                    string strRand = CDataProvider.GenerateRandomSelectionXML();
                    randSelection = new Views.TouchContainer.TouchContainer(CommonData.AppMode, strRand);
                    idGrid.Children.Add(randSelection);

                }
                else
                {
                    randSelection.Stop();
                    idGrid.Children.Remove(randSelection);
                    randSelection = null;
                }
            }
        }
        void setRandom_Cancel(object sender, RoutedEventArgs e)
        {
            setRandom.SetRandomCompleted -= setRandom_SetRandomCompleted;
            setRandom.Cancel -= setRandom_Cancel;
            idGrid.Children.Remove(setRandom);
            setRandom = null;

            ShowControlWindow();
        }
        /// <summary>
        /// The panel is removed in every case, but a new selection is built only when none is
        /// showing.
        /// </summary>
        void setRandom_SetRandomCompleted(object sender, CustomRoutedEventArgs<int> e)
        {
            setRandom.SetRandomCompleted -= setRandom_SetRandomCompleted;
            setRandom.Cancel -= setRandom_Cancel;
            idGrid.Children.Remove(setRandom);
            setRandom = null;
            if (randSelection == null)
            {
                ShowControlWindow();
                // The chosen value is stored in CommonData before the XML is built from it, and
                // SaveDorvoRaXMLFile then writes the data out after the selection is shown.
                CommonData.randomVal = e.param;
                string strRand = CDataProvider.GenerateRandomSelectionXMLForEmark(CommonData.randomVal);
                randSelection = new Views.TouchContainer.TouchContainer(CommonData.AppMode, strRand);
                idGrid.Children.Add(randSelection);
                CDataProvider.SaveDorvoRaXMLFile();
            }
        }
        private void OnCountDown()
        {
            // A count-down command always clears a random selection first, since command 64 skips
            // the shared cleanup.
            if (randSelection != null)
            {
                randSelection.Stop();
                idGrid.Children.Remove(randSelection);
                randSelection = null;
            }
            // A running count-down is stopped and the method returns, so command 64 acts as a stop
            // button while a count-down runs.
            if (countDown != null)
            {
                countDown.Stop();
                idGrid.Children.Remove(countDown);
                countDown.TimeUpEvent -= countDown_TimeUpEvent;
                countDown = null;
                return;
            }
            // With nothing running, command 64 toggles the setup panel, seeded from CommonData's
            // stored value and its minimum and maximum.
            if (setCountDown == null)
            {
                HideControlWindow();
                setCountDown = new SetCountDown(CommonData.countDownVal, CommonData.countDownMin, CommonData.countDownMax);
                setCountDown.SetCompleted += setCountDown_SetCompleted;
                setCountDown.Cancel += setCountDown_Cancel;
                idGrid.Children.Add(setCountDown);
            }
            else
            {
                idGrid.Children.Remove(setCountDown);
                setCountDown.SetCompleted -= setCountDown_SetCompleted;
                setCountDown.Cancel -= setCountDown_Cancel;
                setCountDown = null;    
            }
        }
        void setCountDown_Cancel(object sender, RoutedEventArgs e)
        {
            // The control window is shown before the panel is removed; both handlers below restore
            // it.
            ShowControlWindow();

            idGrid.Children.Remove(setCountDown);
            setCountDown.SetCompleted -= setCountDown_SetCompleted;
            setCountDown.Cancel -= setCountDown_Cancel;
            setCountDown = null;
        }
        void setCountDown_SetCompleted(object sender, CustomRoutedEventArgs<int> e)
        {
            ShowControlWindow();
            int val = e.param;
            // Only when no count-down is running is the setup panel removed and a count-down built
            // from the chosen value; otherwise the panel stays in idGrid.
            if (countDown == null)
            {
                idGrid.Children.Remove(setCountDown);
                setCountDown.SetCompleted -= setCountDown_SetCompleted;
                setCountDown.Cancel -= setCountDown_Cancel;
                setCountDown = null;
                countDown = new Views.TouchContainer.TouchContainer(val);
                countDown.TimeUpEvent += countDown_TimeUpEvent;
                idGrid.Children.Add(countDown);
            }
        }

        /// <summary>
        /// The finished count-down is stopped, removed and unsubscribed, so the next command 64
        /// opens the setup panel again.
        /// </summary>
        void countDown_TimeUpEvent(object sender, EventArgs e)
        {
            countDown.Stop();
            idGrid.Children.Remove(countDown);
            countDown.TimeUpEvent -= countDown_TimeUpEvent;
            countDown = null;
        }

        private void OnStudentScore()
        {
            HideControlWindow();
            // A second command 28 while the list is open removes it; the control window is hidden
            // in both branches.
            if (studentScore == null)
            {
                studentScore = new StudentScore();
                studentScore.CloseEvent += studentScore_CloseEvent;
                studentScore.SelectStudentEvent += studentScore_SelectStudentEvent;
                idGrid.Children.Add(studentScore);
            }
            else
            {
                idGrid.Children.Remove(studentScore);
                studentScore.CloseEvent -= studentScore_CloseEvent;
                studentScore.SelectStudentEvent -= studentScore_SelectStudentEvent;
                studentScore = null;
            }
        }

        void studentScore_SelectStudentEvent(object sender, CustomRoutedEventArgs<CStudentInfo> e)
        {
            CStudentInfo student = e.param;
            // The detail panel is added on top of the score list, which stays in idGrid
            // underneath.
            studentScoreDetail = new StudentScoreDetails(student);
            studentScoreDetail.CloseEvent += studentScoreDetail_CloseEvent;
            idGrid.Children.Add(studentScoreDetail);
        }

        void studentScoreDetail_CloseEvent(object sender, EventArgs e)
        {
            // Closing the detail returns to the list, so the control window stays hidden.
            idGrid.Children.Remove(studentScoreDetail);
            studentScoreDetail.CloseEvent -= studentScoreDetail_CloseEvent;
            studentScoreDetail = null;
        }

        void studentScore_CloseEvent(object sender, EventArgs e)
        {
            ShowControlWindow();
            idGrid.Children.Remove(studentScore);
            studentScore.CloseEvent -= studentScore_CloseEvent;
            studentScore.SelectStudentEvent -= studentScore_SelectStudentEvent;
            studentScore = null;
        }
        private void OnAddScoreByStudent()
        {
            HideControlWindow();
            // Command 62 toggles the student score editor the same way command 28 toggles the
            // score list.
            if (modifyStudentScore == null)
            {
                modifyStudentScore = new ModifyStudentScore();
                modifyStudentScore.CloseEvent += modifyStudentScore_CloseEvent;
                idGrid.Children.Add(modifyStudentScore);
            }
            else
            {
                idGrid.Children.Remove(modifyStudentScore);
                modifyStudentScore.CloseEvent -= modifyStudentScore_CloseEvent;
                modifyStudentScore = null;
            }
        }
        void modifyStudentScore_CloseEvent(object sender, EventArgs e)
        {
            ShowControlWindow();
            idGrid.Children.Remove(modifyStudentScore);
            modifyStudentScore.CloseEvent -= modifyStudentScore_CloseEvent;
            modifyStudentScore = null;
        }
        private void OnSetGroup(int nType)
        {
            HideControlWindow();
            // INTERACT remains only for a value other than 66, 67 or 68; ControlCommandHandler
            // calls this with those three alone.
            int nsetType = (int)ModifyAuthority.INTERACT;
            if (nType == 66)
            {
                nsetType = (int)ModifyAuthority.STUDENT;
            }
            else if (nType == 67)
            {
                nsetType = (int)ModifyAuthority.BOY;
            }
            else if (nType == 68)
            {
                nsetType = (int)ModifyAuthority.GIRL;
            }
            // The mode counts only when the panel is created; if a group panel is already open,
            // any of 66 to 68 closes it.
            if (setGroup == null)
            {
                setGroup = new SetGroup(nsetType);
                setGroup.CloseEvent += setGroup_CloseEvent;
                idGrid.Children.Add(setGroup);
            }
            else
            {
                idGrid.Children.Remove(setGroup);
                setGroup.CloseEvent -= setGroup_CloseEvent;
                setGroup = null;
            }
        }

        void setGroup_CloseEvent(object sender, EventArgs e)
        {
            ShowControlWindow();
            idGrid.Children.Remove(setGroup);
            setGroup.CloseEvent -= setGroup_CloseEvent;
            setGroup = null;
        }

        private void OnMaterials()
        {
            HideControlWindow();
            // Command 8 toggles the material list; materials and materialDetail form a two-level
            // stack in idGrid.
            if (materials == null)
            {
                materials = new Material();
                materials.CloseEvent += materials_CloseEvent;
                materials.SelectMaterialEvent += materials_SelectMaterialEvent;
                idGrid.Children.Add(materials);
            }
            else
            {
                idGrid.Children.Remove(materials);
                materials.CloseEvent -= materials_CloseEvent;
                materials.SelectMaterialEvent -= materials_SelectMaterialEvent;
                materials = null;
            }
        }
        void materials_SelectMaterialEvent(object sender, CustomRoutedEventArgs<CMaterialInfo> e)
        {
            CMaterialInfo mats = e.param;
            // Selecting a material while a detail panel is open removes that panel instead of
            // opening another.
            if (materialDetail == null)
            {
                materialDetail = new MaterialDetail(mats);
                materialDetail.CloseEvent += materialDetail_CloseEvent;
                materialDetail.SelectMaterialEvent += materialDetail_SelectMaterialEvent;
                idGrid.Children.Add(materialDetail);
            }
            else
            {
                idGrid.Children.Remove(materialDetail);
                materialDetail.CloseEvent -= materialDetail_CloseEvent;
                materialDetail.SelectMaterialEvent -= materialDetail_SelectMaterialEvent;
                materialDetail = null;
            }
        }

        /// <summary>
        /// A selection made inside the detail closes both levels and brings back the control
        /// window.
        /// </summary>
        void materialDetail_SelectMaterialEvent(object sender, EventArgs e)
        {
            ShowControlWindow();
            idGrid.Children.Remove(materialDetail);
            materialDetail.CloseEvent -= materialDetail_CloseEvent;
            materialDetail.SelectMaterialEvent -= materialDetail_SelectMaterialEvent;
            materialDetail = null;
            idGrid.Children.Remove(materials);
            materials.CloseEvent -= materials_CloseEvent;
            materials.SelectMaterialEvent -= materials_SelectMaterialEvent;
            materials = null;
        }

        /// <summary>
        /// Closing only the detail leaves the material list open, so the control window stays
        /// hidden.
        /// </summary>
        void materialDetail_CloseEvent(object sender, EventArgs e)
        {
            idGrid.Children.Remove(materialDetail);
            materialDetail.CloseEvent -= materialDetail_CloseEvent;
            materialDetail.SelectMaterialEvent -= materialDetail_SelectMaterialEvent;
            materialDetail = null;
        }

        void materials_CloseEvent(object sender, EventArgs e)
        {
            ShowControlWindow();
            idGrid.Children.Remove(materials);
            materials.CloseEvent -= materials_CloseEvent;
            materials.SelectMaterialEvent -= materials_SelectMaterialEvent;
            materials = null;
        }
        public void OnSaveScreen(int type, string path)
        {
            // The path is stored for every call, including screen captures, where it is not used.
            strRecPath = path;
            // In AppMode 1 a PublishSetting panel lets the user pick local save or upload; in
            // other modes the save is local right away. Type 1 saves a screen capture, any other
            // type saves the recording at strRecPath.
            if (CommonData.AppMode == 1)
            {
                HideControlWindow();
                publishSetting = new PublishSetting(type);
                publishSetting.save2LocalEvent += publishSetting_save2LocalEvent;
                publishSetting.save2UploadEvent += publishSetting_save2UploadEvent;
                idGrid.Children.Add(publishSetting);
            }
            else
            {
                if (type == 1)
                {
                    SaveScreen2Local();
                }
                else
                {
                    SaveRec2Local();
                }
            }
        }

        void publishSetting_save2UploadEvent(object sender, CustomRoutedEventArgs<int> e)
        {
            // The type carried by the event chooses the action, not the type given to
            // OnSaveScreen.
            int type = e.param;
            if (type == 1)
            {
                SaveScreen2Upload();
            }
            else
            {
                SaveRec2Upload();
            }

            // The panel is removed as soon as the action starts; for a screen capture that falls
            // inside the worker thread's 300 ms pause.
            publishSetting.save2LocalEvent -= publishSetting_save2LocalEvent;
            publishSetting.save2UploadEvent -= publishSetting_save2UploadEvent;
            idGrid.Children.Remove(publishSetting);
            publishSetting = null;
        }

        void publishSetting_save2LocalEvent(object sender, CustomRoutedEventArgs<int> e)
        {
            int type = e.param;
            if (type == 1)
            {
                SaveScreen2Local();
            }
            else
            {
                SaveRec2Local();
            }

            publishSetting.save2LocalEvent -= publishSetting_save2LocalEvent;
            publishSetting.save2UploadEvent -= publishSetting_save2UploadEvent;
            idGrid.Children.Remove(publishSetting);
            publishSetting = null;
        }
        private void SaveScreen2Upload()
        {
            // HideWindowTools is called on the owner, which must be a MainWindow; the dispatcher
            // callback turns the tools back on after saving.
            MainWindow main = this.Owner as MainWindow;
            main.HideWindowTools(true);

            Thread th = new Thread(new ThreadStart(
                () =>
                {
                    // The pause runs off the UI thread, so the dispatcher stays free to process
                    // the HideWindowTools(true) change before the capture is taken.
                    Thread.Sleep(300);
                    // The old bitmap is disposed only after the field already points at the new
                    // capture, so no reader sees a disposed bitmap through the field.
                    System.Drawing.Bitmap oldSnapshot = screenSnapshot;
                    screenSnapshot = HelperMethods.GetScreenSnapshot();
                    if (oldSnapshot != null) oldSnapshot.Dispose();
                    // GDI+ saving, the upload call and the window changes run on the dispatcher,
                    // which also reads screenSnapshot after the worker thread has written it.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string filePath = CommonData.GetSaveDataDirectory();
                        // The name is the date and time to the minute plus .jpg, so two captures
                        // within the same minute get the same path.
                        string strSaveName = filePath + "\\" + string.Format("{0:yyyyMMddHHmm}", DateTime.Now) + ".jpg";
                        screenSnapshot.Save(strSaveName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        // The second argument marks the file kind: 1 here for a capture, 2 in
                        // SaveRec2Upload for a recording.
                        CDataProvider.SaveToUpload(strSaveName, 1);

                        ShowControlWindow();

                        main.HideWindowTools(false);

                    }), null);
                }
            ));
            th.Start();
        }

        private void SaveRec2Upload()
        {
            // Uploads the existing recording file directly, with no capture or dialog.
            CDataProvider.SaveToUpload(strRecPath, 2);

            ShowControlWindow();
            MainWindow main = this.Owner as MainWindow;
            main.HideWindowTools(false);
        }

        private void SaveRec2Local()
        {
            // The window tools are not hidden here, yet every exit path below calls
            // HideWindowTools(false).
            HideControlWindow();
            MainWindow main = this.Owner as MainWindow;

            if (string.IsNullOrWhiteSpace(strRecPath))
            {
                ShowControlWindow();
                main.HideWindowTools(false);
                return;
            }

            // bShowKeyboard stays true until the dialog closes, and every path below closes the
            // keyboard window and clears the flag.
            CommonData.bShowKeyboard = true;
            CommonData.ShowAppWindow("IPTip_Main_Window", "C:\\Program Files\\Common Files\\Microsoft Shared\\ink\\TabTip.exe");
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.Filter = "MP4 Files (*.mp4)|*.mp4";
            saveDlg.DefaultExt = ".mp4";
            // OverwritePrompt asks the user before an existing file is replaced, which matches the
            // overwrite flag passed to File.Copy.
            saveDlg.OverwritePrompt = true;
            // The default name is the subject followed by the date and time to the minute, with
            // .mp4 added through DefaultExt.
            saveDlg.FileName = CDataProvider.strSubject + string.Format("{0:yyyyMMddHHmm}", DateTime.Now);

            if (saveDlg.ShowDialog(this) == true)
            {
                // The copy runs on a worker thread so a large recording does not block the UI; any
                // exception is captured and reported on the dispatcher instead of being thrown on
                // the worker thread.
                ThreadStart copyRecording = new ThreadStart(
                    () =>
                    {
                        Exception copyError = null;
                        try
                        {
                            File.Copy(strRecPath, saveDlg.FileName, true);
                        }
                        catch (Exception ex)
                        {
                            copyError = ex;
                        }
                        // Deleting the source, closing the keyboard and restoring the windows all
                        // happen on the dispatcher once the copy attempt has finished.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // A failed copy shows its error in place of the saved message.
                            string strMsg = copyError != null ? copyError.Message : string.Format(LanvaTo.Properties.Resources.strSaveScreen, saveDlg.FileName);
                            AutoClosingMessageBox.Show(strMsg, MessageBoxButton.OK, 10000);

                            // The recording is deleted only after the copy has returned. If
                            // File.Copy failed, the source is kept.
                            if (copyError == null)
                                File.Delete(strRecPath);

                            CommonData.CloseKeyboardWindow();
                            CommonData.bShowKeyboard = false;

                            ShowControlWindow();
                            main.HideWindowTools(false);
                        }), null);
                    }
                );

                Thread th = new Thread(copyRecording);
                th.Start();
            }
            else
            {
                // When the dialog is dismissed, the recording file is left where it is.
                CommonData.CloseKeyboardWindow();
                CommonData.bShowKeyboard = false;

                ShowControlWindow();
                main.HideWindowTools(false);
            }
        }
        private void SaveScreen2Local()
        {
            // The control window is hidden and the tools are turned off before the worker thread
            // starts, so neither shows in the capture.
            HideControlWindow();
            MainWindow main = this.Owner as MainWindow;
            main.HideWindowTools(true);

            Thread th = new Thread(new ThreadStart(
                () =>
                {
                    Thread.Sleep(300);
                    System.Drawing.Bitmap oldSnapshot = screenSnapshot;
                    screenSnapshot = HelperMethods.GetScreenSnapshot();
                    if (oldSnapshot != null) oldSnapshot.Dispose();

                    // The save dialog can open only after the capture exists, so it is created
                    // inside the dispatcher callback rather than before the thread starts.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            CommonData.bShowKeyboard = true;
                            CommonData.ShowAppWindow("IPTip_Main_Window", "C:\\Program Files\\Common Files\\Microsoft Shared\\ink\\TabTip.exe");

                            SaveFileDialog saveDlg = new SaveFileDialog();
                            // Only the JPEG encoder is used, whatever extension the user types.
                            saveDlg.Filter = "JPEG Files (*.jpg;*.jpeg)|*.jpg;*.jpeg";
                            saveDlg.DefaultExt = ".jpg";
                            saveDlg.OverwritePrompt = true;
                            saveDlg.FileName = CDataProvider.strSubject + string.Format("{0:yyyyMMddHHmm}", DateTime.Now);

                            if (saveDlg.ShowDialog(this) == true)
                            {
                                // The stream from OpenFile is disposed by the using block, so the
                                // JPEG is flushed before the confirmation is shown. A file that
                                // cannot be written shows its error instead.
                                try
                                {
                                    using (Stream imgFileStream = saveDlg.OpenFile())
                                    {
                                        // The keyboard window is closed before the JPEG is
                                        // written, both on success and in the catch path.
                                        CommonData.CloseKeyboardWindow();
                                        screenSnapshot.Save(imgFileStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                        string strMsg = string.Format(LanvaTo.Properties.Resources.strSaveScreen, saveDlg.FileName);
                                        AutoClosingMessageBox.Show(strMsg, MessageBoxButton.OK, 10000);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    CommonData.CloseKeyboardWindow();
                                    AutoClosingMessageBox.Show(ex.Message, MessageBoxButton.OK, 10000);
                                }
                            }
                            else
                            {
                                CommonData.CloseKeyboardWindow();
                            }

                            // Runs after either dialog result, so the keyboard flag is cleared and
                            // the control window and tools come back in every case.
                            CommonData.bShowKeyboard = false;
                            ShowControlWindow();
                            main.HideWindowTools(false);
                        }), null);
                }
            ));
            th.Start();
        }
        private void OnAddScoreByGroup()
        {
            // The check comes before HideControlWindow, so the control window stays visible while
            // the message box shows.
            if (CDataProvider.groupCollection.Count == 0) //set group first!
            {
                AutoClosingMessageBox.Show(LanvaTo.Properties.Resources.errNoGroup, MessageBoxButton.OK, 10000);
                return;
            }
            HideControlWindow();
 
            // Command 65 toggles the group score editor once groups exist.
            if (modifyGroupScore == null)
            {
                modifyGroupScore = new ModifyGroupScore();
                modifyGroupScore.CloseEvent += modifyGroupScore_CloseEvent;
                idGrid.Children.Add(modifyGroupScore);
            }
            else
            {
                idGrid.Children.Remove(modifyGroupScore);
                modifyGroupScore.CloseEvent -= modifyGroupScore_CloseEvent;
                modifyGroupScore = null;
            }
        }
        void modifyGroupScore_CloseEvent(object sender, EventArgs e)
        {
            ShowControlWindow();
            idGrid.Children.Remove(modifyGroupScore);
            modifyGroupScore.CloseEvent -= modifyGroupScore_CloseEvent;
            modifyGroupScore = null;
        }

        /// <summary>
        /// Static, so one ring is shared by all callers and every grid; showProgressRing creates it
        /// on demand and adds it to the given grid unless already there.
        /// </summary>
        public static CProgressRing progressRing = null;
        public static void showProgressRing(Grid parent)
        {
            // Any exception from creating or adding the ring is caught and ignored.
            try
            {
                if (progressRing == null)
                {
                    progressRing = new CProgressRing();
                }
                if (!parent.Children.Contains(progressRing))
                {
                    parent.Children.Add(progressRing);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// After removal the shared instance is discarded, so the next showProgressRing builds a
        /// new ring; it is also discarded when it sits in a different grid from the one passed in.
        /// </summary>
        public static void removeProgressRing(Grid parent)
        {
            try
            {
                if (progressRing != null)
                {
                    if (parent.Children.Contains(progressRing))
                    {
                        parent.Children.Remove(progressRing);
                    }
                    progressRing = null;
                }
            }
            catch (Exception)
            {

            }
        }

        private void Login_LoginEvent(object sender, CustomRoutedEventArgs<int> e)
        {
            // bReLog is cleared on every result, before the result is examined.
            bReLog = false;
            int result = e.param;
            // Result 0 asks for confirmation; OK clears bShowAlert and closes the owner, while
            // Cancel leaves the login panel in place.
            if (result == 0)
            {
                MessageBoxResult bResult = MessageBox.Show(this, LanvaTo.Properties.Resources.strQuitMsg, CommonData.msgTitle, MessageBoxButton.OKCancel);
                if (bResult == MessageBoxResult.OK)
                {
                    CommonData.bShowAlert = false;
                    this.Owner.Close();
                }
            }
            else if (result == 3)
            {
                ShowControlWindow();
                idGrid.Children.Remove(login);
                login.LoginEvent -= Login_LoginEvent;
                login.ServerSettingEvent -= Login_ServerSettingEvent;
                login = null;
            }
            else
            {
                // Result 5 also clears the groups, resets provider data and raises regloginEvent
                // before the common path; every other value goes straight to the common path,
                // which ends by fetching the student list.
                if (result == 5)
                {
                    CDataProvider.groupCollection.Clear();
                    CDataProvider.ResetData();
                    if (regloginEvent != null)
                    {
                        regloginEvent(this, null);
                    }   
                }
                ShowControlWindow();
                idGrid.Children.Remove(login);
                login.LoginEvent -= Login_LoginEvent;
                login.ServerSettingEvent -= Login_ServerSettingEvent;
                login = null;
                CDataProvider.GetStudentList();
            }
        }
        void Login_ServerSettingEvent(object sender, EventArgs e)
        {
            // The login panel is discarded entirely; setServer_CancelEvent builds a new one from
            // the current server address and bReLog.
            idGrid.Children.Remove(login);
            login.LoginEvent -= Login_LoginEvent;
            login.ServerSettingEvent -= Login_ServerSettingEvent;
            login = null;

            setServer = new ServerSetting(CDataProvider.strServer);
            setServer.SetServerOKEvent += setServer_SetServerOKEvent;
            setServer.CancelEvent += setServer_CancelEvent;
            idGrid.Children.Add(setServer);
        }

        void setServer_CancelEvent(object sender, EventArgs e)
        {
            idGrid.Children.Remove(setServer);
            setServer.SetServerOKEvent -= setServer_SetServerOKEvent;
            setServer.CancelEvent -= setServer_CancelEvent;
            // A new Login replaces the server panel on both OK and cancel, carrying the relogin
            // flag saved from OnRelogin.
            login = new Login(CDataProvider.strServer, bReLog);
            login.LoginEvent += Login_LoginEvent;
            login.ServerSettingEvent += Login_ServerSettingEvent;
            idGrid.Children.Add(login);
        }

        void setServer_SetServerOKEvent(object sender, CustomRoutedEventArgs<string> e)
        {
            // The address is stored before the cancel path runs, so the new Login panel is created
            // with the updated server.
            CDataProvider.strServer = e.param;
            this.setServer_CancelEvent(null, null);
        }
        private void InitialLogin()
        {
            // With no server address, or only whitespace, setup comes first, and either of its
            // outcomes then leads to the login panel; otherwise login opens directly in
            // non-relogin mode.
            if (string.IsNullOrWhiteSpace(CDataProvider.strServer))
            {
                setServer = new ServerSetting(CDataProvider.strServer);
                setServer.SetServerOKEvent += setServer_SetServerOKEvent;
                setServer.CancelEvent += setServer_CancelEvent;
                idGrid.Children.Add(setServer);
            }
            else
            {
                login = new Login(CDataProvider.strServer, false);
                login.LoginEvent += Login_LoginEvent;
                login.ServerSettingEvent += Login_ServerSettingEvent;
                idGrid.Children.Add(login);
            }
        }

        void idServerSetting_SetServerOKEvent(object sender, CustomRoutedEventArgs<string> e)
        {
            
        }
        void idServerSetting_CancelEvent(object sender, EventArgs e)
        {
            
        }
    }
}
