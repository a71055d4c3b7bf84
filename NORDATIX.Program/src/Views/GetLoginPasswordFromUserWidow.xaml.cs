/*
 * Dialog that asks for a login and password. Login follows the text box on every edit, but
 * Password is read from the password box only when OK is clicked. UserAnswer stays false unless OK
 * is pressed with both values non-empty, so it is the flag to check after the window closes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace NORDATIX.Program.Views
{
    /// <summary>
    /// Логика взаимодействия для GetLoginPasswordFromUserWidow.xaml
    /// </summary>
    public partial class GetLoginPasswordFromUserWidow : Window
    {
        public string Login { get; private set; }
        public string Password { get; private set; }
        public bool UserAnswer { get; private set; }
        public GetLoginPasswordFromUserWidow(string text, string okButtonText)
        {
            InitializeComponent();
            this.Title = text;
            this.OK_btnTxt.Text = okButtonText;
            UserAnswer = false;
            
            // The link address is set here in code, not in the markup.
            this.navUrl.NavigateUri = new Uri("https://vendor.example/");
        }

        private void OK_btn_Click(object sender, RoutedEventArgs e)
        {
            Password = passwordView.Password;
            // For example, login "user" with an empty password gives false, the same result as
            // Cancel.
            UserAnswer = !String.IsNullOrEmpty(Login) && !String.IsNullOrEmpty(Password);

            // GetWindow returns the window itself here; the null check only guards the call.
            Window.GetWindow(this)?.Close();
        }

        private void NO_btn_Click(object sender, RoutedEventArgs e)
        {
            UserAnswer = false;
            Window.GetWindow(this)?.Close();
        }

        private void login_TextChanged(object sender, TextChangedEventArgs e)
        {
            Login = (sender as TextBox).Text;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute is needed so the operating system opens the address in its
                // default handler; if that throws, the error is swallowed and Handled stays false.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                e.Handled = true;
            }
            catch { }
        }
    }
}
