using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeCreateListView.xaml
    /// </summary>
    public partial class NodeCreateListView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeCreateListView.xaml; no code-behind logic.
        /// </summary>
        public NodeCreateListView() {
            InitializeComponent();
        }
    }
}
