// Stand-in for Telerik UI for Xamarin's Telerik.XamarinForms.DataGrid assembly (no registry serves it).
// Only the types and members that TelreTo's report and menu pages use. RadDataGrid keeps its ItemsSource
// and GroupDescriptors; the column and style types only hold what the XAML sets. It draws nothing.
using System.Collections;
using System.Collections.ObjectModel;
using Telerik.XamarinForms.Common.Data;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    public enum DataGridUserSortMode { None, Single, Multiple }

    public enum DataGridUserFilterMode { Auto, Enabled, Disabled }

    public enum DataGridSelectionMode { None, Single, Multiple }

    public class RadDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadDataGrid), null);
        public static readonly BindableProperty AutoGenerateColumnsProperty = BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool), typeof(RadDataGrid), true);
        public static readonly BindableProperty UserSortModeProperty = BindableProperty.Create(nameof(UserSortMode), typeof(DataGridUserSortMode), typeof(RadDataGrid), DataGridUserSortMode.Single);
        public static readonly BindableProperty UserFilterModeProperty = BindableProperty.Create(nameof(UserFilterMode), typeof(DataGridUserFilterMode), typeof(RadDataGrid), DataGridUserFilterMode.Auto);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(DataGridSelectionMode), typeof(RadDataGrid), DataGridSelectionMode.Single);
        public static readonly BindableProperty AlternateRowBackgroundStyleProperty = BindableProperty.Create(nameof(AlternateRowBackgroundStyle), typeof(DataGridBorderStyle), typeof(RadDataGrid), null);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public DataGridUserSortMode UserSortMode { get => (DataGridUserSortMode)GetValue(UserSortModeProperty); set => SetValue(UserSortModeProperty, value); }
        public DataGridUserFilterMode UserFilterMode { get => (DataGridUserFilterMode)GetValue(UserFilterModeProperty); set => SetValue(UserFilterModeProperty, value); }
        public DataGridSelectionMode SelectionMode { get => (DataGridSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public DataGridBorderStyle AlternateRowBackgroundStyle { get => (DataGridBorderStyle)GetValue(AlternateRowBackgroundStyleProperty); set => SetValue(AlternateRowBackgroundStyleProperty, value); }

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        /// <summary>
        /// Only kept as a list here: a PropertyGroupDescriptor added to it groups nothing, while
        /// Telerik's grid groups its rows by each descriptor's PropertyName.
        /// </summary>
        public ObservableCollection<PropertyGroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<PropertyGroupDescriptor>();
    }

    public class DataGridBorderStyle
    {
        public Color BackgroundColor { get; set; }
    }

    public class DataGridColumnHeaderStyle
    {
        public Thickness BorderThickness { get; set; }
        public double TextFontSize { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public Thickness OptionsButtonMargin { get; set; }
        public Color OptionsButtonTextColor { get; set; }
        public double OptionsButtonFontSize { get; set; }
    }

    public class DataGridTextCellStyle
    {
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public abstract class DataGridColumn
    {
        public string HeaderText { get; set; }
        public DataGridColumnHeaderStyle HeaderStyle { get; set; }
        public bool CanUserFilter { get; set; } = true;
        public bool CanUserSort { get; set; } = true;
        public bool CanUserGroup { get; set; } = true;
        public bool CanUserEdit { get; set; } = true;
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellContentTemplate { get; set; }
    }

    /// <summary>
    /// A column that shows the item's PropertyName.
    /// </summary>
    public abstract class DataGridTypedColumn : DataGridColumn
    {
        public string PropertyName { get; set; }
        public DataGridTextCellStyle CellContentStyle { get; set; }
    }

    public class DataGridTextColumn : DataGridTypedColumn
    {
    }

    public class DataGridNumericalColumn : DataGridTypedColumn
    {
    }
}

namespace Telerik.XamarinForms.Common.Data
{
    /// <summary>
    /// Groups the grid's rows by the value of PropertyName.
    /// </summary>
    public class PropertyGroupDescriptor
    {
        public string PropertyName { get; set; }
    }
}
