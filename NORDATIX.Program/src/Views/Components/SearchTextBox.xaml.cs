/*
 * Text box with a placeholder label and search icon that are hidden while any text is entered and
 * shown again when it is emptied; Hidden rather than Collapsed keeps their layout space.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для SearchTextBox.xaml
    /// </summary>
    public partial class SearchTextBox : UserControl {
        public SearchTextBox() {
            InitializeComponent();
            searchTBox.TextChanged += (s, e) => {
                if (searchTBox.Text.Length > 0) {
                    searchTBlock.Visibility = Visibility.Hidden;
                    searchImage.Visibility = Visibility.Hidden;
                } else {
                    searchTBlock.Visibility = Visibility.Visible;
                    searchImage.Visibility = Visibility.Visible;
                }
            };
        }
    }
}
