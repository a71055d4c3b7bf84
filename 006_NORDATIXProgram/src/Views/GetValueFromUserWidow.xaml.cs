using System.Windows;
using System.Windows.Controls;

namespace NORDATIX.Program.Views
{
	public partial class GetValueFromUserWidow : Window
	{
		public string Value { get; private set; }
		public bool UserAnswer { get; private set; }

		/// <summary>
		/// Value starts at defaultValue, so OK without editing returns the default.
		/// </summary>
		public GetValueFromUserWidow(string text, string ok_BtnTxt, string defaultValue)
		{
			InitializeComponent();
			Title = text;
			OK_btnTxt.Text = ok_BtnTxt;
			UserAnswer = false;
			inputValue.Text = defaultValue;
			Value = defaultValue;
		}

		private void OK_btn_Click(object sender, RoutedEventArgs e)
		{
			// An empty or null value counts as a refusal even when OK is pressed.
			UserAnswer = string.IsNullOrEmpty(Value) ? false : true;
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
