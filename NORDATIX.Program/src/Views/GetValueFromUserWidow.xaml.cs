/*
 * Dialog that asks for a single text value, pre-filled with a default. Value follows the text box
 * on each edit, and UserAnswer is true only when OK is pressed with a non-empty value.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX.Program.Views
{
    /// <summary>
    /// Логика взаимодействия для GetValueFromUserWidow.xaml
    /// </summary>
    public partial class GetValueFromUserWidow : Window
    {
        public string Value { get; private set; }
        public bool UserAnswer { get; private set; }
        public GetValueFromUserWidow(string text, string okButtonText, string defaultValue)
        {
            InitializeComponent();
            this.Title = text;
            this.OK_btnTxt.Text = okButtonText;
            this.UserAnswer = false;

            this.inputValue.Text    = defaultValue;
            // Value is seeded as well, so pressing OK without editing returns the default.
            this.Value              = defaultValue;
        }

        private void OK_btn_Click(object sender, RoutedEventArgs e)
        {
            // A cleared box gives an empty Value, so OK then reports false, the same as Cancel.
            this.UserAnswer = !string.IsNullOrEmpty(Value);
            Window.GetWindow(this)?.Close();
        }

        private void NO_btn_Click(object sender, RoutedEventArgs e)
        {
            UserAnswer = false;
            Window.GetWindow(this)?.Close();
        }

        private void inputValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            Value = (sender as TextBox).Text;
        }
    }
}
