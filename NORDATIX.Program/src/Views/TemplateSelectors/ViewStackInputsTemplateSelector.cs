/*
 * Picks the data template for an input node view model by testing its type in order. String inputs
 * get Simple_Text; bool inputs get Simple_Bool; the button view model gets Button; anything
 * unmatched gets Loaded.
 */
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.ViewModels.Nodes;
using System.Windows;
using System.Windows.Controls;

namespace NORDATIX.Program.Views.TemplateSelectors
{
	internal class ViewStackInputsTemplateSelector : DataTemplateSelector

	{
		public DataTemplate Simple_Text { get; set; }
		public DataTemplate Simple_Number { get; set; }
		public DataTemplate Simple_Bool { get; set; }
		public DataTemplate Slider_Number { get; set; }
		public DataTemplate Button { get; set; }
		public DataTemplate Loaded { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is INodeWithInput<string>)
				return Simple_Text;

			// Double inputs choose by concrete type; a double input of any other type falls
			// through the later checks, normally ending on Loaded.
			if (item is INodeWithInput<double>)
			{
				if (item is NodeSimpleInputViewModel<double>)
					return Simple_Number;

				if (item is NodeNumberSliderViewModel)
					return Slider_Number;
			}

			if (item is INodeWithInput<bool>)
				return Simple_Bool;

			if (item is NodeButtonViewModel)
				return Button;

			return Loaded;
		}
	}
}
