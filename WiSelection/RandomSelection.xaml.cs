/*
 * Drives a spinning random-pick display. A BackgroundWorker loop acts as a timer: it sleeps speed
 * milliseconds and then raises isRendering. The WPF CompositionTarget.Rendering handler consumes
 * that flag on the UI thread and shows the next entry from a shuffled index list. While spinning,
 * CheckSpeed wanders the delay between bounds; after a stop request each tick lengthens it until
 * it passes stopspeed, and SuspendBackgroundWorker then ends the run on the entry shown. Data
 * arrives as an XML string through SetRandomDataSource, and mouse, stylus and touch taps toggle
 * between starting and stopping.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Xml.Linq;

namespace WiSelection
{
    /// <summary>
    /// RandomSelection.xaml 的交互逻辑
    /// </summary>
    public partial class RandomSelection : UserControl
    {
        /// <summary>
        /// Created on the first SetRandomDataSource call; most methods here assume it is non-null.
        /// </summary>
        private CRandomDataCollection dataSource;
        /// <summary>
        /// Its loop only paces the animation and ends when isDoWork turns false.
        /// </summary>
        private BackgroundWorker bw;
        /// <summary>
        /// Permutation of positions into dataSource; its length must match dataSource.length,
        /// because the render handler indexes it with the cursor index.
        /// </summary>
        private List<int> randomIndexList = new List<int>();
        private bool isSimple;
        /// <summary>
        /// isRunning gates ticks and advances; isReadyStop is true while stopped or slowing down;
        /// isDoWork keeps the worker loop alive.
        /// </summary>
        private bool isRunning = false;
        private bool isReadyStop = true;
        private bool isDoWork = true;
        /// <summary>
        /// Delay in milliseconds between ticks, so a smaller value spins faster.
        /// </summary>
        private int speed = 260;
        /// <summary>
        /// Cursor into randomIndexList; it wraps to 0 after the last position and is kept across
        /// runs.
        /// </summary>
        private int index;
        /// <summary>
        /// Set by the worker on each tick and cleared by the render handler, so several ticks
        /// between frames collapse into one step.
        /// </summary>
        private bool isRendering = false;
        /// <summary>
        /// maxspeed is the smallest delay (fastest spin) and minspeed the largest; CheckSpeed
        /// clamps the delay to this range and draws its targets from it.
        /// </summary>
        private int maxspeed = 10;
        private int minspeed = 160;
        private int speedstep = 10;
        private int stopspeed = 300;
        private int stopstep = 1;
        /// <summary>
        /// 1 means the delay shrinks toward speedrefer, and any other value means it grows toward
        /// it; speedrefer is the current target delay.
        /// </summary>
        private int speedtype = 1;
        private int speedrefer = 12;
        /// <summary>
        /// isTouch stays true only while a single touch that began on touchObject remains within
        /// MouseHoldRadius of pressPos.
        /// </summary>
        private bool isTouch = false;
        private Point pressPos;
        private int MouseHoldRadius = 10;
        private object touchObject = null;

        /// <summary>
        /// Each new sound disposes the previous player, so at most one plays.
        /// </summary>
        private SoundPlayer audioPlayer = null;
        /// <summary>
        /// Position captured on press and compared on release to decide whether the press counts as
        /// a click.
        /// </summary>
        private Point targetPoint;
        private FrameworkElement targetElement;
        private bool isClick;

        public RandomSelection(int speed = 20, bool simple = true)
        {
            InitializeComponent();
            this.speed = speed;
            isSimple = simple;

            SetUIDefaultShow();
            InitializeImage();
        }

        public void Release()
        {
            isDoWork = false;
            // Blocks the caller for one delay period, so a worker sleeping inside its loop can
            // wake, see isDoWork false and exit.
            Thread.Sleep(speed);
            isRendering = false;
            isRunning = false;
            // CompositionTarget.Rendering is a static event, so this handler stays attached until
            // it is removed here.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            // CancelAsync only sets CancellationPending; bw_DoWork never reads it, so the loop
            // actually ends through isDoWork.
            if (!bw.CancellationPending)
            {
                bw.CancelAsync();
            }
            bw.DoWork -= bw_DoWork;
            bw.RunWorkerCompleted -= bw_RunWorkerCompleted;
            ReleaseAudioPlayer();
        }

        /// <summary>
        /// 初始化随机数据列表.
        /// </summary>
        /// <param name="length">数据对象长度.</param>
        private void InitalizeRandomList(int length)
        {
            // Builds the identity order 0..length-1, which setRandomOrder then permutes in place
            // on each start.
            randomIndexList.Clear();
            for (int i = 0; i < length; i++)
            {
                randomIndexList.Add(i);
            }
        }

        private void InitializeImage()
        {
            // Fires once per frame on the UI thread; the handler does nothing unless the worker
            // has raised isRendering.
            CompositionTarget.Rendering += CompositionTarget_Rendering;

            bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += bw_DoWork;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;

            speed = 20;
            // The first CheckSpeed call compares the delay with this target, which is drawn from
            // [10, 160), under speedtype 1 (shrinking).
            speedrefer = GetRandomNumber(maxspeed, minspeed);
            speedtype = 1;
        }

        /// <summary>
        /// Raised once the DoWork loop returns after isDoWork turns false, so sound type 1 marks
        /// the end of a run.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PlayRandomSelectionAudio(1);
        }

        /// <summary>
        /// Each call seeds a new Random from FunUtility.GetRandomSeed(); the upper bound is
        /// exclusive, so GetRandomNumber(0, 2) yields 0 or 1.
        /// </summary>
        private int GetRandomNumber(int min, int max)
        {
            Random random = new Random(FunUtility.GetRandomSeed());
            return random.Next(min, max);
        }


        /// <summary>
        /// While running, raises isRendering every speed milliseconds for the render handler; while
        /// not running it keeps looping without sleeping until isDoWork turns false.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            while (isDoWork)
            {
                if (isRunning)
                {
                    this.isRendering = true;
                    Thread.Sleep(speed);
                }
            }
        }

        /// <summary>
        /// Moves the delay by speedstep toward the target, then draws a new target and direction.
        /// Example with speedtype 1, speed 40, speedrefer 25: the delay goes 30, then 20, and
        /// because 20 is not above 25 a new target is drawn. With speedtype 0 going from 10 toward
        /// 45, the delay goes 20, 30, 40, 50, overshooting by less than speedstep.
        /// </summary>
        private void CheckSpeed()
        {
            if (speedtype == 1)
            {
                if (speed > speedrefer)
                {
                    speed = speed - speedstep;
                    if (speed < maxspeed)
                    {
                        speed = maxspeed;
                        return;
                    }
                }
                else
                {
                    speedrefer = GetRandomNumber(maxspeed, minspeed);
                    // The new direction is drawn independently, so the same direction may repeat
                    // with a fresh target.
                    speedtype = GetRandomNumber(0, 2);
                    return;
                }
            }
            else
            {
                if (speed < speedrefer)
                {
                    speed = speed + speedstep;
                    if (speed > minspeed)
                    {
                        speed = minspeed;
                        return;
                    }
                }
                else
                {
                    speedrefer = GetRandomNumber(maxspeed, minspeed);
                    speedtype = GetRandomNumber(0, 2);
                }
            }
        }

        /// <summary>
        /// Negative indexes are ignored.
        /// </summary>
        private void SetCurrentData(int index)
        {
            if (index < 0)
            {
                return;
            }

            // 以极其轻量的方式显示数字
            if (isSimple)
            {
                // Simple mode queues the text update asynchronously; the image path below uses
                // Invoke, which runs synchronously because both callers run on the UI thread.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.idTxtNumber.Text = dataSource.getAt(index).stuID;
                }));
                return;
            }

            // 图片数据显示
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                this.img_show.Source = this.dataSource.GetImageSource(index);
                this.txt_stuID.Text = dataSource.getAt(index).stuID;
                this.txt_Name.Text = dataSource.getAt(index).name;
            }));
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (this.isRendering)
            {
                // After the last position the cursor wraps to 0 on this tick, and nothing new is
                // shown until the next tick.
                if (index < this.dataSource.length)
                {
                    if (isRunning)
                    {
                        // dataSource.Index records the entry on screen, which becomes the pick
                        // when the stop completes.
                        this.dataSource.Index = randomIndexList[index];
                        this.SetCurrentData(this.dataSource.Index);
                        ++this.index;
                    }
                }
                else
                {
                    this.index = 0;
                }

                // While stopping, each tick adds stopstep to the delay and plays sound type 2;
                // once the delay exceeds stopspeed, the run ends on the current entry.
                if (isReadyStop)
                {
                    //设置动画停止
                    speed += stopstep;
                    if (speed > stopspeed)
                    {
                        SuspendBackgroundWorker(this.dataSource.Index);
                    }
                    else
                    {
                        PlayRandomSelectionAudio(2);
                    }
                }
                else
                {
                    CheckSpeed();
                }

                // The next step therefore waits for the worker's next wake-up.
                this.isRendering = false;
            }
        }

        #region Methods
        /// <summary>
        /// 设置随机数据源.
        /// </summary>
        public void SetRandomDataSource(string doc)
        {
            if (dataSource == null)
            {
                dataSource = new CRandomDataCollection();
            }
            SetUIDefaultShow();

            // XDocument.Parse throws on malformed XML before the list is rebuilt or a run starts.
            dataSource.SetDataSource(XDocument.Parse(doc), this.img_show);
            // Rebuilt before starting so that its length matches the new data.
            InitalizeRandomList(dataSource.length);

            //转小球过程
            StartRandomAction(20);
        }

        public void SetUIDefaultShow()
        {
            if (isSimple)
            {
                this.idViewTextArea.Visibility = Visibility.Collapsed;
                this.idTxtNumber.Visibility = Visibility.Visible;
                this.idSimpleBorder.CornerRadius = new CornerRadius(168d);
                this.idRandomArea.CornerRadius = new CornerRadius(172d);
            }
            else
            {
                this.idViewTextArea.Visibility = Visibility.Visible;
                this.idTxtNumber.Visibility = Visibility.Collapsed;
                this.txt_stuID.Text = "";
            }
        }

        /// <summary>
        /// 开始随机动作，需要支持重新启动.
        /// </summary>
        public int StartRandomAction(int speed = 20)
        {
            // Returns -1 when there is no data, 1 when a still-live worker loop is resumed in
            // place, and 0 otherwise.
            if (dataSource == null || dataSource.length == 0)
            {
                return -1;
            }

            // Set before the busy check, so a loop still running after a stop keeps going instead
            // of exiting.
            isDoWork = true;
            PlayRandomSelectionAudio(0, true);

            if (bw != null)
            {
                // RunWorkerAsync throws on a busy worker, so a restart while spinning, or before a
                // stopped loop has noticed isDoWork, reuses the existing loop.
                if (bw.IsBusy)
                {
                    this.speed = speed;
                    setRandomOrder();
                    isRunning = true;
                    isReadyStop = false;
                    return 1;
                }

                this.speed = speed;
                setRandomOrder();
                isRunning = true;
                isReadyStop = false;
                bw.WorkerReportsProgress = true;
                bw.RunWorkerAsync();
            }
            else
            {
                InitializeImage();
            }

            return 0;
        }

        /// <summary>
        /// Spreads the slowdown over 3 to 7 steps by integer division. For example, with speed 20
        /// and stepCount 5, stopstep is (300-20)/5 = 56, and the delay goes 76, 132, 188, 244, 300, 356,
        /// stopping on the sixth step.
        /// </summary>
        public void StopRandomAction()
        {
            // Only sets the flag; the slowdown itself happens on later ticks in
            // CompositionTarget_Rendering.
            isReadyStop = true;
            int stepCount = GetRandomNumber(3, 8);
            stopstep = (stopspeed - speed) / stepCount;
        }

        private void SuspendBackgroundWorker(int vIndex)
        {
            // Ends the worker loop; the closing sound follows from bw_RunWorkerCompleted.
            isDoWork = false;
            ResetTouchStatus();
            if (!bw.CancellationPending)
            {
                bw.CancelAsync();
            }

            int chosenIndex = vIndex;
            isRunning = false;

            // When -1 is passed, a fallback from GetRandomIndex is used and then displayed,
            // because it differs from what was on screen.
            if (chosenIndex == -1)
            {
                chosenIndex = GetRandomIndex();
            }

            if (chosenIndex > -1 )
            {
                if (chosenIndex != vIndex)
                {
                    SetCurrentData(chosenIndex);
                }

                // If the chosen entry's image has not loaded, its url is passed to
                // ImageQueue.SetUrgent together with img_show.
                if (!dataSource.getAt(chosenIndex).isLoaded)
                {
                    ImageQueue.SetUrgent(img_show, dataSource.getAt(chosenIndex).url);
                }
            }
        }

        public int GetRandomIndex()
        {
            // The while body returns on its first pass, so this is a single check: collections of
            // five or fewer entries yield 0.
            int randomIndex = FunUtility.getRandomNumber(0, 5);
            while (dataSource.length > 5)
            {
                return randomIndex;
            }

            return 0;
        }

        private void setRandomOrder()
        {
            // Swaps each position with a random one in [0, length), permuting the previous order
            // in place, so every start reshuffles.
            int length = dataSource.length;
            for (int i = 0; i < length; i++)
            {
                int j = GetRandomNumber(0, length);
                SwapDataIndex(ref randomIndexList, i, j);
            }
        }

        private void swapdata(ref int x, ref int y)
        {
            int temp = x;
            x = y;
            y = temp;
        }

        private void SwapDataIndex(ref List<int> arr, int x, int y)
        {
            int temp = arr[x];
            arr[x] = arr[y];
            arr[y] = temp;
        }
        #endregion

        private void CheckOperation()
        {
            // A tap while stopped or stopping starts a new run at delay 20; a tap while spinning
            // begins the slowdown.
            if (isReadyStop)
            {
                StartRandomAction(20);
            }
            else
            {
                StopRandomAction();
            }
        }


        /// <summary>
        /// Returns false for null arguments. Otherwise, handler fires when a press ends, by button
        /// release or by leaving the control, without the pointer having moved MouseHoldRadius or
        /// more from the press point. status and pressPos are captured locals shared by the five
        /// lambdas of this call.
        /// </summary>
        private bool EmulateClickEvent(FrameworkElement control, MouseEventHandler handler)
        {
            if (null == control || null == handler)
            {
                return false;
            }

            int status = 0;
            Point pressPos = new Point();

            // Entering resets the state, so a press that began elsewhere does not count.
            control.MouseEnter += (sender, e) =>
            {
                status = 0;
            };

            control.MouseDown += (sender, e) =>
            {
                if (0 == status)
                {
                    ++status;
                    pressPos = e.GetPosition((IInputElement)sender);
                }
            };

            control.MouseMove += (sender, e) =>
            {
                if (status > 0 && !checkPointInCircle(pressPos, this.MouseHoldRadius, e.GetPosition((IInputElement)sender)))
                {
                    status = 0;
                }
            };
            control.MouseUp += (sender, e) =>
            {
                if (status > 0)
                {
                    handler(sender, e);
                }

                status = 0;
            };
            // Leaving after a press still fires the handler.
            control.MouseLeave += (sender, e) =>
            {
                if (status > 0)
                {
                    handler(sender, e);
                }

                status = 0;
            };

            return true;
        }

        private void idRandomArea_Clicked(object sender, MouseEventArgs e)
        {
            this.CheckOperation();
        }

        private bool checkPointInCircle(Point center, double radius, Point point)
        {
            // Strict inequality: for center (0,0) and point (3,4) the distance is 5, so radius 5
            // gives false and radius 6 gives true.
            double distance = Math.Sqrt(Math.Pow(center.X - point.X, 2) + Math.Pow(center.Y - point.Y, 2));
            if (distance < radius)
            {
                return true;
            }

            return false;
        }

        private void Border_TouchDown(object sender, TouchEventArgs e)
        {
            // The first touch starts tracking on its sender; a second TouchDown while tracking
            // cancels instead, so multi-finger contact does not toggle.
            if (!isTouch)
            {
                touchObject = sender;

                isTouch = true;
                pressPos = e.GetTouchPoint((IInputElement)sender).Position;
            }
            else
            {
                isTouch = false;
            }
        }

        private void ResetTouchStatus()
        {
            isTouch = false;
            touchObject = null;
        }

        private void Border_TouchMove(object sender, TouchEventArgs e)
        {
            // Staying within MouseHoldRadius on the same element keeps the tap; another element
            // resets tracking, and moving farther cancels it.
            if (isTouch)
            {
                if (checkPointInCircle(pressPos, MouseHoldRadius, e.GetTouchPoint((IInputElement)sender).Position))
                {
                    if (sender != touchObject)
                    {
                        ResetTouchStatus();
                        return;
                    }

                    isTouch = true;
                }
                else
                {
                    isTouch = false;
                }
            }
        }

        private void Border_TouchUp(object sender, TouchEventArgs e)
        {
            // A tap counts only if tracking survived until release.
            if (isTouch)
            {
                ResetTouchStatus();

                this.CheckOperation();
            }
        }

        /// <summary>
        /// 停止之前播放的音乐.
        /// </summary>
        private void ReleaseAudioPlayer()
        {
            if (audioPlayer != null)
            {
                audioPlayer.Stop();
                audioPlayer.Dispose();
                audioPlayer = null;
            }
        }

        /// <summary>
        /// Play Random Selection audio.
        /// </summary>
        /// <param name="type">0 is play, 1 is handleup, 2 is stop selection</param>
        /// <param name="isLoop">是否循环播放.</param>
        private bool PlayRandomSelectionAudio(int type, bool isLoop = false)
        {
            string filePath = AppConfig.GetRandomSelectionAudio(type);
            // Skips when the configured path is empty or the file is absent; returns true only
            // when a sound was started.
            if (filePath != "" && File.Exists(filePath))
            {
                ReleaseAudioPlayer();
                audioPlayer = new SoundPlayer(filePath);
                if (isLoop)
                {
                    audioPlayer.PlayLooping();
                }
                else
                {
                    audioPlayer.Play();
                }

                return true;
            }

            return false;
        }

        private void idRandomArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stylus-driven presses arm isClick and measure the grandparent, while mouse presses
            // measure this control.
            if (e.StylusDevice != null)
            {
                isClick = true;
                targetElement = e.Source as FrameworkElement;
                targetPoint = GetObjScreenPos((this.Parent as FrameworkElement).Parent as FrameworkElement);
            }
            else
            {
                targetElement = e.Source as FrameworkElement;
                targetPoint = GetObjScreenPos(this);
            }
        }

        private void idRandomArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null && isClick == true)
            {
                Point pos = GetObjScreenPos((this.Parent as FrameworkElement).Parent as FrameworkElement);
                // A stylus click is dropped once the grandparent has shifted 5 units or more from
                // its position at press time.
                if (!checkPointInCircle(targetPoint, 5d, pos))
                {
                    isClick = false;
                }
            }
        }

        private Point GetObjScreenPos(UIElement control)
        {
            // The offset is relative to this control's great-grandparent, not the screen; this
            // control must be nested at least three levels deep, and root must be an ancestor of
            // control.
            UIElement root = (((this.Parent as FrameworkElement).Parent as FrameworkElement).Parent as UIElement);
            var transform = control.TransformToAncestor(root);
            return transform.Transform(new System.Windows.Point(0, 0));
        }

        private void idRandomArea_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
            {
                Point pos = GetObjScreenPos((this.Parent as FrameworkElement).Parent as FrameworkElement);
 
                // Toggles only if the measured element stayed put: within 1 unit for the stylus
                // with isClick still set, or exactly equal for the mouse.
                if (isClick && checkPointInCircle(targetPoint, 1d, pos))
                {
                    ResetTouchStatus();
                    this.CheckOperation();
                    isClick = false;
                }
            }

            else
            {
                Point pos = GetObjScreenPos(this);
                if (targetPoint.Equals(pos))
                {
                    ResetTouchStatus();
                    this.CheckOperation();
                }
            }
        }
    }
}
