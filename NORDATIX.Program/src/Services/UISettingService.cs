/*
 * Moves user UI settings between serialized text and objects through SettingService, builds a
 * default layout from node view models, and renders a setting tree into WPF controls.
 * CreateDefault puts each input node in column 0 and each button node in column 1, one per row.
 * TranslateSettingToXAML wraps a title and the output of CreateGrid in a ScrollViewer. CreateGrid
 * recurses through nested grids, looks up each input's and button's node by NodeId, stores it in
 * DataContext and binds text boxes, sliders and button commands to it. Border, margin and radius
 * strings are read as comma-separated integers.
 */
using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.ViewModels;
using NORDATIX.Program.ViewModels.Nodes;
using NORDATIX.Program.Views.Components;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GridCol = System.Windows.Controls.ColumnDefinition;
using GridRow = System.Windows.Controls.RowDefinition;

namespace NORDATIX.Program.Services
{
	internal class UISettingService
	{
		/// <summary>
		/// Reads text written by GetXMLCode back into a setting object.
		/// </summary>
		public static UserUISetting GetSetting(string userUISettingStr)
		{
			return SettingService.Deserialize<UserUISetting>(userUISettingStr);
		}

		public static UserUISetting CreateDefault(IEnumerable<NodeItemViewModelBase> allInputsNodes, string path)
		{
			UserUISetting userUISetting = new UserUISetting();

			userUISetting.FontSize = 16;
			userUISetting.FontWeight = 300;
			// The title is the last segment of the path, so "C:\work\plan.xml" gives "plan.xml".
			userUISetting.Title = Path.GetFileName(path);

			// The main grid starts at one column and one row; the counts are adjusted after the
			// nodes are placed.
			GridUISet gridUISet = new GridUISet();
			gridUISet.ColumnCount = 1;
			gridUISet.RowCount = 1;
			gridUISet.FontSize = 14;
			gridUISet.FontWeight = 200;

			var inputs = new List<InputUISet>();
			int row = 0;
			// Each node implementing INodeWithInput takes the next row of column 0; NodeType.Value
			// requires every such node to have a node type set.
			foreach (var input in allInputsNodes.Where(x => x is INodeWithInput))
			{
				var inputUISet = new InputUISet();

				inputUISet.NodeId = input.Id;
				inputUISet.Column = 0;
				inputUISet.Row = row;
				inputUISet.Name = input.Name;
				inputUISet.FontSize = gridUISet.FontSize;
				inputUISet.FontWeight = gridUISet.FontWeight;
				inputUISet.NodeType = input.NodeInfo.NodeType.Value;

				inputs.Add(inputUISet);
				row++;
			}

			var buttons = new List<ButtonUISet>();
			// Row restarts at 0 so buttons line up beside the inputs in column 1.
			row = 0;
			foreach (var button in allInputsNodes.Where(x => x.NodeInfo.NodeType == Models.Nodes.NodeType.Button))
			{
				ButtonUISet buttonUISet = new ButtonUISet();
				buttonUISet.NodeId = button.Id;
				buttonUISet.Column = 1;
				buttonUISet.Row = row;
				buttonUISet.Name = button.Name;
				buttonUISet.FontSize = gridUISet.FontSize;
				buttonUISet.FontWeight = gridUISet.FontWeight;

				buttons.Add(buttonUISet);
				row++;
			}
			// The second column is added only when at least one button node exists.
			if (buttons.Any())
			{
				gridUISet.ColumnCount++;
			}
			// With more inputs than buttons the row count is the input count; otherwise it is the
			// button count plus one. For example, 3 inputs and 1 button give 3, 2 and 2 give 3,
			// and no nodes at all give 1.
			gridUISet.RowCount = inputs.Count > buttons.Count ? inputs.Count : buttons.Count + 1;


			userUISetting.MainGrid = gridUISet;
			gridUISet.Inputs = inputs;
			gridUISet.Buttons = buttons;

			return userUISetting;
		}

		public static string GetXMLCode(UserUISetting userUISetting)
		{
			return SettingService.Serialize(userUISetting);
		}

		/// <summary>
		/// Builds a two-row root grid: an auto-height row for the title and a star row that fills
		/// the rest with the rendered main grid.
		/// </summary>
		public static UIElement TranslateSettingToXAML(IEnumerable<NodeItemViewModelBase> allInputsNodes, UserUISetting userUISetting)
		{
			Grid mainGrid = new Grid();
			RowDefinition row = new RowDefinition();
			row.Height = GridLength.Auto;
			mainGrid.RowDefinitions.Add(row);
			mainGrid.RowDefinitions.Add(new RowDefinition());

			// A blank background is skipped; an unparsable one yields a null brush from
			// TryGetColor, leaving the root grid with no background.
			if (!string.IsNullOrEmpty(userUISetting.MainGrid.Background?.Trim()))
			{
				TryGetColor(userUISetting.MainGrid.Background, out Brush color);
				mainGrid.Background = color;
			}

			// The title has no row set, so it sits in the auto-height row 0.
			TextBlock title = new TextBlock();
			title.Text = userUISetting.Title;
			title.FontSize = userUISetting.FontSize;
			title.HorizontalAlignment = HorizontalAlignment.Center;
			mainGrid.Children.Add(title);

			// The wrapper grid goes in row 1, below the title.
			Grid grid = new Grid();
			Grid.SetRow(grid, 1);
			Grid.SetColumn(grid, 1);
			var gridUI = CreateGrid(allInputsNodes, userUISetting.MainGrid);
			grid.Children.Add(gridUI);
			mainGrid.Children.Add(grid);

			// The ScrollViewer lets a layout taller than the view be scrolled.
			ScrollViewer scrollViewer = new ScrollViewer();
			scrollViewer.Content = mainGrid;
			return scrollViewer;
		}

		/// <summary>
		/// Builds nested grids first, then inputs, then buttons, each positioned by its own Row and
		/// Column; returns either the grid or a Border around it, and the parent places whichever
		/// comes back.
		/// </summary>
		private static UIElement CreateGrid(IEnumerable<NodeItemViewModelBase> allInputsNodes, GridUISet gridUISet)
		{
			Grid grid = new Grid();
			SetGridPosition(gridUISet, grid);

			// An unparsable background gives a null brush, so the grid has none.
			TryGetColor(gridUISet.Background, out Brush brush);
			grid.Background = brush;
			// Column and row definitions are all equal star sizes.
			for (int i = 0; i < gridUISet.ColumnCount; i++)
			{
				grid.ColumnDefinitions.Add(new GridCol());
			}
			for (int i = 0; i < gridUISet.RowCount; i++)
			{
				grid.RowDefinitions.Add(new GridRow());
			}
			foreach (var gridInput in gridUISet.Grids)
			{
				var child = CreateGrid(allInputsNodes, gridInput);
				grid.Children.Add(child);
			}
			foreach (var input in gridUISet.Inputs)
			{
				// Only Text, Number and NumberSlider inputs are rendered; any other type produces
				// nothing.
				if (input.NodeType == Models.Nodes.NodeType.Text || input.NodeType == Models.Nodes.NodeType.Number || input.NodeType == Models.Nodes.NodeType.NumberSlider)
				{
					// The node is found by NodeId; with no match DataContext is null.
					input.DataContext = allInputsNodes.FirstOrDefault(x => x.Id == input.NodeId);
					// Two rows: the label above the editor.
					Grid inputGrid = new Grid();
					inputGrid.RowDefinitions.Add(new RowDefinition());
					inputGrid.RowDefinitions.Add(new RowDefinition());
					SetGridPosition(input, inputGrid);

					TextBlock label = new TextBlock();
					label.Text = input.Name;
					label.FontSize = input.FontSize;
					label.FontWeight = FontWeight.FromOpenTypeWeight(input.FontWeight);
					Grid.SetRow(label, 0);
					inputGrid.Children.Add(label);

					if (input.NodeType == Models.Nodes.NodeType.Text || input.NodeType == Models.Nodes.NodeType.Number)
					{

						TextBox textBox = new TextBox();
						textBox.FontSize = input.FontSize;
						// Fills the box from the node's current value on Loaded. The TextChanged
						// handler is already attached by then, so this also runs it once, writing
						// the value back and colouring the border.
						textBox.Loaded += (s, e) =>
						{
							textBox.Text = ((input.DataContext as INodeWithInput)?.GetInputValue())?.ToString();
						};
						Grid.SetRow(textBox, 1);
						inputGrid.Children.Add(textBox);
						// Writes each edit to the node: Text as a string, Number through
						// Double.Parse with the current culture. Success turns the border green;
						// any exception, such as "abc" or empty text for a Number, or a null
						// DataContext, turns it red.
						textBox.TextChanged += (s, e) =>
						{
							try
							{
								if (input.NodeType == Models.Nodes.NodeType.Text)
								{
									(input.DataContext as INodeWithInput<string>).InputValue = textBox.Text;
								}
								else if (input.NodeType == Models.Nodes.NodeType.Number)
								{
									(input.DataContext as INodeWithInput<double>).InputValue = Double.Parse(textBox.Text);
								}
								textBox.BorderBrush = new SolidColorBrush(Colors.Green);
							}
							catch
							{
								textBox.BorderBrush = new SolidColorBrush(Colors.Red);
							}
						};
					}
					else if (input.NodeType == Models.Nodes.NodeType.NumberSlider)
					{
						// Подключить NumberSlider
						NumberSliderInput sliderInput = new NumberSliderInput();
						// If the node is not a slider view model, continue skips the whole input,
						// label included, so nothing for it appears.
						if (!(input.DataContext is NodeNumberSliderViewModel numberSlider))
						{
							continue;
						}
						sliderInput.DataContext = numberSlider;
						Grid.SetRow(sliderInput, 1);
						inputGrid.Children.Add(sliderInput);
					}

					TryGetColor(input.Background, out Brush color);
					inputGrid.Background = color;

					// With a non-blank BorderThickness the input grid goes inside a Border that
					// takes the grid position, margin, colour and radius, and the grid clips its
					// content to its bounds.
					if (!string.IsNullOrEmpty(input.BorderThickness?.Trim()))
					{
						Border border = new Border();
						SetBorder(input, border);

						inputGrid.ClipToBounds = true;
						SetGridPosition(input, border);

						border.Child = inputGrid;
						grid.Children.Add(border);
					}
					else
					{
						// Without a border the margin goes on the input grid itself.
						inputGrid.Margin = GetThickness(input.Margin);
						grid.Children.Add(inputGrid);
					}
				}
			}
			foreach (var btn in gridUISet.Buttons)
			{
				// A button's node is found by NodeId, as an input's is.
				btn.DataContext = allInputsNodes.FirstOrDefault(x => x.Id == btn.NodeId);
				// A button whose node was deleted or is no longer a button node is skipped, as a
				// slider input is.
				if (!(btn.DataContext is NodeButtonViewModel buttonNode))
				{
					continue;
				}
				Button button = new Button();
				button.Content = btn.Name;
				button.FontSize = btn.FontSize;
				TryGetColor(btn.Background, out Brush background);
				button.Background = background;
				button.Margin = GetThickness(btn.Margin);
				TryGetColor(btn.BorderColor, out Brush borderColor);
				button.BorderBrush = borderColor;
				// A corner radius is added only when BorderRadius is non-blank, through a style for
				// the Border of the button's template, filled before it is put in use.
				if (!string.IsNullOrEmpty(btn.BorderRadius?.Trim()))
				{
					Style style = new Style(typeof(Border));
					style.Setters.Add(new Setter(Border.CornerRadiusProperty, GetCornerRadius(btn.BorderRadius)));
					button.Resources.Add(typeof(Border), style);
				}
				// Clicking runs the node's own command, and its CanExecute enables or disables the
				// button.
				button.Command = buttonNode.ExecuteCommand;
				SetGridPosition(btn, button);
				grid.Children.Add(button);
			}

			// The grid itself is wrapped the same way as an input when its own BorderThickness is
			// non-blank, and the Border is returned in its place.
			if (!string.IsNullOrEmpty(gridUISet.BorderThickness?.Trim()))
			{
				Border border = new Border();
				SetBorder(gridUISet, border);
				SetGridPosition(gridUISet, border);

				grid.ClipToBounds = true;
				border.Child = grid;
				return border;
			}
			return grid;
		}

		/// <summary>
		/// Row and Column are always set; spans only when positive, so an unset 0 keeps WPF's
		/// default span of 1.
		/// </summary>
		private static void SetGridPosition(BaseUISet input, UIElement element)
		{
			Grid.SetRow(element, input.Row);
			Grid.SetColumn(element, input.Column);
			if (input.RowSpan > 0)
			{
				Grid.SetRowSpan(element, input.RowSpan);
			}
			if (input.ColumnSpan > 0)
			{
				Grid.SetColumnSpan(element, input.ColumnSpan);
			}
		}

		private static void SetBorder(BaseUISet input, Border border)
		{
			border.BorderThickness = GetThickness(input.BorderThickness);
			TryGetColor(input.BorderColor, out Brush color);
			border.BorderBrush = color;
			border.Margin = GetThickness(input.Margin);
			border.CornerRadius = GetCornerRadius(input.BorderRadius);
		}

		/// <summary>
		/// ColorConverter accepts names such as "Red" and hex such as "#FF0000"; any failure is
		/// swallowed and leaves brush null.
		/// </summary>
		private static void TryGetColor(string? colorStr, out Brush? brush)
		{
			brush = null;
			try
			{
				Color color = (Color)ColorConverter.ConvertFromString(colorStr);
				brush = new SolidColorBrush(color);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Parses comma-separated integers into corners (top-left, top-right, bottom-right,
		/// bottom-left). Blank input, all values zero or below, or five or more values give 0; a
		/// non-integer item makes int.Parse throw, which is not caught here.
		/// </summary>
		private static CornerRadius GetCornerRadius(string cornerRadius)
		{
			if (string.IsNullOrEmpty(cornerRadius?.Trim())) return new CornerRadius(0);

			var thicks = cornerRadius.Split(',').Select(x => int.Parse(x)).ToList();
            if (thicks.Any(x => x > 0))
            {
                if (thicks.Count == 1)
                {
                    return new CornerRadius(thicks.First());
                }
                else if (thicks.Count == 2)
                {
                    // Two values alternate, so "4,8" gives top-left 4, top-right 8, bottom-right
                    // 4, bottom-left 8.
                    int top = thicks.First();
                    int bot = thicks.Last();
                    return new CornerRadius(top, bot, top, bot);
                }
                else if (thicks.Count == 3)
                {
                    // Three values fill the first three corners and set bottom-left to 0.
                    int left = thicks[0];
                    int top = thicks[1];
                    int right = thicks[2];
                    return new CornerRadius(left, top, right, 0);
                }
                else if (thicks.Count == 4)
                {
                    int left = thicks[0];
                    int top = thicks[1];
                    int right = thicks[2];
                    int bot = thicks[3];
                    return new CornerRadius(left, top, right, bot);
                }
            }
			return new CornerRadius(0);
        }

		/// <summary>
		/// Same parsing as GetCornerRadius, producing a Thickness of left, top, right, bottom;
		/// blank or all non-positive values give 0.
		/// </summary>
		private static Thickness GetThickness(string thickness)
		{
			if (string.IsNullOrEmpty(thickness?.Trim())) return new Thickness(0);

			var thicks = thickness.Split(',').Select(x => int.Parse(x)).ToList();
			if (thicks.Any(x => x > 0))
			{
				if (thicks.Count == 1)
				{
					return new Thickness(thicks.First());
				}
				else if (thicks.Count == 2)
				{
					// Two values alternate, so "4,8" gives left 4, top 8, right 4, bottom 8, and
					// "0,5" gives top and bottom 5.
					int top = thicks.First();
					int bot = thicks.Last();
					return new Thickness(top, bot, top, bot);
				}
				else if (thicks.Count == 3)
				{
					// Three values fill left, top and right and set bottom to 0.
					int left = thicks[0];
					int top = thicks[1];
					int right = thicks[2];
					return new Thickness(left, top, right, 0);
				}
				else if (thicks.Count == 4)
				{
					int left = thicks[0];
					int top = thicks[1];
					int right = thicks[2];
					int bot = thicks[3];
					return new Thickness(left, top, right, bot);
				}
			}
			return new Thickness(0);
		}
	}

}
