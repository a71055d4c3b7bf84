using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace NORDATIX.Program.Views
{
	public partial class GetLoginPasswordFromUserWidow : Window
	{
		public string Login { get; private set; }
		public string Password { get; private set; }
		public bool UserAnswer { get; private set; }

		/// <summary>
		/// UserAnswer starts false, so closing the window any other way reads as a refusal.
		/// </summary>
		public GetLoginPasswordFromUserWidow(string text, string ok_BtnTxt)
		{
			InitializeComponent();
			Title = text;
			OK_btnTxt.Text = ok_BtnTxt;
			UserAnswer = false;

			navUrl.NavigateUri = new System.Uri("https://vendor.example/");
		}

		private void OK_btn_Click(object sender, RoutedEventArgs e)
		{
			// The password box is read only on OK; the login is kept current by login_TextChanged.
			Password = passwordView.Password;
			// Both fields must be non-empty for a positive answer; an empty login or password
			// counts as a refusal.
			UserAnswer = string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password) ? false : true;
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
				// Any failure to start the browser is swallowed, leaving the dialog open and the
				// event unhandled.
				System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
				e.Handled = true;
			}
			catch { }
		}
	}
}
