using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeBooleanInputView.xaml
    /// </summary>
    public partial class NodeBooleanInputView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeBooleanInputView.xaml; no code-behind logic.
        /// </summary>
        public NodeBooleanInputView() {
            InitializeComponent();
        }
    }
}
