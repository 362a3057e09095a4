/*
 * Builds a WPF settings panel by reflection. Generate collects the browsable, Display-annotated
 * public properties of T that come from the TelreVan.NT8.dll module, groups them by Display group
 * name and orders them by Display order. Each group becomes an expanded Expander holding a
 * two-column UniformGrid of label and editor pairs, all bound to the given indicator.
 * GenerateUIElement picks the editor by property type. The nested EnumValues and EnumDDL supply
 * and convert the choices for enum drop-downs.
 */
using SysAttr = System.Attribute;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System;
using System.Windows.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;

namespace TelreVan.NT8 {
	public class UIModel {

		private class Settings : Dictionary<int, Setting> {}
		private class Setting {
			public PropertyInfo		Property;
			public DisplayAttribute displayAttribute;
		}

		private class EnumValues {
			private readonly Type type;

			public EnumValues(Type type) {
				this.type = type;
			}

			/// <summary>
			/// Boxed members of the enum, ordered by underlying value, used as the combo box items.
			/// </summary>
			public object ProvideValues {
				get { return Enum.GetValues(type).Cast<object>().ToList(); }
			}
		}

		public static void Generate<T>(StackPanel panel, CoreIndicator model) {
			var groups = new Dictionary<string, Settings>();

			foreach (var prop in typeof(T).GetProperties()) {
				if (prop.Module.Name != "TelreVan.NT8.dll") continue;
				bool browsable = true;
				DisplayAttribute	displayAttribute = null;

				var attrs = prop.GetCustomAttributes(true);
				if (attrs == null || attrs.Length == 0) continue;
				foreach (var attr in attrs) {
					if (attr is BrowsableAttribute) {
						browsable = ((BrowsableAttribute)attr).Browsable;
					}
					else if (attr is DisplayAttribute) {
						displayAttribute = (DisplayAttribute)attr;
					}
				}

				// Properties with no custom attributes are skipped. Browsable(false) hides a
				// property even when it has a Display attribute.
				if (displayAttribute == null || ! browsable) continue;

				Settings groupSettings;
				// A missing group name maps to the empty-string group and a missing order to 0.
				// Two properties with the same group and order keep only the one read last.
				if (! groups.TryGetValue(displayAttribute.GroupName ?? "", out groupSettings)) groups[displayAttribute.GroupName ?? ""] = groupSettings = new Settings();

				groupSettings[displayAttribute.GetOrder() ?? 0] = new Setting{
					Property			= prop,
					displayAttribute	= displayAttribute,
				};
			}

			var orderedData = from kv in groups orderby kv.Key select kv;
			foreach (var settingsGroup in orderedData) {
				var expander = new Expander {
					Header		= settingsGroup.Key,
					IsExpanded	= true,
				};

				// UniformGrid fills cells in the order children are added. Each label therefore
				// lands in the left cell and its editor in the right cell of the same row.
				var grid = new UniformGrid{
					Rows		= settingsGroup.Value.Keys.Count(),
					Columns		= 2,
					DataContext	= model,
				};
				expander.Content = grid;

				var orderedProps = from kv in settingsGroup.Value orderby kv.Key select kv;
				int row = 0;
				foreach (var propOrder in orderedProps) {
					var label 			= new Label {
						Content		 = propOrder.Value.displayAttribute.Name,
						Foreground	 = Brushes.Gray,
					};
					grid.Children.Add(label);
					Grid.SetRow(label, row);
					Grid.SetColumn(label, 0);

					var uiElem		= GenerateUIElement(model, propOrder.Value.Property);
					// Unsupported property types get an empty placeholder, which keeps the label
					// and editor pairs aligned.
					if (uiElem == null) uiElem = new StackPanel();

					grid.Children.Add(uiElem);
					Grid.SetRow(uiElem, row);
					Grid.SetColumn(uiElem, 1);
					row++;
				}

				panel.Children.Add(expander);
			}
		}
		private static UIElement GenerateUIElement(CoreIndicator coreIndicator, PropertyInfo propertyInfo) {
			UIElement control = null;

			var binding = new Binding(propertyInfo.Name){
				Source = coreIndicator
			};

			// Numbers and strings are edited as text, and the binding converts the text back to
			// the property type.
			if (propertyInfo.PropertyType == typeof(string)
			||  propertyInfo.PropertyType == typeof(int)
			||  propertyInfo.PropertyType == typeof(long)
			||  propertyInfo.PropertyType == typeof(double))
			{
				var textBox		= new TextBox();
				control = textBox;
				textBox.SetBinding(TextBox.TextProperty, binding);
			}
			else if (propertyInfo.PropertyType == typeof(bool)) {
				var checkBox	= new CheckBox();
				control = checkBox;
				checkBox.SetBinding(CheckBox.IsCheckedProperty, binding);
			}
			else if (propertyInfo.PropertyType.BaseType == typeof(Enum)) {
				var context				= new EnumValues(propertyInfo.PropertyType);
				var bindingDDP			= new Binding("ProvideValues"){
					Source = context
				};
				
				binding.Converter		= new EnumDDL();
				binding.ConverterParameter = propertyInfo.PropertyType;
				binding.Mode 			= BindingMode.TwoWay;

				var combobox			= new ComboBox{
					IsEditable = false
				};
				control = combobox;
				combobox.SetBinding(ItemsControl.ItemsSourceProperty, bindingDDP);
				combobox.SetBinding(Selector.SelectedValueProperty, binding);
				
			}
			return control;
			  
		}

		private class EnumDDL : IValueConverter {

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture ) {
				// A null value, or one that is not a member of the enum, shows as an empty string.
				if (value == null) return "";
				var enumType = parameter as Type;
				foreach(var item in Enum.GetValues(enumType)) {
					if (value.Equals(item)) return item;
				}
				return "";
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture ) {
				if (value == null) return null;
				var enumType = parameter as Type;
				foreach(var item in Enum.GetValues(enumType)) {
					// Matches by member name, so an unknown or empty selection gives null.
					if (value.ToString() == item.ToString()) return item;
				}
				return null;
			}
		}
	}
}
