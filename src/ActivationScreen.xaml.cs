using System.Globalization;
using System.IO;
using System.Windows;

namespace MyMusicTutor
{
    /// <summary>
    /// Takes the activation code. Activation.SoftwareExpired judges it after this closes.
    /// </summary>
    public partial class ActivationScreen
    {
        public int DaysUntilExpiration { get; set; }
        public string Expiration { get; set; }
        public string FileName { get; set; }
        public ActivationScreen()
        {
            InitializeComponent();
        }
        private void ActivationScreen_Loaded(object sender, RoutedEventArgs e)
        {
            if (DaysUntilExpiration <= 0)
            {
                textblockDaysLeft.Text = "The trial period has expired. Enter the activation code to continue.";
            }
            else
            {
                textblockDaysLeft.Text = string.Format(CultureInfo.CurrentCulture, "{0} day(s) left in the trial period. Enter the activation code, or press OK to continue the trial.", DaysUntilExpiration);
            }
            ActivationCode.Focus();
        }
        /// <summary>
        /// Saves the code in the format that Activation.PromptForActivation reads at the next
        /// start: the code on line 1 and the expiration on line 2.
        /// </summary>
        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            using (var sw = new StreamWriter(FileName))
            {
                sw.WriteLine(Activation.EncryptString(ActivationCode.Text));
                sw.WriteLine(Activation.EncryptString(Expiration));
            }
            Close();
        }
    }
}
