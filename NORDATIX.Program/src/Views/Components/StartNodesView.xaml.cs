using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для StartNodesView.xaml
    /// </summary>
    public partial class StartNodesView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in StartNodesView.xaml; no code-behind logic.
        /// </summary>
        public StartNodesView() {
            InitializeComponent();
        }
    }
}
