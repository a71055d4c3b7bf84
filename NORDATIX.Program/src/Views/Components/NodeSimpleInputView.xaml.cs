using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeSimpleInputView.xaml
    /// </summary>
    public partial class NodeSimpleInputView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeSimpleInputView.xaml; no code-behind logic.
        /// </summary>
        public NodeSimpleInputView() {
            InitializeComponent();
        }
    }
}
