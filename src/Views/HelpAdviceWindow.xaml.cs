/*
 * Shows a modal advice dialog for one help topic, choosing a title key and a message key from the
 * topic and passing each to T.
 */
using System.Windows;
using DaltaRen.Desktop.Core;

namespace DaltaRen.Desktop.Views
{
    public partial class HelpAdviceWindow : DaltaRenWindow
    {
        private readonly HelpTopic _topic;

        public HelpAdviceWindow(HelpTopic topic)
        {
            _topic = topic;
            InitializeComponent();
        }

        protected override void ApplyTexts()
        {
            // Inverter, Battery and Panels have their own keys; any other topic value falls to the
            // environment pair, in both switches.
            TitleText.Text = T(_topic switch
            {
                HelpTopic.Inverter => "inverterHelpTitle",
                HelpTopic.Battery => "batteryHelpTitle",
                HelpTopic.Panels => "panelHelpTitle",
                _ => "environmentHelpTitle",
            });
            MessageText.Text = T(_topic switch
            {
                HelpTopic.Inverter => "inverterHelp",
                HelpTopic.Battery => "batteryHelp",
                HelpTopic.Panels => "panelHelp",
                _ => "environmentHelp",
            });
            OkButton.Content = T("ok");
        }

        private void Ok_Click(object sender, RoutedEventArgs e) => Close();

        public static void Show(Window owner, HelpTopic topic)
        {
            // ShowDialog blocks the caller until OK is pressed or the window is closed; nothing is
            // returned.
            var window = new HelpAdviceWindow(topic) { Owner = owner };
            window.ShowDialog();
        }
    }
}
