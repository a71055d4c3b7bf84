/*
 * Snaps each slider change to a multiple of the view model's Step, kept to as many decimals as
 * Step shows.
 */
using System;
using System.Windows.Controls;
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NumberSliderInput.xaml
    /// </summary>
    public partial class NumberSliderInput : UserControl {
        public NumberSliderInput() {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            var slider = sender as Slider;
            var context = DataContext as NodeNumberSliderViewModel;
            int decimalPlaces = CountDecimalPlaces(context.Step);
            // Example: Step 0.25 and new value 0.6 give 0.6/0.25 = 2.4, rounded to 2, times 0.25 =
            // 0.5, kept to 2 places.
            slider.Value = Math.Round(Math.Round(e.NewValue / context.Step) * context.Step, decimalPlaces);
        }

        private int CountDecimalPlaces(double number) {
            // Splits on either separator because ToString follows the current culture.
            string[] parts = number.ToString().Split(new char[] { '.', ',' });
            if (parts.Length == 2) {
                return parts[1].Length;
            }
            else {
                return 0;
            }
        }
    }
}
