using System;
using System.Windows;
using System.Windows.Controls;

namespace Allavik.Windows
{
  /// <summary>
  /// The buttons on the title bar of a <see cref="BorderlessWindow"/>: minimise, maximise and
  /// restore, full screen and close (the always-on-top toggle is bound in the template).
  /// </summary>
  [TemplatePart(Name = PART_Min, Type = typeof(Button))]
  [TemplatePart(Name = PART_Max, Type = typeof(Button))]
  [TemplatePart(Name = PART_FullScreen, Type = typeof(Button))]
  [TemplatePart(Name = PART_Close, Type = typeof(Button))]
  public class BorderlessWindowCommands : Control
  {
    public const string PART_Min = "PART_Min";

    public const string PART_Max = "PART_Max";

    public const string PART_FullScreen = "PART_FullScreen";

    public const string PART_Close = "PART_Close";

    /// <summary>
    /// Marlett glyphs of the maximise and restore button.
    /// </summary>
    const string MaximiseGlyph = "1";
    const string RestoreGlyph = "2";

    Button maxButton;
    bool isFullScreen;

    static BorderlessWindowCommands()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
          typeof(BorderlessWindowCommands),
          new FrameworkPropertyMetadata(typeof(BorderlessWindowCommands)));
    }

    /// <summary>
    /// Raised by the close button before the window closes; Cancelled keeps it open.
    /// </summary>
    public event BorderlessWindow.ClosingWindowEventHandler ClosingWindow;

    /// <summary>
    /// True from a click on the full-screen button until the window leaves the maximised state.
    /// </summary>
    public bool IsFullScreen
    {
      get { return isFullScreen; }
    }

    /// <summary>
    /// The window whose template holds this control; null while it is not in a window.
    /// </summary>
    Window ParentWindow
    {
      get { return (TemplatedParent as Window) ?? Window.GetWindow(this); }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      AddClick(PART_Min, MinimiseClick);
      AddClick(PART_FullScreen, FullScreenClick);
      AddClick(PART_Close, CloseClick);
      maxButton = AddClick(PART_Max, MaximiseClick);

      RefreshMaximiseIconState();
    }

    /// <summary>
    /// Shows maximise or restore on the button, and ends full screen once the window is no
    /// longer maximised.
    /// </summary>
    public void RefreshMaximiseIconState()
    {
      var window = ParentWindow;

      if (window == null)
      {
        return;
      }

      if (window.WindowState != WindowState.Maximized)
      {
        isFullScreen = false;
      }

      if (maxButton != null)
      {
        maxButton.Content = window.WindowState == WindowState.Maximized ? RestoreGlyph : MaximiseGlyph;
      }
    }

    Button AddClick(string name, RoutedEventHandler handler)
    {
      var button = GetTemplateChild(name) as Button;

      if (button != null)
      {
        button.Click -= handler;
        button.Click += handler;
      }

      return button;
    }

    void MinimiseClick(object sender, RoutedEventArgs e)
    {
      var window = ParentWindow;

      if (window != null)
      {
        window.WindowState = WindowState.Minimized;
      }
    }

    void MaximiseClick(object sender, RoutedEventArgs e)
    {
      var window = ParentWindow;

      if (window != null)
      {
        window.WindowState = window.WindowState == WindowState.Maximized ?
                             WindowState.Normal : WindowState.Maximized;
      }
    }

    /// <summary>
    /// The window does the full screen itself, in its FullScreenWindow handler.
    /// </summary>
    void FullScreenClick(object sender, RoutedEventArgs e)
    {
      var window = ParentWindow as BorderlessWindow;

      if (window != null)
      {
        isFullScreen = true;
        window.SendFullScreenEvent();
      }
    }

    void CloseClick(object sender, RoutedEventArgs e)
    {
      var window = ParentWindow;

      if (window == null)
      {
        return;
      }

      var args = new ClosingWindowEventHandlerArgs();
      var handler = ClosingWindow;

      if (handler != null)
      {
        handler(this, args);
      }

      if (!args.Cancelled)
      {
        window.Close();
      }
    }
  }
}
