using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeInputsAllView.xaml
    /// </summary>
    public partial class NodeInputsAllView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeInputsAllView.xaml; no code-behind logic.
        /// </summary>
        public NodeInputsAllView() {
            InitializeComponent();
        }
    }
}
