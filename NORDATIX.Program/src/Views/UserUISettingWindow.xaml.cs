using System.Windows;

namespace NORDATIX.Program.Views
{
	/// <summary>
	/// Редактор пользовательского интерфейса: XML слева, предпросмотр в ViewResult справа
	/// </summary>
	public partial class UserUISettingWindow : Window
	{
		public UserUISettingWindow()
		{
			InitializeComponent();
		}
	}
}
