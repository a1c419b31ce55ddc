/*
 * Hosts a BaseViewModel, set through WindowContent, in a reusable dialog window. Whenever the
 * content changes, the window connects to whichever optional interfaces the new content
 * implements. ICloseable lets the content close the window, ILoaded forwards Loaded,
 * ICloseableExpresion forwards Closing and Closed, and IContentWindowViewModel lets the content
 * configure the window through ApplySettings. The window also keeps App.Controller.ModalWindow up
 * to date: setting IsModalWindow registers the window there, and Closed clears the entry.
 * NotMoving installs a Win32 message hook that blocks system move commands.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using IxvaNex.UI.Interfaces;
using IxvaNex.UI.Models;
using IxvaNex.UI.ViewModels;

namespace IxvaNex.UI.Views
{
    /// <summary>
    /// Interaction logic for ContentWindowView.xaml
    /// </summary>
    public partial class ContentWindowView : Window
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_MOVE = 0xF010;

        public ContentWindowView()
        {
            InitializeComponent();
            // Bindings in the window's XAML resolve against the window's own properties, such as
            // WindowContent.
            DataContext = this;

            ShowInTaskbar = false;
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

            // Closed is hooked for every window, whatever its content, because the modal
            // bookkeeping in OnClosed applies to all of them.
            Closed += OnClosed;
        }

        ~ContentWindowView()
        {
            SourceInitialized -= OnSourceInitialized;
            Closed -= OnClosed;
        }

        #region Events

        private void RequestClose(object sender, EventArgs eventArgs)
        {
            Close();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (WindowContent is ILoaded)
            {
                (WindowContent as ILoaded).OnLoaded();
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (WindowContent is ICloseableExpresion)
            {
                (WindowContent as ICloseableExpresion).OnClosing(e);
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The shared modal slot is cleared only if it still refers to this window, so closing
            // some other window cannot drop a newer modal registration.
            if (App.Controller != null && App.Controller.ModalWindow != null && Equals(App.Controller.ModalWindow, this))
            {
                App.Controller.ModalWindow = null;
            }

            if (WindowContent is ICloseableExpresion)
            {
                (WindowContent as ICloseableExpresion).OnClosed();
            }
        }

        #endregion

        #region Properties

        #region WindowContent

        public static readonly DependencyProperty WindowContentProperty = DependencyProperty.Register
            (
                "WindowContent",
                typeof(BaseViewModel),
                typeof(ContentWindowView),
                new PropertyMetadata(null, WindowContentPropertyChanged)
            );

        public BaseViewModel WindowContent
        {
            get { return (BaseViewModel)GetValue(WindowContentProperty); }
            set { SetValue(WindowContentProperty, value); }
        }

        private static void WindowContentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var window = dependencyObject as ContentWindowView;

            if (window == null) return;

            // The old content is detached before the new content is attached, so a replaced view
            // model can no longer close this window.
            if (dependencyPropertyChangedEventArgs.OldValue is ICloseable) (dependencyPropertyChangedEventArgs.OldValue as ICloseable).RequestClose -= window.RequestClose;
            if (dependencyPropertyChangedEventArgs.NewValue is ICloseable) (dependencyPropertyChangedEventArgs.NewValue as ICloseable).RequestClose += window.RequestClose;

            // Loaded and Closing are attached or detached based on the new value alone.
            if (dependencyPropertyChangedEventArgs.NewValue is ILoaded)
            {
                window.Loaded += window.OnLoaded;
            }
            else
            {
                window.Loaded -= window.OnLoaded;
            }

            if (dependencyPropertyChangedEventArgs.NewValue is ICloseableExpresion)
            {
                window.Closing += window.OnClosing;
            }
            else
            {
                window.Closing -= window.OnClosing;
            }

            // Settings are applied when the content is assigned, so they are in place before the
            // window is shown. For example, MessageBox.Show sets WindowContent in an object
            // initializer before it calls ShowDialog.
            if (dependencyPropertyChangedEventArgs.NewValue is IContentWindowViewModel)
            {
                (dependencyPropertyChangedEventArgs.NewValue as IContentWindowViewModel).ApplySettings(window);
            }
        }

        #endregion

        #region VerticalScrollBarVisibility

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register
            (
                "VerticalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(ContentWindowView),
                new PropertyMetadata(ScrollBarVisibility.Disabled)
            );

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        #endregion

        #region NotMoving

        public static readonly DependencyProperty NotMovingProperty =
            DependencyProperty.Register
            (
                "NotMoving",
                typeof (bool),
                typeof (ContentWindowView),
                new PropertyMetadata(false, NotMovingPropertyChanged)
            );

        public bool NotMoving
        {
            get { return (bool) GetValue(NotMovingProperty); }
            set { SetValue(NotMovingProperty, value); }
        }

        private static void NotMovingPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var window = dependencyObject as ContentWindowView;

            if (window == null) return;

            // Subscribes only on a false-to-true change and unsubscribes only on true-to-false.
            // The hook is installed from SourceInitialized, so NotMoving has to be true before the
            // window's handle is created.
            if (dependencyPropertyChangedEventArgs.NewValue as bool? == true && dependencyPropertyChangedEventArgs.OldValue as bool? != true)
            {
                window.SourceInitialized += window.OnSourceInitialized;
            }

            if (dependencyPropertyChangedEventArgs.NewValue as bool? != true && dependencyPropertyChangedEventArgs.OldValue as bool? == true)
            {
                window.SourceInitialized -= window.OnSourceInitialized;
            }
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            var wih = new WindowInteropHelper(this);
            // FromHwnd returns null when no HwndSource exists for the handle, which is why the
            // hook is added only when s is not null.
            var s = HwndSource.FromHwnd(wih.Handle);
            if (s != null) s.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Windows uses the low four bits of wParam internally, so the value is masked with
            // 0xFFF0 before it is compared. For example, 0xF012, which is sent when the title bar
            // is dragged, masks to 0xF010 and is blocked.
            if (message == WM_SYSCOMMAND && (((int)wParam) & 0xFFF0) == SC_MOVE)
            {
                // Marking the message handled keeps WPF and the default window procedure from
                // processing the move, so neither dragging nor the system menu's Move works. All
                // other messages pass through unchanged.
                handled = true;
            }

            return IntPtr.Zero;
        }

        #endregion

        #region IsModalWindow

        /// <summary>
        /// The getter ignores the dependency property and reports whether this window is currently
        /// the App.Controller.ModalWindow, so it can differ from the value last set.
        /// </summary>
        public bool IsModalWindow
        {
            get
            {
                return Equals(App.Controller.ModalWindow, this);
            }
            set
            {
                SetValue(IsModalWindowProperty, value);
            }
        }

        public static readonly DependencyProperty IsModalWindowProperty =
            DependencyProperty.Register("IsModalWindow", typeof(bool), typeof(ContentWindowView), new PropertyMetadata(false, IsModalWindowPropertyChanged));

        /// <summary>
        /// Any change of the value makes this window the App.Controller.ModalWindow and replaces
        /// the previous one. OnClosed clears it again.
        /// </summary>
        private static void IsModalWindowPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var window = dependencyObject as ContentWindowView;

            if (window == null)
            {
                return;
            }

            App.Controller.ModalWindow = window;
        }

        #endregion

        #endregion
    }
}
