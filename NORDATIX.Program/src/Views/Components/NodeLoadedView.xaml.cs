using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeLoadedView.xaml
    /// </summary>
    public partial class NodeLoadedView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeLoadedView.xaml; no code-behind logic.
        /// </summary>
        public NodeLoadedView() {
            InitializeComponent();
        }
    }
}
