/*
 * Builds parts of the account page's UI in code: a runtime loader that inflates the page's XAML
 * and looks up its named expandable sections, and two data templates for contact and identity
 * details. Each template stacks labelled TkEntry fields, binds them by property name to the item's
 * binding context, and wraps the stack in a shared bordered frame. The frame's border colour comes
 * from the "MainTextColor" resource, and every entry takes its height from one platform-dependent
 * value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Realms;

namespace PeldaRix.Driver
{
    public partial class AccountPage : ContentPage
    {
        /// <summary>
        /// The XAML must be loaded before the FindByName lookups, since they search the element
        /// tree that LoadFromXaml creates.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::PeldaRix.Driver.AccountPage));
            BasicView = this.FindByName<global::PeldaRix.Driver.ExpandableView>("BasicView");
            CompteValidationLabel = this.FindByName<global::Xamarin.Forms.Label>("CompteValidationLabel");
            DriverView = this.FindByName<global::PeldaRix.Driver.ExpandableView>("DriverView");
            ADSView = this.FindByName<global::PeldaRix.Driver.ExpandableView>("ADSView");
            VehicleView = this.FindByName<global::PeldaRix.Driver.ExpandableView>("VehicleView");
            SchedulesView = this.FindByName<global::PeldaRix.Driver.ExpandableView>("SchedulesView");
            JustificatoryView = this.FindByName<global::PeldaRix.Driver.ExpandableView>("JustificatoryView");
        }

        /// <summary>
        /// Gives 40 on iOS and Android and 0 on any other platform, and every template entry uses
        /// this value as its HeightRequest.
        /// </summary>
        private static double EntryHeight =>
            Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android ? 40d : 0d;

        private Color GetMainTextColor()
        {
            object color;
            // A colour in the page's own resources takes precedence, and the application's
            // dictionary is used only when the page has none. The unboxing cast expects the stored
            // value to be a Color.
            if (Resources != null && Resources.TryGetValue("MainTextColor", out color))
                return (Color)color;
            return (Color)Application.Current.Resources["MainTextColor"];
        }

        private Frame CreateTemplateFrame(View content)
        {
            // Padding is 10 left and right and 5 top and bottom. Margin is 5 on the left, right
            // and bottom and 0 on top, so stacked frames are separated only by the bottom margin.
            return new Frame
            {
                BorderColor = GetMainTextColor(),
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10d, 5d),
                Margin = new Thickness(5d, 0d, 5d, 5d),
                Content = content
            };
        }

        private DataTemplate CreateContactTemplate()
        {
            // The factory runs once for each templated item, so every item gets its own controls,
            // and the string paths bind against that item's binding context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start
                };

                layout.Children.Add(new Label { Text = "Téléphone de contact" });
                // The phone number is displayed but cannot be edited, while the email entry below
                // stays editable. Entry.Text binds two-way by default, so edits to the email flow
                // back to the bound item.
                var phoneEntry = new TkEntry { IsReadOnly = true };
                phoneEntry.SetBinding(Entry.TextProperty, "PhoneNumber");
                phoneEntry.HeightRequest = EntryHeight;
                layout.Children.Add(phoneEntry);

                layout.Children.Add(new Label { Text = "Email" });
                var emailEntry = new TkEntry();
                emailEntry.SetBinding(Entry.TextProperty, "Email");
                emailEntry.Keyboard = Keyboard.Email;
                emailEntry.HeightRequest = EntryHeight;
                layout.Children.Add(emailEntry);

                return CreateTemplateFrame(layout);
            });
        }

        private DataTemplate CreateIdentityTemplate()
        {
            // Unlike the contact template, this stack uses 5 units of padding and keeps the
            // default vertical options.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5d)
                };

                layout.Children.Add(new Label { Text = "Prénom" });
                var firstNameEntry = new TkEntry { Placeholder = "Prénom" };
                firstNameEntry.SetBinding(Entry.TextProperty, "FirstName");
                firstNameEntry.HeightRequest = EntryHeight;
                layout.Children.Add(firstNameEntry);

                layout.Children.Add(new Label { Text = "Nom" });
                var lastNameEntry = new TkEntry { Placeholder = "Nom" };
                lastNameEntry.SetBinding(Entry.TextProperty, "LastName");
                lastNameEntry.HeightRequest = EntryHeight;
                layout.Children.Add(lastNameEntry);

                layout.Children.Add(new Label { Text = "N° département d'autorisation d'exercice" });
                var areaEntry = new TkEntry { Placeholder = "Numéro de département d'autorisation d'exercice" };
                areaEntry.SetBinding(Entry.TextProperty, "AreaNumber");
                // Only the on-screen keyboard type is set here, and nothing in the template checks
                // what text the entry holds.
                areaEntry.Keyboard = Keyboard.Numeric;
                areaEntry.HeightRequest = EntryHeight;
                layout.Children.Add(areaEntry);

                layout.Children.Add(new Label { Text = "N° carte professionnelle" });
                var licenceEntry = new TkEntry { Placeholder = "Numéro de carte professionnelle" };
                licenceEntry.SetBinding(Entry.TextProperty, "ProfessionalLicence");
                licenceEntry.Keyboard = Keyboard.Numeric;
                licenceEntry.HeightRequest = EntryHeight;
                layout.Children.Add(licenceEntry);

                // Identity fields get the same bordered frame as the contact fields, so both
                // sections look alike.
                return CreateTemplateFrame(layout);
            });
        }
    }
}
