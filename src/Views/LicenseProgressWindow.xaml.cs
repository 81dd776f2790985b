/*
 * Window showing only a title and a license-checking message, both set from text keys in
 * ApplyTexts.
 */
namespace DaltaRen.Desktop.Views
{
    public partial class LicenseProgressWindow : DaltaRenWindow
    {
        public LicenseProgressWindow()
        {
            InitializeComponent();
        }

        protected override void ApplyTexts()
        {
            Title = T("licenseTitle");
            MessageText.Text = T("licenseChecking");
        }
    }
}
