using System.Windows;

namespace NORDATIX.Program.Views
{
	/// <summary>
	/// Логика взаимодействия для View3DSettingsWindow.xaml
	/// </summary>
	public partial class View3DSettingsWindow : Window
	{
		/// <summary>
		/// Code-behind only loads the XAML.
		/// </summary>
		public View3DSettingsWindow()
		{
			InitializeComponent();
		}
	}
}
