/*
 * Shows the methodology notice in the current UI language and sets the window height so the
 * wrapped text fits inside the screen work area. FitHeightToContent runs on load and after each
 * ApplyTexts, while width and DPI changes go through QueueFit, which merges bursts of them into
 * one deferred fit. Continue passes the checkbox state to State and closes.
 */
using DaltaRen.Desktop.Core;
using System.Windows;
using System.Windows.Markup;

namespace DaltaRen.Desktop.Views;

public partial class MethodologyNoticeWindow : DaltaRenWindow
{
    /// <summary>
    /// True while a deferred fit waits in the dispatcher queue, so further requests are dropped
    /// until it runs.
    /// </summary>
    private bool _fitQueued;

    public MethodologyNoticeWindow()
    {
        InitializeComponent();
        SetupLanguageSelector(LanguageBox);
        ApplyTexts();
        Loaded += (_, _) => FitHeightToContent();
        // Only width changes refit, since wrapping depends on width; the height this code sets
        // raises SizeChanged as well, and ignoring it keeps the fit from triggering itself.
        SizeChanged += (_, e) => { if (e.WidthChanged) QueueFit(); };
    }

    protected override void ApplyTexts()
    {
        Title = T("methodologyTitle");
        TitleText.Text = T("methodologyTitle");
        MessageText.Text = T("methodologyMessage");
        DoNotShowAgainText.Text = T("doNotShowAgain");
        ContinueButton.Content = T("continue");
        NoticeContent.Language = XmlLanguage.GetLanguage(AppLanguageInfo.Code(UiLanguage));
        FlowDirection = AppLanguageInfo.IsRightToLeft(UiLanguage) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        FitHeightToContent();
    }

    private void FitHeightToContent()
    {
        var work = SystemParameters.WorkArea;
        // Keeps a 20 px margin inside the work area; with a 1000 px wide area Width becomes
        // min(620, 980) = 620, with 600 px it becomes 580.
        MaxHeight = Math.Max(1, work.Height - 20);
        Width = Math.Min(620, Math.Max(1, work.Width - 20));

        // Once laid out, chrome is the window size minus the border's size; before that it is
        // estimated from system frame and caption metrics.
        var chromeWidth = IsLoaded && NoticeBorder.ActualWidth > 0
            ? Math.Max(0, ActualWidth - NoticeBorder.ActualWidth)
            : 2 * SystemParameters.FixedFrameVerticalBorderWidth;
        var chromeHeight = IsLoaded && NoticeBorder.ActualHeight > 0
            ? Math.Max(0, ActualHeight - NoticeBorder.ActualHeight)
            : SystemParameters.WindowCaptionHeight + 2 * SystemParameters.FixedFrameHorizontalBorderHeight;
        var padding = NoticeBorder.Padding;
        var dialogWidth = Math.Max(1, Width - chromeWidth - padding.Left - padding.Right);

        void Measure(double width)
        {
            // Leaves 26 px beside the checkbox text for the box itself.
            DoNotShowAgainText.MaxWidth = Math.Max(1, width - 26);
            NoticeContent.Measure(new Size(width, double.PositiveInfinity));
        }

        Measure(dialogWidth);
        var contentHeight = NoticeContent.DesiredSize.Height + padding.Top + padding.Bottom + chromeHeight;
        if (contentHeight > MaxHeight)
        {
            // A scrollbar consumes horizontal space. Measure again to stabilize
            // wrapping before calculating the height that allows text to fit.
            Measure(Math.Max(1, dialogWidth - SystemParameters.VerticalScrollBarWidth));
            contentHeight = NoticeContent.DesiredSize.Height + padding.Top + padding.Bottom + chromeHeight;
        }

        // Manual sizing stops SizeToContent from overriding the height set below.
        SizeToContent = SizeToContent.Manual;
        var desiredHeight = Math.Min(MaxHeight, Math.Ceiling(contentHeight));
        // Height is NaN while unset; otherwise changes of a quarter pixel or less are skipped so
        // repeated fits don't keep nudging it.
        if (double.IsNaN(Height) || Math.Abs(Height - desiredHeight) > 0.25)
            Height = desiredHeight;
    }

    private void QueueFit()
    {
        if (_fitQueued) return;
        _fitQueued = true;
        // Loaded priority runs the callback after pending layout work, so actual sizes reflect the
        // new width; the flag is cleared first so a later change can queue again, and a hidden
        // window is not refit.
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, () =>
        {
            _fitQueued = false;
            if (IsVisible) FitHeightToContent();
        });
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);
        QueueFit();
    }

    private void Continue_Click(object sender, RoutedEventArgs e)
    {
        // IsChecked is a nullable bool, so an indeterminate checkbox counts as unchecked.
        State.AcceptMethodologyNotice(DoNotShowAgain.IsChecked == true);
        Close();
    }
}
