using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components.Code {
    /// <summary>
    /// Логика взаимодействия для NodePythonCodeView.xaml
    /// </summary>
    public partial class NodePythonCodeView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodePythonCodeView.xaml; no code-behind logic.
        /// </summary>
        public NodePythonCodeView() {
            InitializeComponent();
        }
    }
}
