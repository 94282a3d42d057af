/*
 * Builds the vehicle section of the account page in code: a bordered frame that holds labeled text
 * entries, a numeric seat count, an engine-type switch and a two-column grid of option switches.
 * CreateVehicleEntry and CreateOption each return one bound control, and GetEntryHeight gives the
 * entry height for each platform. Every binding path is a plain string resolved against whatever
 * binding context the returned frame inherits. A misspelled or renamed property therefore surfaces
 * only at runtime, as a field that stays empty.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace PeldaRix.Driver
{
    public partial class AccountPage : ContentPage
    {
        #region FIELDS
        #endregion

        #region CONSTRUCTORS
        #endregion

        #region METHODS
        private object CreateVehicleView()
        {
            object borderColor;
            // Page resources are checked first, so a page-level value wins over the application
            // one. Whichever value is found must be a Color for the cast below.
            if (!Resources.TryGetValue("MainTextColor", out borderColor))
                borderColor = Application.Current.Resources["MainTextColor"];

            var frame = new Frame
            {
                BorderColor = (Color)borderColor,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10d, 5d),
                Margin = new Thickness(5d, 0d, 5d, 5d)
            };

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5d)
            };

            content.Children.Add(new Label { Text = "Immatriculation" });
            content.Children.Add(CreateVehicleEntry("Immatriculation", "VehicleLicencePlate"));

            content.Children.Add(new Label { Text = "Marque" });
            content.Children.Add(CreateVehicleEntry("Marque", "VehicleManufacturer"));

            content.Children.Add(new Label { Text = "Modèle" });
            content.Children.Add(CreateVehicleEntry("Modèle", "VehicleModel"));

            content.Children.Add(new Label { Text = "Couleur" });
            content.Children.Add(CreateVehicleEntry("Couleur", "VehicleColor"));

            content.Children.Add(new Label { Text = "Nombre de passagers" });
            // Built inline rather than through CreateVehicleEntry because it needs the numeric
            // keyboard and has no placeholder. Its text is still bound as a string to
            // VehicleSeatsNum.
            var seatsEntry = new TkEntry();
            seatsEntry.SetBinding(Entry.TextProperty, "VehicleSeatsNum");
            seatsEntry.Keyboard = Keyboard.Numeric;
            seatsEntry.HeightRequest = GetEntryHeight();
            content.Children.Add(seatsEntry);

            var engineLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            engineLayout.Children.Add(new Label { Text = "Moteur Hybride/Electrique" });
            var engineSwitch = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                TabIndex = 5
            };
            engineSwitch.SetBinding(Switch.IsToggledProperty, "ElectricOrHybrid");
            engineLayout.Children.Add(engineSwitch);
            content.Children.Add(engineLayout);

            content.Children.Add(new Label
            {
                Text = "Options",
                Margin = new Thickness(0d, 10d, 0d, 0d)
            });

            // The negative side margins pull the grid 10 units left and 5 right, beyond the
            // stack's 5-unit padding.
            var optionsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(-10d, 0d, -5d, 0d)
            };
            // Four equal star rows and two equal star columns make a 4x2 layout. The six paired
            // options fill rows 0 to 2, and WiFi alone takes row 3.
            for (int i = 0; i < 4; i++)
                optionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            optionsGrid.Children.Add(CreateOption("CreditCardAccepted", "Carte bancaire acceptée", 0, 0, 5d));
            // Spacing 0 here, unlike the 5 passed for the other options, leaves no gap between
            // this switch and its label.
            optionsGrid.Children.Add(CreateOption("AmexAccepted", "American Express acceptée", 0, 1, 0d));
            optionsGrid.Children.Add(CreateOption("PetAccepted", "Animaux de compagnie acceptés", 1, 0, 5d));
            optionsGrid.Children.Add(CreateOption("BabySeat", "Siège bébé", 1, 1, 5d));
            optionsGrid.Children.Add(CreateOption("HealthInsuranceAgreement", "Conventionné CPAM", 2, 0, 5d));
            optionsGrid.Children.Add(CreateOption("SpecialNeedVehicle", "accès PMR", 2, 1, 5d));

            // WiFi is kept in a variable so that its column span can be set, and it spans both
            // columns of the last row.
            var wifiOption = CreateOption("WiFi", "WiFi à bord", 3, 0, 5d);
            Grid.SetColumnSpan(wifiOption, 2);
            optionsGrid.Children.Add(wifiOption);

            content.Children.Add(optionsGrid);

            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Placeholder and binding path are independent, so the visible hint can differ from the
        /// bound property name.
        /// </summary>
        private static TkEntry CreateVehicleEntry(string placeholder, string bindingPath)
        {
            var entry = new TkEntry { Placeholder = placeholder };
            entry.SetBinding(Entry.TextProperty, bindingPath);
            entry.HeightRequest = GetEntryHeight();
            return entry;
        }

        /// <summary>
        /// Returns 40 on iOS and Android and 0 on any other platform. For example, on Android every
        /// entry built here requests a height of 40.
        /// </summary>
        private static double GetEntryHeight()
        {
            return Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android ? 40d : 0d;
        }

        /// <summary>
        /// Row and column are zero-based attached values that take effect once the returned stack
        /// is in a Grid's children. For example, (2, 1) places the option in the third row, second
        /// column.
        /// </summary>
        private static StackLayout CreateOption(string bindingPath, string text, int row, int column, double spacing)
        {
            var option = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = spacing
            };
            Grid.SetRow(option, row);
            Grid.SetColumn(option, column);

            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, bindingPath);
            option.Children.Add(toggle);

            // The label uses the default named size for Label and is centered vertically so it
            // sits level with the switch beside it.
            option.Children.Add(new Label
            {
                Text = text,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            });

            return option;
        }
        #endregion
    }
}
