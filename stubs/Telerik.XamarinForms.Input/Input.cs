// Stand-in for Telerik UI for Xamarin's Telerik.XamarinForms.Input assembly (no registry serves it).
// Only the types and members that TelreTo's XAML and code use: each control derives from the nearest
// Xamarin.Forms type, keeps its values in bindable properties and raises its events. It draws nothing.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class BorderStyle
    {
        public Color BorderColor { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness CornerRadius { get; set; }
    }

    public class RadEntry : Entry
    {
        public static readonly BindableProperty WatermarkTextProperty = BindableProperty.Create(nameof(WatermarkText), typeof(string), typeof(RadEntry), "");
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.Create(nameof(BorderStyle), typeof(BorderStyle), typeof(RadEntry));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(RadEntry), default(Thickness));

        public string WatermarkText { get => (string)GetValue(WatermarkTextProperty); set => SetValue(WatermarkTextProperty, value); }
        public BorderStyle BorderStyle { get => (BorderStyle)GetValue(BorderStyleProperty); set => SetValue(BorderStyleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public class RadButton : Button
    {
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadButton), default(Thickness));

        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    }

    public class RadNumericInput : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double?), typeof(RadNumericInput), null);
        public static readonly BindableProperty StepProperty = BindableProperty.Create(nameof(Step), typeof(double), typeof(RadNumericInput), 1d);
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(RadNumericInput), 0d);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(RadNumericInput), double.MaxValue);

        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Step { get => (double)GetValue(StepProperty); set => SetValue(StepProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// Shared part of the two pickers: the open state that ToggleCommand flips, and SelectionChanged.
    /// </summary>
    public abstract class PickerBase : View
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(PickerBase), false);
        public static readonly BindableProperty SpinnerFormatProperty = BindableProperty.Create(nameof(SpinnerFormat), typeof(string), typeof(PickerBase), "");

        protected PickerBase()
        {
            ToggleCommand = new Command(() => IsOpen = !IsOpen);
        }

        public event EventHandler SelectionChanged;

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public string SpinnerFormat { get => (string)GetValue(SpinnerFormatProperty); set => SetValue(SpinnerFormatProperty, value); }
        public ICommand ToggleCommand { get; }

        protected static void OnSelectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PickerBase)bindable).SelectionChanged?.Invoke(bindable, EventArgs.Empty);
        }
    }

    public class RadDatePicker : PickerBase
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(RadDatePicker), null, propertyChanged: OnSelectionChanged);
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime?), typeof(RadDatePicker), null);
        public static readonly BindableProperty DefaultHighlightedDateProperty = BindableProperty.Create(nameof(DefaultHighlightedDate), typeof(DateTime?), typeof(RadDatePicker), null);
        public static readonly BindableProperty DisplayStringFormatProperty = BindableProperty.Create(nameof(DisplayStringFormat), typeof(string), typeof(RadDatePicker), "");
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RadDatePicker), "");
        public static readonly BindableProperty AreSpinnerHeadersVisibleProperty = BindableProperty.Create(nameof(AreSpinnerHeadersVisible), typeof(bool), typeof(RadDatePicker), true);

        public DateTime? Date { get => (DateTime?)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        [TypeConverter(typeof(NullableDateTypeConverter))]
        public DateTime? MinimumDate { get => (DateTime?)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        [TypeConverter(typeof(NullableDateTypeConverter))]
        public DateTime? DefaultHighlightedDate { get => (DateTime?)GetValue(DefaultHighlightedDateProperty); set => SetValue(DefaultHighlightedDateProperty, value); }
        public string DisplayStringFormat { get => (string)GetValue(DisplayStringFormatProperty); set => SetValue(DisplayStringFormatProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public bool AreSpinnerHeadersVisible { get => (bool)GetValue(AreSpinnerHeadersVisibleProperty); set => SetValue(AreSpinnerHeadersVisibleProperty, value); }
    }

    /// <summary>
    /// Reads the XAML's invariant dates ("2020-01-01") into DateTime? properties.
    /// </summary>
    public class NullableDateTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class RadTimePicker : PickerBase
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan?), typeof(RadTimePicker), null, propertyChanged: OnSelectionChanged);
        public static readonly BindableProperty MinuteStepProperty = BindableProperty.Create(nameof(MinuteStep), typeof(int), typeof(RadTimePicker), 1);

        public TimeSpan? Time { get => (TimeSpan?)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public int MinuteStep { get => (int)GetValue(MinuteStepProperty); set => SetValue(MinuteStepProperty, value); }
    }

    /// <summary>
    /// The scheduler's appointment: what it places between StartDate and EndDate under Title.
    /// </summary>
    public class Appointment
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// A span of the scheduler's time line drawn in its own style (working hours, closed days).
    /// </summary>
    public class SpecialSlot
    {
        public SpecialSlot() { }
        public SpecialSlot(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class CalendarSpecialSlotStyle
    {
        public Color BackgroundColor { get; set; }
    }

    public abstract class SpecialSlotStyleSelector
    {
        public abstract CalendarSpecialSlotStyle SelectStyle(object item);
    }
}

namespace Telerik.XamarinForms.Input
{
    public class TimeSlotTapEventArgs : EventArgs
    {
        public TimeSlotTapEventArgs(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
    }

    public class AppointmentTapEventArgs : EventArgs
    {
        public AppointmentTapEventArgs(Appointment appointment)
        {
            Appointment = appointment;
        }

        public Appointment Appointment { get; }
    }

    /// <summary>
    /// The scheduler: it lays AppointmentsSource and SpecialSlotsSource (styled by
    /// SpecialSlotStyleSelector) on a time line and reports taps on a free time slot or an
    /// appointment. SendSlotTapped and SendAppointmentTapped are what a finger on it does.
    /// </summary>
    public class RadScheduler : View
    {
        /// <summary>
        /// Both sources are only stored here and SpecialSlotStyleSelector is never asked for a
        /// style; Telerik's scheduler shows the appointments and special slots and calls
        /// SelectStyle for the slots it draws.
        /// </summary>
        public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(nameof(AppointmentsSource), typeof(System.Collections.IEnumerable), typeof(RadScheduler), null);
        public static readonly BindableProperty SpecialSlotsSourceProperty = BindableProperty.Create(nameof(SpecialSlotsSource), typeof(System.Collections.IEnumerable), typeof(RadScheduler), null);
        public static readonly BindableProperty SpecialSlotStyleSelectorProperty = BindableProperty.Create(nameof(SpecialSlotStyleSelector), typeof(SpecialSlotStyleSelector), typeof(RadScheduler), null);

        public System.Collections.IEnumerable AppointmentsSource { get => (System.Collections.IEnumerable)GetValue(AppointmentsSourceProperty); set => SetValue(AppointmentsSourceProperty, value); }
        public System.Collections.IEnumerable SpecialSlotsSource { get => (System.Collections.IEnumerable)GetValue(SpecialSlotsSourceProperty); set => SetValue(SpecialSlotsSourceProperty, value); }
        public SpecialSlotStyleSelector SpecialSlotStyleSelector { get => (SpecialSlotStyleSelector)GetValue(SpecialSlotStyleSelectorProperty); set => SetValue(SpecialSlotStyleSelectorProperty, value); }

        public event EventHandler<TimeSlotTapEventArgs> SlotTapped;
        public event EventHandler<AppointmentTapEventArgs> AppointmentTapped;

        public void SendSlotTapped(DateTime startTime, DateTime endTime)
        {
            SlotTapped?.Invoke(this, new TimeSlotTapEventArgs(startTime, endTime));
        }

        public void SendAppointmentTapped(Appointment appointment)
        {
            AppointmentTapped?.Invoke(this, new AppointmentTapEventArgs(appointment));
        }
    }
}
