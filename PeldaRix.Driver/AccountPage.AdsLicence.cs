/*
 * Builds the reusable template for the licence section of the account form: a bordered frame
 * holding a vertical stack of labeled inputs. Each input binds by property name to whatever
 * binding context the template's view receives, so the fields read and write that object. The city
 * field also runs a bound command when it gains focus.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    public partial class AccountPage : ContentPage
    {
        private DataTemplate CreateAdsLicenceTemplate()
        {
            // The factory runs each time the template is inflated, so every use gets its own frame
            // and controls.
            return new DataTemplate(CreateAdsLicenceView);
        }

        private static object CreateAdsLicenceView()
        {
            var frame = new Frame
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10d, 5d),
                Margin = new Thickness(5d, 0d, 5d, 5d)
            };
            // A dynamic resource rather than a fixed color, so the border follows later changes to
            // that resource.
            frame.SetDynamicResource(Frame.BorderColorProperty, "MainTextColor");

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5d)
            };

            stack.Children.Add(new Label { Text = "Ville d'attribution ADS" });

            var adsInseeEntry = new TkEntry
            {
                StyleId = "adsInseeEntry",
                Placeholder = "Ville d'attribution ADS",
                HeightRequest = EntryHeight
            };
            adsInseeEntry.SetBinding(Entry.TextProperty, "ADSInsee");
            // Runs the bound command whenever the city entry raises its Focused event.
            var focusBehavior = new EventToCommandBehavior();
            focusBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Focused");
            focusBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "OpenCitySelectionCommand");
            adsInseeEntry.Behaviors.Add(focusBehavior);
            stack.Children.Add(adsInseeEntry);

            stack.Children.Add(new Label { Text = "Numéro ADS" });

            // Numeric sets the on-screen keyboard type; the bound value is still the entry's text
            // string.
            var adsNumberEntry = new TkEntry
            {
                Placeholder = "Numéro ADS",
                Keyboard = Keyboard.Numeric,
                HeightRequest = EntryHeight
            };
            adsNumberEntry.SetBinding(Entry.TextProperty, "ADSNumber");
            stack.Children.Add(adsNumberEntry);

            stack.Children.Add(new Label { Text = "Nom du Propriétaire" });

            var ownerNameEntry = new TkEntry
            {
                Placeholder = "Nom du propriétaire",
                HeightRequest = EntryHeight
            };
            ownerNameEntry.SetBinding(Entry.TextProperty, "LicenceOwnerName");
            stack.Children.Add(ownerNameEntry);

            stack.Children.Add(new Label { Text = "Type de propriétaire" });

            var ownerTypePicker = new TkPicker();
            // The bound index is a position in the array below: 0 is "Individuel", 1 is
            // "Entreprise".
            ownerTypePicker.SetBinding(Picker.SelectedIndexProperty, "SelectedOwnerTypeIndex");
            ownerTypePicker.ItemsSource = new string[] { "Individuel", "Entreprise" };
            stack.Children.Add(ownerTypePicker);

            frame.Content = stack;
            return frame;
        }
    }
}
