using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeWatchView.xaml
    /// </summary>
    public partial class NodeWatchView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeWatchView.xaml; no code-behind logic.
        /// </summary>
        public NodeWatchView() {
            InitializeComponent();
        }
    }
}
