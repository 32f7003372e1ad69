/*
 * Shows a short notice window whose panel background is an on or off image, scaled to the primary
 * screen and placed near its top-left corner. The constructor derives scale factors from the
 * screen size, and the loaded handlers do the rest: they check through a named mutex for a notice
 * that is already showing, raise the owner window to topmost, apply the scale and start a timer.
 * When the timer fires, the window closes. OnClosed then frees the mutex and removes the
 * display-change handler.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Media;

using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;

namespace PaperLookingOSD
{

    public partial class MainWindow 
    {

        /// <summary>
        /// Display time in milliseconds; used both as the timer interval that closes the window and
        /// as the wait before closing on the existing-application path.
        /// </summary>
        public static readonly int SHOW_TIME_LENGTH = 2500;

        /// <summary>
        /// Returns the window related to hWnd by uCmd, or IntPtr.Zero if there is none.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindowCmd uCmd);

        /// <summary>
        /// The values match the Win32 SWP_ flags, so they can be combined with a bitwise OR.
        /// </summary>
        [Flags()]
        public enum SetWindowPosFlags 
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOREDRAW = 0x0008,
            SWP_NOACTIVATE = 0x0010,
            SWP_FRAMECHANGED = 0x0020,
            SWP_SHOWWINDOW = 0x0040,
            SWP_HIDEWINDOW = 0x0080,
            SWP_NOCOPYBITS = 0x0100,
            SWP_NOOWNERZORDER = 0x0200,
            SWP_NOSENDCHANGING = 0x0400
        }

        public enum GetWindowCmd : uint 
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6
        }

        [DllImport("user32.dll")]
        public static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

        /// <summary>
        /// Makes the owner window topmost, if it has one, without moving, resizing or activating
        /// it.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
           
            IntPtr hWndSelf = new WindowInteropHelper(this).Handle;
            IntPtr hWndOwner = GetWindow(hWndSelf, GetWindowCmd.GW_OWNER);
            if (hWndOwner != IntPtr.Zero)
            {
                IntPtr hWndAfter = new IntPtr(-1); // HWND_TOPMOST
                SetWindowPos(hWndOwner, hWndAfter, 0, 0, 0, 0, SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOACTIVATE);
            }
        }

        /// <summary>
        /// Screen size divided by the base layout size; a 1600x900 landscape screen gives 0.5 and
        /// 0.5.
        /// </summary>
        private double xscale;
        private double yscale;  
        /// <summary>
        /// Base layout in landscape; portrait swaps the two, so a 900x1600 screen gives 900/1800
        /// and 1600/3200, again 0.5 and 0.5.
        /// </summary>
        private int baseWidth = 3200;
        private int baseHeight = 1800;
        private int baseX = 120;
        private int baseY = 120;
        private bool isLandscape = true;
        
        /// <summary>
        /// Set only while this window owns the named mutex, so OnClosed can tell whether to release
        /// it.
        /// </summary>
        private System.Threading.Mutex launchMutex;
        
        private DispatcherTimer dispatcherTimer;
        private bool m_bEnable = false;
        
        /// <summary>
        /// bEnable picks the on or off image in panel_Loaded.
        /// </summary>
        public MainWindow(bool bEnable)
        {
            InitializeComponent();
            m_bEnable = bEnable;
            isLandscape = SystemParameters.PrimaryScreenWidth >= SystemParameters.PrimaryScreenHeight;
            if (isLandscape)
            {
                xscale = SystemParameters.PrimaryScreenWidth / baseWidth;
                yscale = SystemParameters.PrimaryScreenHeight / baseHeight;
            }
            else
            {
                xscale = SystemParameters.PrimaryScreenWidth / baseHeight;
                yscale = SystemParameters.PrimaryScreenHeight / baseWidth;
            }
            // SystemEvents is static and would keep the window alive through this handler, so
            // OnClosed removes it.
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            dispatcherTimer = new DispatcherTimer();  
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);  
            // Five-argument TimeSpan: 2500 ms, or 2.5 seconds.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0,SHOW_TIME_LENGTH);  
            

        }

        /// <summary>  
        /// 分辨率更改后，重新计算缩放比例  
        /// </summary>  
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            isLandscape = SystemParameters.PrimaryScreenWidth >= SystemParameters.PrimaryScreenHeight;
            if (isLandscape)
            {
                xscale = SystemParameters.PrimaryScreenWidth / baseWidth;
                yscale = SystemParameters.PrimaryScreenHeight / baseHeight;
                // Both the window and the panel get the same scale.
                this.LayoutTransform = new ScaleTransform(xscale, yscale);
                panel.LayoutTransform = new ScaleTransform(xscale, yscale);
                return;
            }
            xscale = SystemParameters.PrimaryScreenWidth / baseHeight;
            yscale = SystemParameters.PrimaryScreenHeight / baseWidth;
            this.LayoutTransform = new ScaleTransform(xscale, yscale);
            panel.LayoutTransform = new ScaleTransform(xscale, yscale);
        }

        #region 运行中检查
        /// <summary>
        /// 运行中检查
        /// </summary>
        private void runningCheck()
        {
            // Stays false if the Mutex constructor throws, so a failure counts as already running.
            bool isNoRunning = false;

            try
            {
                // Initially owned: createdNew comes back true only if this call created the mutex,
                // and then this thread owns it.
                launchMutex = new Mutex(true, Application.ResourceAssembly.FullName, out isNoRunning);
            }
            catch
            {

            }
            // Another holder exists, so this window closes at once without showing its notice.
            if (!isNoRunning)
            {
                // Not owned here: only the handle is closed, so OnClosed does not release it.
                launchMutex?.Close();
                launchMutex = null;
                this.Close();
            }
        }
        #endregion


        /// <summary>
        /// Left and Top are base offsets scaled, e.g. 120 × 0.5 = 60.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            runningCheck();
            OnLoaded(null, null);
            Left = baseX * xscale;
            Top = baseY * yscale;

        }
        
        /// <summary>
        /// Each call restarts the timer, so the full display time counts from the last load, even
        /// if the image fails to load.
        /// </summary>
        private void panel_Loaded(object sender, RoutedEventArgs e)
        {
            String iconPath = "pack://application:,,,/PaperLookingOSD;component/OSDRes/Paper-Display_off.png";
            if (m_bEnable == true)
            {
                iconPath = "pack://application:,,,/PaperLookingOSD;component/OSDRes/Paper-Display_on.png";
            }
            // A bad pack URI or image is ignored, and the panel keeps its default background.
            try
            {
                System.Windows.Media.Imaging.BitmapImage bit = new System.Windows.Media.Imaging.BitmapImage();
                bit.BeginInit();
                bit.UriSource = new Uri(iconPath);
                bit.EndInit();
                panel.Background = new System.Windows.Media.ImageBrush(bit);
                this.LayoutTransform = new ScaleTransform(xscale, yscale);
                panel.LayoutTransform = new ScaleTransform(xscale, yscale);
                
            }
            catch (Exception e1)
            { }
            dispatcherTimer.Stop();
            dispatcherTimer.Start();
        }


        /// <summary>  
        /// 时钟每跳一次方法  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick cannot fire again while the window closes.
            dispatcherTimer.Stop();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Released only if a mutex was created; its handle is closed so that the next notice
            // can create it again.
            if(launchMutex != null)
            {
                launchMutex.ReleaseMutex();
                launchMutex.Close();
            }
            // Paired with the subscription in the constructor.
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            base.OnClosed(e);
        }
    }
}
