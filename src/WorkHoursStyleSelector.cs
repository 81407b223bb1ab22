/*
 * Chooses a calendar special-slot style, giving OffStyle to slots that start at hour 0 and end at
 * hour 23, and WorkStyle to all others.
 */
using Telerik.XamarinForms.Input;

namespace TelreTo
{
    public class WorkHoursStyleSelector : SpecialSlotStyleSelector
    {
        public CalendarSpecialSlotStyle WorkStyle { get; set; }
        public CalendarSpecialSlotStyle OffStyle { get; set; }

        public override CalendarSpecialSlotStyle SelectStyle(object item)
        {
            SpecialSlot slot = item as SpecialSlot;

            // Only hours are compared, so a slot from 00:30 to 23:10 also counts as off.
            if (slot.StartDate.Hour == 0 && slot.EndDate.Hour == 23)
            {
                return OffStyle;
            }

            return WorkStyle;
        }
    }
}
