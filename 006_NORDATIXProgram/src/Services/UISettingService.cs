using NORDATIX.Program.Models.Nodes;
using NORDATIX.Program.Models.UISetting;
using NORDATIX.Program.ViewModels.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using INodeBase = NORDATIX.Program.Models.Nodes.INodeBase;

namespace NORDATIX.Program.Services
{
    class UISettingService
    {
        public static UserUISetting GetSetting(string userUISettingStr)
        {
            return SettingService.Deserialize<UserUISetting>(userUISettingStr);
        }

        public static UserUISetting CreateDefault(IEnumerable<NodeItemViewModelBase> allInputsNodes, string path)
        {
            var userUISetting = new UserUISetting()
            {
                FontSize = 16,
                FontWeight = 300,
                Title = System.IO.Path.GetFileName(path),
            };
            var mainGridUISet = new GridUISet()
            {
                ColumnCount = 1,
                RowCount = 1,
                FontSize = 14,
                FontWeight = 200,
            };
            var inputsUIs = new List<InputUISet> { };
            int RowIndex = 0;
            foreach (var input in allInputsNodes.Where(x => x is INodeWithInput))
            {
                inputsUIs.Add(new InputUISet()
                {
                    NodeId = input.Id,
                    Column = 0,
                    Row = RowIndex,
                    Name = input.Name,
                    FontSize = mainGridUISet.FontSize,
                    FontWeight = mainGridUISet.FontWeight,
                    NodeType = input.NodeInfo.NodeType.Value
                });
                RowIndex++;
            }
            var buttonUIs = new List<ButtonUISet>();
            RowIndex = 0;
            foreach(var btn in allInputsNodes.Where(x => x.NodeInfo.NodeType == NodeType.Button))
            {
                buttonUIs.Add(new ButtonUISet()
                {
                    NodeId = btn.Id,
                    Column = 1,
                    Row = RowIndex,
                    Name = btn.Name,
                    FontSize = mainGridUISet.FontSize,
                    FontWeight = mainGridUISet.FontWeight
                });
                RowIndex++;
            }
            if (buttonUIs.Any())
            {
                mainGridUISet.ColumnCount++;
            }
            mainGridUISet.RowCount = inputsUIs.Count > buttonUIs.Count ? inputsUIs.Count : buttonUIs.Count + 1;
            userUISetting.MainGrid = mainGridUISet;
            mainGridUISet.Inputs = inputsUIs;
            mainGridUISet.Buttons = buttonUIs;
            return userUISetting;
        }

        public static string GetXMLCode(UserUISetting userUISetting)
        {
            return SettingService.Serialize(userUISetting);
        }

        public static UIElement TranslateSettingToXAML(IEnumerable<NodeItemViewModelBase> allInputsNodes, UserUISetting userUISetting)
        {
            var mainGrid = new Grid();
            var titleRow = new RowDefinition() { Height = GridLength.Auto };
            mainGrid.RowDefinitions.Add(titleRow);
            mainGrid.RowDefinitions.Add(new RowDefinition() { });
            if (!string.IsNullOrEmpty(userUISetting.MainGrid.Background?.Trim()))
            {
                TryGetColor(userUISetting.MainGrid.Background, out var brush);
                mainGrid.Background = brush;
            }
            var title = new TextBlock()
            {
                Text = userUISetting.Title,
                FontSize = userUISetting.FontSize,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            mainGrid.Children.Add(title);
            var gridWrapper = new Grid();
            Grid.SetRow(gridWrapper, 1);
            Grid.SetColumn(gridWrapper, 1);
            var mainGridUI = CreateGrid(allInputsNodes, userUISetting.MainGrid);
            gridWrapper.Children.Add(mainGridUI);
            mainGrid.Children.Add(gridWrapper);
            var scrollViewer = new ScrollViewer
            {
                Content = mainGrid
            };

            return scrollViewer;
        }

        private static UIElement CreateGrid(IEnumerable<NodeItemViewModelBase> allInputsNodes, GridUISet gridUISet)
        {
            var grid = new Grid();
            SetGridPosition(gridUISet, grid);
            TryGetColor(gridUISet.Background, out var background);
            grid.Background = background;
            for (int i = 0; i < gridUISet.ColumnCount; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition() { });
            }
            for (int i = 0; i < gridUISet.RowCount; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition() { });
            }
            foreach (var subGridUISet in gridUISet.Grids)
            {
                var subGrid = CreateGrid(allInputsNodes, subGridUISet);
                grid.Children.Add(subGrid);
            }
            foreach (var input in gridUISet.Inputs)
            {
                if (input.NodeType != NodeType.Text && input.NodeType != NodeType.Number && input.NodeType != NodeType.NumberSlider ) continue;
                input.DataContext = allInputsNodes.FirstOrDefault(x => x.Id == input.NodeId);
                var sp = new Grid();
                sp.RowDefinitions.Add(new RowDefinition() { });
                sp.RowDefinitions.Add(new RowDefinition() { });
                SetGridPosition(input, sp);
                var label = new TextBlock
                {
                    Text = input.Name,
                    FontSize = input.FontSize,
                    FontWeight = FontWeight.FromOpenTypeWeight(input.FontWeight)
                };
                Grid.SetRow(label, 0);
                sp.Children.Add(label);
                if (input.NodeType == NodeType.Text || input.NodeType == NodeType.Number)
                {
                    var textBox = new TextBox()
                    {
                        FontSize = input.FontSize,
                    };
                    textBox.Loaded += (s, e) =>
                    {
                        textBox.Text = (input.DataContext as INodeWithInput)?.GetInputValue()?.ToString();
                    };
                    Grid.SetRow(textBox, 1);
                    sp.Children.Add(textBox);
                    textBox.TextChanged += (s,e) =>
                    {
                        try
                        {
                            if (input.NodeType == NodeType.Text)
                            {
                                (input.DataContext as INodeWithInput<string>).InputValue = textBox.Text;
                            }
                            else if (input.NodeType == NodeType.Number)
                            {
                                (input.DataContext as INodeWithInput<double>).InputValue = double.Parse(textBox.Text);
                            }
                            textBox.BorderBrush = new SolidColorBrush(Colors.Green);
                        }
                        catch
                        {
                            textBox.BorderBrush = new SolidColorBrush(Colors.Red);
                        }
                    };
                }
                else if (input.NodeType == NodeType.NumberSlider)
                {
                    var numberSliderInput= new Views.Components.NumberSliderInput();
                    if ((input.DataContext as NodeNumberSliderViewModel) is not NodeNumberSliderViewModel nodeNumberSliderViewModel) continue;
                    numberSliderInput.DataContext = nodeNumberSliderViewModel;
                    Grid.SetRow(numberSliderInput, 1);
                    sp.Children.Add(numberSliderInput);
                }
                TryGetColor(input.Background, out var brush);
                sp.Background = brush;
                if (!string.IsNullOrEmpty(input.BorderThickness?.Trim()))
                {
                    var border = new Border();
                    SetBorder(input, border);
                    sp.ClipToBounds = true;
                    SetGridPosition(input, border);
                    border.Child = sp;
                    grid.Children.Add(border);
                }
                else
                {
                    sp.Margin = GetThickness(input.Margin);
                    grid.Children.Add(sp);
                }
            }
            foreach (var btn in gridUISet.Buttons)
            {
                btn.DataContext = btn.DataContext = allInputsNodes.FirstOrDefault(x => x.Id == btn.NodeId);
                var button = new Button()
                {
                    Content = btn.Name,
                    FontSize = btn.FontSize,
                };
                TryGetColor(btn.Background, out var background1);
                button.Background = background1;
                button.Margin = GetThickness(btn.Margin);
                TryGetColor(btn.BorderColor, out var borderColor);
                button.BorderBrush = borderColor;
                if (!string.IsNullOrEmpty(btn.BorderRadius?.Trim()))
                {
                    button.Style = new Style(typeof(Button));
                    button.Style.Setters.Add(new Setter(Border.CornerRadiusProperty, GetCornerRadius(btn.BorderRadius)));
                }
                button.Command = (btn.DataContext as NodeButtonViewModel).ExecuteCommand;
                SetGridPosition(btn, button);
                grid.Children.Add(button);
            }
            if (!string.IsNullOrEmpty(gridUISet.BorderThickness?.Trim()))
            {
                var border = new Border();
                SetBorder(gridUISet, border);
                SetGridPosition(gridUISet, border);
                grid.ClipToBounds = true;
                border.Child = grid;
                return border;
            }
            return grid;
        }

        private static void SetGridPosition(BaseUISet input, UIElement element)
        {
            Grid.SetRow(element, input.Row);
            Grid.SetColumn(element, input.Column);
            if (input.RowSpan > 0)
                Grid.SetRowSpan(element, input.RowSpan);
            if(input.ColumnSpan > 0)
                Grid.SetColumnSpan(element, input.ColumnSpan);
        }

        private static void SetBorder(BaseUISet input, Border border)
        {
            border.BorderThickness = GetThickness(input.BorderThickness);
            TryGetColor(input.BorderColor, out var brush);
            border.BorderBrush = brush;
            border.Margin = GetThickness(input.Margin);
            border.CornerRadius = GetCornerRadius(input.BorderRadius);
        }

        private static void TryGetColor(string colorStr, out Brush brush)
        {
            brush = null;
            try
            {
                var color = (Color)ColorConverter.ConvertFromString(colorStr);
                brush = new SolidColorBrush(color);
            }
            catch { }
        }

        private static CornerRadius GetCornerRadius(string cornerRadius)
        {
            if (string.IsNullOrEmpty(cornerRadius?.Trim())) return default;
            var r = cornerRadius.Split(',').Select(x => int.Parse(x)).ToList();
            if (r.Any(x => x > 0))
            {
                if (r.Count == 1)
                    return new CornerRadius(r.First());
                if (r.Count == 2)
                    return new CornerRadius(r.First(), r.Last(), r.First(), r.Last());
                if (r.Count == 3)
                {
                    var left = r[0];
                    var topRight = r[1];
                    var bottom = r[2];
                    return new CornerRadius(left, topRight, bottom, 0);
                }
                if (r.Count == 4)
                {
                    var left = r[0];
                    var topRight = r[1];
                    var bottomRight = r[2];
                    var bottomLeft = r[3];
                    return new CornerRadius(left, topRight, bottomRight, bottomLeft);
                }
            }
            return new CornerRadius(0);
        }

        private static Thickness GetThickness(string thickness)
        {
            if(string.IsNullOrEmpty(thickness?.Trim())) return default;
            var r = thickness.Split(',').Select(x => int.Parse(x)).ToList();
            if (r.Any(x => x > 0))
            {
                if (r.Count == 1)
                    return new Thickness(r.First());
                if (r.Count == 2)
                    return new Thickness(r.First(), r.Last(), r.First(), r.Last());
                if (r.Count == 3)
                {
                    var left = r[0];
                    var topRight = r[1];
                    var bottom = r[2];
                    return new Thickness(left, topRight, bottom, 0);
                }
                if (r.Count == 4)
                {
                    var left = r[0];
                    var topRight = r[1];
                    var bottomRight = r[2];
                    var bottomLeft = r[3];
                    return new Thickness(left, topRight, bottomRight, bottomLeft);
                }
            }
            return new Thickness(0);
        }
    }
}
