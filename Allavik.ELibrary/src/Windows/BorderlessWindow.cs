using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Allavik.Windows.Interactivity;
using Allavik.Windows.Interop;

namespace Allavik.Windows
{
  [TemplatePart(Name = PART_TitleBar, Type = typeof(UIElement))]
  [TemplatePart(Name = PART_WindowCommands, Type = typeof(BorderlessWindowCommands))]
  public class BorderlessWindow : Window
  {

    public const string PART_TitleBar = "PART_TitleBar";

    public const string PART_WindowCommands = "PART_WindowCommands";

    /// <summary>
    /// Read once per window; it is compared against TotalMilliseconds in TitleBarMouseUp.
    /// </summary>
    readonly int doubleClickTime =
      UnsafeNativeMethods.GetDoubleClickTime();

    /// <summary>
    /// Starts at DateTime.MinValue, so the first icon click is never inside the double-click
    /// interval.
    /// </summary>
    DateTime lastMouseClick;

    public static readonly DependencyProperty ShowIconOnTitleBarProperty =
      DependencyProperty.Register(
      "ShowIconOnTitleBar", typeof(bool), typeof(BorderlessWindow),
      new PropertyMetadata(true));

    public static readonly DependencyProperty ShowTitleBarProperty =
      DependencyProperty.Register("ShowTitleBar", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty ShowMinButtonProperty =
      DependencyProperty.Register("ShowMinButton", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty ShowCloseButtonProperty =
      DependencyProperty.Register("ShowCloseButton", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty ShowMaxRestoreButtonProperty =
      DependencyProperty.Register("ShowMaxRestoreButton", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty TitlebarHeightProperty =
      DependencyProperty.Register("TitlebarHeight", typeof(int),
      typeof(BorderlessWindow), new PropertyMetadata(30));

    public static readonly DependencyProperty SaveWindowPositionProperty =
      DependencyProperty.Register("SaveWindowPosition", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty ShowTopMostButtonProperty =
      DependencyProperty.Register("ShowTopMostButton", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty ShowTitleProperty =
      DependencyProperty.Register("ShowTitle", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty ShowSubTitleProperty =
      DependencyProperty.Register("ShowSubTitle", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));

    public static readonly DependencyProperty SubTitleProperty =
      DependencyProperty.Register("SubTitle", typeof(string),
      typeof(BorderlessWindow), new PropertyMetadata("SubTitleText"));

    public static readonly DependencyProperty TopMostTextProperty =
      DependencyProperty.Register("TopMostText", typeof(string),
      typeof(BorderlessWindow), new PropertyMetadata("항상위"));

    public static readonly DependencyProperty ShowFullScreenButtonProperty =
      DependencyProperty.Register("ShowFullScreenButton", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(false));
    public static readonly DependencyProperty UseBorderlessResizeProperty =
      DependencyProperty.Register("UseBorderlessResize", typeof(bool),
      typeof(BorderlessWindow), new PropertyMetadata(true));
    /// <summary>
    /// Snapshots taken in OnApplyTemplate and restored by OnStateChanged when not in full screen. A
    /// later ShowMinButton or ShowMaxRestoreButton change is overwritten by the snapshot on the
    /// next state change.
    /// </summary>
    bool showMinButton;
    bool showMaxRestoreButton;

    bool showFullScreenButton;
    bool showTitleBar;
    /// <summary>
    /// Read only when SetBorderlessResize adds the behavior, so a change after that has no effect
    /// until the behavior is added again.
    /// </summary>
    private bool _IsShowBorder = false;
    private ClosingWindowEventHandler closingWindow;
    private FullScreenEventHandler fullScreenWindow;


    /// <summary>
    /// False until WindowCommands exists, which OnApplyTemplate guarantees.
    /// </summary>
    public bool IsFullScreen
    {
      get
      {
        if (WindowCommands == null)
        {
          return false;
        }

        return WindowCommands.IsFullScreen;
      }
    }

    public bool UseBorderlessResize
    {
      get { return (bool)GetValue(UseBorderlessResizeProperty); }
      set
      {
        SetValue(UseBorderlessResizeProperty, value);
        // Setting from XAML, styles or bindings goes through SetValue and skips this setter.
        // OnApplyTemplate therefore re-syncs the behaviors as well.
        SetBorderlessResize();
      }
    }

    public bool ShowFullScreenButton
    {
      get { return (bool)GetValue(ShowFullScreenButtonProperty); }
      set
      {
        SetValue(ShowFullScreenButtonProperty, value);
        // Between template applications the snapshot can only turn on, so OnStateChanged can bring
        // the button back after full screen.
        showFullScreenButton |= value;
      }
    }

    public string TopMostText
    {
      get { return (string)GetValue(TopMostTextProperty); }
      set { SetValue(TopMostTextProperty, value); }
    }

    public string SubTitle
    {
      get { return (string)GetValue(SubTitleProperty); }
      set { SetValue(SubTitleProperty, value); }
    }

    public bool ShowTitle
    {
      get { return (bool)GetValue(ShowTitleProperty); }
      set { SetValue(ShowTitleProperty, value); }
    }

    public bool ShowSubTitle
    {
      get { return (bool)GetValue(ShowSubTitleProperty); }
      set { SetValue(ShowSubTitleProperty, value); }
    }

    public bool ShowTopMostButton
    {
      get { return (bool)GetValue(ShowTopMostButtonProperty); }
      set { SetValue(ShowTopMostButtonProperty, value); }
    }

    public bool SaveWindowPosition
    {
      get { return (bool)GetValue(SaveWindowPositionProperty); }
      set { SetValue(SaveWindowPositionProperty, value); }
    }

    public bool IsShowBorder
    {
      get { return _IsShowBorder; }
      set
      {
        _IsShowBorder = value;
      }
    }

    /// <summary>
    /// Makes the window use the default style keyed on this type, which supplies the template
    /// parts.
    /// </summary>
    static BorderlessWindow()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
          typeof(BorderlessWindow),
          new FrameworkPropertyMetadata(typeof(BorderlessWindow)));

    }

    /// <summary>
    /// Instantiates a new borderless window with default values
    /// </summary>
    public BorderlessWindow()
      : base()
    {

      this.Title = "TitleText";

    }

    #region Event Handler

    public event ClosingWindowEventHandler ClosingWindow
    {
      add
      {
        // Lock-free subscribe: retries until no other thread swapped the delegate between the read
        // and the CompareExchange. The other three accessors follow the same pattern.
        ClosingWindowEventHandler expected;
        ClosingWindowEventHandler current = closingWindow;
        do
        {
          expected = current;
          ClosingWindowEventHandler combined =
              (ClosingWindowEventHandler)Delegate.Combine(expected, value);
          current = System.Threading.Interlocked.CompareExchange<ClosingWindowEventHandler>(
              ref closingWindow, combined, expected);
        } while (current != expected);
      }
      remove
      {
        ClosingWindowEventHandler expected;
        ClosingWindowEventHandler current = closingWindow;
        do
        {
          expected = current;
          ClosingWindowEventHandler remaining =
              (ClosingWindowEventHandler)Delegate.Remove(expected, value);
          current = System.Threading.Interlocked.CompareExchange<ClosingWindowEventHandler>(
              ref closingWindow, remaining, expected);
        } while (current != expected);
      }
    }

    public event FullScreenEventHandler FullScreenWindow
    {
      add
      {
        FullScreenEventHandler expected;
        FullScreenEventHandler current = fullScreenWindow;
        do
        {
          expected = current;
          FullScreenEventHandler combined =
              (FullScreenEventHandler)Delegate.Combine(expected, value);
          current = System.Threading.Interlocked.CompareExchange<FullScreenEventHandler>(
              ref fullScreenWindow, combined, expected);
        } while (current != expected);
      }
      remove
      {
        FullScreenEventHandler expected;
        FullScreenEventHandler current = fullScreenWindow;
        do
        {
          expected = current;
          FullScreenEventHandler remaining =
              (FullScreenEventHandler)Delegate.Remove(expected, value);
          current = System.Threading.Interlocked.CompareExchange<FullScreenEventHandler>(
              ref fullScreenWindow, remaining, expected);
        } while (current != expected);
      }
    }
    #endregion

    public void SendFullScreenEvent()
    {
      if (fullScreenWindow != null)
      {
        fullScreenWindow(this, new EventArgs());
      }
    }

    /// <summary>
    /// Gets or sets the control commands displayed on the Windows titlebar
    /// </summary>
    public BorderlessWindowCommands WindowCommands
    {
      get;
      set;
    }

    public bool ShowIconOnTitleBar
    {
      get { return (bool)GetValue(ShowIconOnTitleBarProperty); }
      set { SetValue(ShowIconOnTitleBarProperty, value); }
    }

    public bool ShowTitleBar
    {
      get { return (bool)GetValue(ShowTitleBarProperty); }
      set
      {
        SetValue(ShowTitleBarProperty, value);
        showTitleBar |= value;
      }
    }

    public bool ShowMinButton
    {
      get { return (bool)GetValue(ShowMinButtonProperty); }
      set { SetValue(ShowMinButtonProperty, value); }
    }

    public bool ShowCloseButton
    {
      get { return (bool)GetValue(ShowCloseButtonProperty); }
      set { SetValue(ShowCloseButtonProperty, value); }
    }

    public int TitlebarHeight
    {
      get { return (int)GetValue(TitlebarHeightProperty); }
      set { SetValue(TitlebarHeightProperty, value); }
    }

    public bool ShowMaxRestoreButton
    {
      get { return (bool)GetValue(ShowMaxRestoreButtonProperty); }
      set { SetValue(ShowMaxRestoreButtonProperty, value); }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Created only once, so applying the template again does not subscribe OnClosingWindow
      // twice. An instance assigned before this runs is kept and is not subscribed here.
      if (WindowCommands == null)
      {
        WindowCommands = GetPart<BorderlessWindowCommands>(PART_WindowCommands) ?? new BorderlessWindowCommands();
        WindowCommands.ClosingWindow += OnClosingWindow;
      }

      var titleBar = GetTemplateChild(BorderlessWindow.PART_TitleBar) as UIElement;

      //add titlebar handlers for moving and restoring
      if (ShowTitleBar && titleBar != null)
      {
        titleBar.MouseDown += TitleBarMouseDown;
        titleBar.MouseUp += TitleBarMouseUp;
        titleBar.MouseMove += TitleBarMouseMove;
      }
      else
      {
        // Without a title bar the whole window is a drag surface, but icon-click tracking and
        // dragging out of maximised state are not wired.
        MouseDown += TitleBarMouseDown;
      }

      showMinButton = ShowMinButton;
      showMaxRestoreButton = ShowMaxRestoreButton;
      showFullScreenButton = ShowFullScreenButton;
      showTitleBar = ShowTitleBar;

      SetBorderlessResize();
    }


    void OnClosingWindow(object sender, ClosingWindowEventHandlerArgs arg)
    {

      if (closingWindow != null)
      {
        closingWindow(this, arg);
      }
    }

    protected override void OnStateChanged(EventArgs e)
    {
      if (WindowCommands != null)
      {
        // Full screen hides the full-screen button; leaving it restores the buttons from the
        // snapshots.
        WindowCommands.RefreshMaximiseIconState();

        if (WindowCommands.IsFullScreen)
        {
          ShowFullScreenButton = false;
        }
        else
        {
          if (showFullScreenButton)
          {
            ShowFullScreenButton = true;
          }

          ShowMinButton = showMinButton;
          ShowMaxRestoreButton = showMaxRestoreButton;
        }
      }
      // Called after the button updates, so StateChanged subscribers see the final visibility.
      base.OnStateChanged(e);
    }

    /// <summary>
    /// Handles the beginning of window drags and maximised window restores
    /// </summary>
    protected void TitleBarMouseDown(object sender,
                                     MouseButtonEventArgs e)
    {



      // DragMove throws unless the left button is down, so any other button combination skips it.
      if (e.RightButton != MouseButtonState.Pressed &&
          e.MiddleButton != MouseButtonState.Pressed &&
          e.LeftButton == MouseButtonState.Pressed)
      {
        DragMove();




      }

      // ClickCount is 2 on the second press of a double-click. Only resizable windows toggle
      // maximise.
      if (e.ClickCount == 2)
      {
        if (ResizeMode == ResizeMode.CanResizeWithGrip ||
            ResizeMode == ResizeMode.CanResize)
        {
          WindowState = WindowState == WindowState.Maximized ?
                        WindowState.Normal : WindowState.Maximized;
        }
      }
    }

    /// <summary>
    /// Mouse up handler for the title bar that records clicks on the icon area
    /// </summary>
    protected void TitleBarMouseUp(object sender,
                                   MouseButtonEventArgs e)
    {
      // Treats a square of TitlebarHeight at the top-left as the icon area. A click within the
      // double-click time of the recorded one is not recorded, so the timestamp keeps the first
      // click of a sequence.
      if (!ShowIconOnTitleBar)
      {
        return;
      }

      // Uses the Win32 cursor position in screen pixels, converted to window coordinates.
      // PointFromScreen needs the window to have a presentation source.
      Point clickLocation = GetCursorPosition(this);

      if (clickLocation.X <= TitlebarHeight &&
          clickLocation.Y <= TitlebarHeight)
      {
        if ((DateTime.Now - lastMouseClick).TotalMilliseconds <=
            doubleClickTime)
        {
          return;
        }

        lastMouseClick = DateTime.Now;
        return;
      }
    }

    private static Point GetCursorPosition(Visual relativeTo)
    {
      UnsafeNativeMethods.Win32Point w32Mouse;
      UnsafeNativeMethods.GetCursorPos(out w32Mouse);

      return relativeTo.PointFromScreen(new Point(w32Mouse.X, w32Mouse.Y));
    }

    private void TitleBarMouseMove(object sender,
                                   MouseEventArgs e)
    {
      if (e.RightButton != MouseButtonState.Pressed &&
          e.MiddleButton != MouseButtonState.Pressed &&
          e.LeftButton == MouseButtonState.Pressed)
      {
        // Drags out of maximised state with the pointer centred on the restored width. Example:
        // width 800, pointer at X 1900 on a 1920-wide virtual screen gives 1500, and 1500+800 >
        // 1920 clamps it to 1120. Within 5 px of the top the window goes to -5; otherwise it keeps
        // the pointer's vertical offset. Top and Left are set before restoring so the restore
        // lands there, and DragMove then continues the drag.
        if (this.WindowState == WindowState.Maximized &&
          ResizeMode != ResizeMode.NoResize)
        {
          var mouse = this.PointToScreen(Mouse.GetPosition(this));
          var width = this.RestoreBounds.Width;
          var x = mouse.X - (width / 2);
          var screenSize = SystemParameters.VirtualScreenWidth;
          x = ((x + width) > screenSize) ? screenSize - width : x;
          var mousePoint = e.MouseDevice.GetPosition(this);
          this.Top = (mousePoint.Y < 5) ? -5 : mouse.Y - mousePoint.Y;
          this.Left = x;
          this.WindowState = WindowState.Normal;
          DragMove();
        }




      }
    }

    /// <summary>
    /// A missing part returns null; a part of another type throws InvalidCastException.
    /// </summary>
    internal T GetPart<T>(string name) where T : DependencyObject
    {
      return (T)GetTemplateChild(name);
    }

    /// <summary>
    /// Shows the system menu for a specified window, at a given physical screen location
    /// </summary>
    private static void ShowSystemMenuPhysicalCoordinates(Window window,
                                                          Point physicalScreenLocation)
    {
      if (window == null)
      {
        return;
      }

      IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;

      // No handle exists before the window is shown, so the menu is skipped.
      if (hWnd == IntPtr.Zero || !UnsafeNativeMethods.IsWindow(hWnd))
        return;

      IntPtr hMenu = UnsafeNativeMethods.GetSystemMenu(hWnd, false);

      uint cmd = UnsafeNativeMethods.TrackPopupMenuEx(
          hMenu, UnsafeNativeMethods.TPM_LEFTALIGN |
          UnsafeNativeMethods.TPM_LEFTBUTTON |
          UnsafeNativeMethods.TPM_RETURNCMD,
          (int)physicalScreenLocation.X,
          (int)physicalScreenLocation.Y,
          hWnd,
          IntPtr.Zero);

      if (cmd > 0)
      {
        UnsafeNativeMethods.PostMessage(hWnd,
                                      UnsafeNativeMethods.WM_SYSCOMMAND, new IntPtr(cmd), IntPtr.Zero);
      }
    }

    #region Internals

    /// <summary>
    /// Adds one BorderlessWindowBehavior only when none of that exact type is present; isMissing
    /// stays true only in that case. Subclasses of the behavior are not matched.
    /// </summary>
    private void SetBorderlessResize()
    {
      BehaviorCollection collection = Interaction.GetBehaviors(this);

      if (collection == null)
      {
        return;
      }

      if (UseBorderlessResize)
      {
        bool isMissing = true;

        foreach (var item in collection)
        {
          if (item.GetType() == typeof(BorderlessWindowBehavior))
          {
            isMissing = false;
            break;
          }
        }

        if (isMissing)
        {
          collection.Add(new BorderlessWindowBehavior(_IsShowBorder));
        }
      }
      else
      {
        // Walks backwards so RemoveAt does not shift items that have not been checked yet.
        for (int icnt = collection.Count - 1; icnt >= 0; icnt--)
        {
          if (collection[icnt].GetType() == typeof(BorderlessWindowBehavior))
          {
            collection.RemoveAt(icnt);
          }
        }
      }

      this.InvalidateVisual();        //리드로
    }



    public delegate void ClosingWindowEventHandler(object
      sender,
      ClosingWindowEventHandlerArgs args);

    public delegate void FullScreenEventHandler(object
      sender,
      EventArgs args);

    #endregion
  }


}
