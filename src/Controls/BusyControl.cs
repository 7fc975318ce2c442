using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CMDB.Controls
{
    /// <summary>
    /// A small progress window shown over the main window while a worker thread runs. ShowBusy
    /// blocks the user interface thread, still pumping its messages, until a worker calls HideBusy.
    /// </summary>
    public class BusyControl : Window
    {
        /// <summary>
        /// A page that dims itself while the busy window is shown.
        /// </summary>
        public interface Fadable
        {
            void SetFade(bool fade);
        }

        private static BusyControl busy = null;
        private DispatcherFrame frame = new DispatcherFrame();
        private ProgressBar progress = new ProgressBar();

        private BusyControl()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Width = 300;
            Height = 24;
            progress.Maximum = 100;
            Content = progress;
            if (GlobalObjects.ParentForm != null)
            {
                Owner = GlobalObjects.ParentForm;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// Shows the busy window and returns once HideBusy has been called. Callers start their
        /// worker first: a HideBusy that the worker sends before this is called waits in the
        /// dispatcher's queue and takes the window down as soon as it is shown.
        /// </summary>
        public static void ShowBusy()
        {
            busy = new BusyControl();
            SetFade(true);
            busy.Show();
            Dispatcher.PushFrame(busy.frame);
        }

        /// <summary>
        /// Takes the busy window down, from any thread; does nothing when none is shown.
        /// </summary>
        public static void HideBusy()
        {
            OnUIThread(delegate
            {
                if (busy != null)
                {
                    busy.frame.Continue = false;
                    busy.Close();
                    busy = null;
                    SetFade(false);
                }
            });
        }

        /// <summary>
        /// Shows how far the work has gone, from 0 to 100, from any thread.
        /// </summary>
        public static void UpdateStatus(float percent)
        {
            OnUIThread(delegate
            {
                if (busy != null)
                {
                    busy.progress.Value = percent;
                }
            });
        }

        private static void OnUIThread(Action action)
        {
            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }

        private static void SetFade(bool fade)
        {
            if (GlobalObjects.ParentForm != null && GlobalObjects.ParentForm.Content is Fadable)
            {
                (GlobalObjects.ParentForm.Content as Fadable).SetFade(fade);
            }
        }
    }
}
