/*
 * Edits, in place, the Options instance it is given: textBox1 shows allowedExtensions, and button1
 * writes the text back and closes the dialog with a true DialogResult.
 */
using System.Windows;

namespace TabsStudioAutoOpener
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window
    {
        private Options options;

        public OptionsDialog(Options options_)
        {
            options = options_;
            this.InitializeComponent();
            textBox1.Text = options.allowedExtensions;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            options.allowedExtensions = textBox1.Text;
            this.DialogResult = true;
        }
    }
}
