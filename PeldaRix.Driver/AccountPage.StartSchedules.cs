/*
 * Builds in code the data templates that show a list of start schedules as a bordered frame with
 * one row per day. The outer template binds a vertical stack to the item's StartSchedules
 * collection and renders each entry with the day-row template. Each row puts a switch and a day
 * name on the left and a time picker on the right. The switch and the picker share IsDaySelected,
 * so toggling a day turns its time input on or off. Resources are looked up when a template is
 * instantiated, so their keys must resolve at that time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    public partial class AccountPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs once for each item rendered, so every item gets its own frame
        /// and its own nested day template.
        /// </summary>
        private DataTemplate CreateStartSchedulesTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    BorderColor = (Color)FindResource("MainTextColor"),
                    BackgroundColor = Color.Transparent,
                    Padding = new Thickness(10, 5),
                    Margin = new Thickness(5, 0, 5, 5)
                };

                var schedulesLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                // The path resolves against the binding context the frame inherits; each element
                // of StartSchedules becomes the binding context of one generated row.
                schedulesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "StartSchedules");
                BindableLayout.SetItemTemplate(schedulesLayout, CreateScheduleDayTemplate());

                frame.Content = schedulesLayout;
                return frame;
            });
        }

        private DataTemplate CreateScheduleDayTemplate()
        {
            return new DataTemplate(() =>
            {
                // SpaceBetween places the day block at the left edge and the time block at the
                // right edge of the row.
                var rowLayout = new FlexLayout
                {
                    Direction = FlexDirection.Row,
                    JustifyContent = FlexJustify.SpaceBetween,
                    AlignItems = FlexAlignItems.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(10, 0)
                };

                var dayLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var daySwitch = new Switch();
                // IsToggled binds two-way by default, so flipping the switch writes IsDaySelected
                // back to the schedule entry.
                daySwitch.SetBinding(Switch.IsToggledProperty, "IsDaySelected");
                dayLayout.Children.Add(daySwitch);

                var dayLabel = new Label
                {
                    TextColor = Color.FromHex("#F3F3F3"),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                // Day is passed through the converter resource before display, so that key must
                // exist in the resources.
                dayLabel.SetBinding(Label.TextProperty, new Binding("Day", converter: (IValueConverter)FindResource("DayOfWeekToDayNameConverter")));
                dayLayout.Children.Add(dayLabel);

                rowLayout.Children.Add(dayLayout);

                var timeLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var fromLabel = new Label
                {
                    Text = "à partir de ",
                    TextColor = Color.FromHex("#F3F3F3"),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                timeLayout.Children.Add(fromLabel);

                var startTimePicker = new TimePicker
                {
                    Format = "HH:mm",
                    HeightRequest = Device.RuntimePlatform == Device.Android ? 39d : Device.RuntimePlatform == Device.iOS ? 35d : 0d,
                    FontAttributes = Device.RuntimePlatform == Device.Android ? FontAttributes.Bold : FontAttributes.None,
                    TextColor = Device.RuntimePlatform == Device.Android ? Color.FromHex("#F3F3F3") : default(Color)
                };
                startTimePicker.SetBinding(TimePicker.TimeProperty, "StartTime");
                // Uses the same path as the switch, so the picker is disabled while its day is not
                // selected.
                startTimePicker.SetBinding(VisualElement.IsEnabledProperty, "IsDaySelected");
                timeLayout.Children.Add(startTimePicker);

                rowLayout.Children.Add(timeLayout);
                return rowLayout;
            });
        }
    }
}
