using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeNumberSliderView.xaml
    /// </summary>
    public partial class NodeNumberSliderView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeNumberSliderView.xaml; no code-behind logic.
        /// </summary>
        public NodeNumberSliderView() {
            InitializeComponent();
        }
    }
}
