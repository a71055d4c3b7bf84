using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeButtonView.xaml
    /// </summary>
    public partial class NodeButtonView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeButtonView.xaml; no code-behind logic.
        /// </summary>
        public NodeButtonView() {
            InitializeComponent();
        }
    }
}
