using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace PaperLookingOSD
{
    public class PDOSD
    {
        #region "OSD window variables"
        private static Boolean m_bEnabled = false;
        #endregion

        public PDOSD()
        {
        }

        #region OSD相关函数
        /// <summary>
        ///  注意STAThread特性标识，否则事件无法响应
        /// </summary>
        [STAThread]
        private static void OSDThread(object bEnabled)
        {
            try
            {
                // Only the first call on a process with no WPF Application creates one; the
                // window's Close does not end it, because shutdown is explicit.
                if (Application.Current == null)
                {
                    // create the Application object
                    Application app = new Application();
                    app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                    if ((Boolean)bEnabled == true)
                    {
                        MainWindow clThis = new MainWindow(true);
                        app.Run(clThis);
                    }
                    else
                    {
                        MainWindow clThis = new MainWindow(false);
                        app.Run(clThis);
                    }
                }
                else
                {
                    // When an Application already exists, Invoke on this new thread's own
                    // dispatcher runs synchronously, and a frame pumps that thread while the window
                    // is shown, before closing it.
                    Dispatcher dispApp = Dispatcher.CurrentDispatcher;
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        MainWindow clThis;
                        if ((Boolean)bEnabled == true)
                        {
                            clThis = new MainWindow(true);
                        }
                        else
                        {
                            clThis = new MainWindow(false);
                        }
                        clThis.Show();
                        DispatcherFrame frame = new DispatcherFrame();
                        new DispatcherTimer(TimeSpan.FromMilliseconds(MainWindow.SHOW_TIME_LENGTH), DispatcherPriority.Normal, (s, e) => frame.Continue = false, dispApp);
                        Dispatcher.PushFrame(frame);
                        clThis.Close();
                    }));
                }
            }
            catch (Exception e1)
            { }
        }



        #region Public Function

        /// <summary>
        /// Any text other than a boolean string, including null, leaves the flag false and shows
        /// the off icon. The flag is handed to the thread as it starts, so a later call cannot change
        /// which icon this call shows.
        /// </summary>
        public static int EntryPoint(string strEnable)
        {
            Boolean.TryParse(strEnable, out m_bEnabled);
            // Run a single dll call encapsulated in its own thread...
            Thread thdOSD = new Thread(OSDThread);
            // STA is required for the WPF window on the new thread.
            thdOSD.SetApartmentState(ApartmentState.STA);
            thdOSD.Start(m_bEnabled);
            // Always returns 0, before the notice is shown.
            return 0;
        }
        #endregion
        #endregion
    }

}
