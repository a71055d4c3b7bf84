using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeOutputView.xaml
    /// </summary>
    public partial class NodeOutputView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeOutputView.xaml; no code-behind logic.
        /// </summary>
        public NodeOutputView() {
            InitializeComponent();
        }
    }
}
