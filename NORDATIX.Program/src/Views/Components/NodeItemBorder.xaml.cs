/*
 * User control that hosts one UIElement in a Child dependency property; the ContentProperty
 * attribute sends XAML content between its tags into Child, and registration lets Child be bound
 * or styled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeItemBorder.xaml
    /// </summary>
    [ContentProperty(nameof(Child))]
    public partial class NodeItemBorder : UserControl {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(NodeItemBorder));

        public NodeItemBorder() {
            InitializeComponent();
        }

        public UIElement Child {
            get => (UIElement)GetValue(ChildProperty);
            set => SetValue(ChildProperty, value);
        }
    }
}
