using System.Reflection;
using System.Windows;

namespace MyMusicTutor
{
    /// <summary>
    /// Shows the product, version and copyright of the program's assembly.
    /// </summary>
    public partial class AboutBox
    {
        /// <summary>
        /// Set before InitializeComponent, so the layout binding reads it at once.
        /// </summary>
        public double ScaleValue { get; private set; }
        public AboutBox(double scaleValue)
        {
            ScaleValue = scaleValue;
            InitializeComponent();
            var assembly = Assembly.GetExecutingAssembly();
            textblockProduct.Text = assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            textblockVersion.Text = "Version " + assembly.GetName().Version;
            textblockCopyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
        }
        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
