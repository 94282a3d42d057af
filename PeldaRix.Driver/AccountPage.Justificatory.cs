/*
 * Builds the account page section where the driver photographs supporting documents so their
 * account can be validated. One method creates six camera image buttons and binds each button's
 * Command to a differently named command on the binding context. Each button sits beside a text
 * label in a horizontal row, and the rows sit inside a bordered frame under an instruction label.
 * No tap handlers are attached here, so what a tap does depends on the commands the binding
 * context supplies. The frame's border color comes from the application resources, so that
 * resource must exist before this view is built.
 */
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public partial class AccountPage : ContentPage
    {
        /// <summary>
        /// Returns the finished layout typed as object, so a caller must cast it, for example to
        /// View, before placing it in the page. Each call builds a fresh tree of controls, so two
        /// calls give two independent sets of buttons with their own bindings.
        /// </summary>
        private object CreateJustificatoryView()
        {
            // All six document buttons share this setup: the camera.png icon, a fixed 30 by 30
            // size request, and End alignment. The copies differ only in the command path bound to
            // them below.
            var proCardButton = new ImageButton()
            {
                Source = ImageSource.FromFile("camera.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };
            // The path is resolved against the BindingContext the button inherits once it is
            // placed in the tree, not at this call. If that context has no property named
            // OpenCameraProCommand, Xamarin.Forms leaves Command unset and a tap does nothing,
            // without throwing.
            proCardButton.SetBinding(ImageButton.CommandProperty, "OpenCameraProCommand");

            var adsButton = new ImageButton()
            {
                Source = ImageSource.FromFile("camera.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };
            // Each button binds a different command name, so each document row triggers its own
            // capture action. Binding paths are not checked at compile time, so renaming a command
            // on the context means changing this string too.
            adsButton.SetBinding(ImageButton.CommandProperty, "OpenCameraADSCommand");

            var driverLicenceButton = new ImageButton()
            {
                Source = ImageSource.FromFile("camera.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };
            driverLicenceButton.SetBinding(ImageButton.CommandProperty, "OpenCameraDriverLicenceCommand");

            var grayCardButton = new ImageButton()
            {
                Source = ImageSource.FromFile("camera.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };
            grayCardButton.SetBinding(ImageButton.CommandProperty, "OpenCameraGrayCardCommand");

            var assuranceButton = new ImageButton()
            {
                Source = ImageSource.FromFile("camera.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };
            assuranceButton.SetBinding(ImageButton.CommandProperty, "OpenCameraAssuranceCommand");

            var rcpButton = new ImageButton()
            {
                Source = ImageSource.FromFile("camera.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };
            // The label for this row marks it optional, but the button is wired the same way as
            // the others; nothing in this method enforces which documents are required.
            rcpButton.SetBinding(ImageButton.CommandProperty, "OpenCameraRCPCommand");

            // The outer vertical stack holds the instruction label first, then the framed list of
            // rows. The Frame's BorderColor lookup throws if MainTextColor is missing from
            // Application.Current.Resources or is not a Color.
            return new StackLayout()
            {
                Children =
                {
                    new Label()
                    {
                        // Instruction text asking the driver to photograph each listed document
                        // with the buttons below so the account can be validated.
                        Text = "Merci de prendre en photo à l'aide des boutons ci-dessous chacun des documents demandés afin de nous permettre de valider votre compte",
                        Margin = new Thickness(5,0,5,5)
                    },
                    new Frame()
                    {
                        BorderColor = (Color)Application.Current.Resources["MainTextColor"],
                        BackgroundColor = Color.Transparent,
                        Padding = new Thickness(10, 5),
                        Margin = new Thickness(5, 0, 5, 5),
                        Content = new StackLayout()
                        {
                            Orientation = StackOrientation.Vertical,
                            VerticalOptions = LayoutOptions.Start,
                            Children =
                            {
                                new StackLayout()
                                {
                                    // The label uses FillAndExpand to take the leftover width,
                                    // which pushes the fixed-size button to the end of the row.
                                    // The five rows after this one repeat the same structure.
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Start,
                                    Padding = new Thickness(5),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            // Rows appear in the order of these Children, not the
                                            // order the buttons were created above. A label is
                                            // paired with its button only by sharing this row.
                                            Text = "Carte Pro",
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Center
                                        },
                                        proCardButton
                                    },
                                },
                                new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Start,
                                    Padding = new Thickness(5),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            Text = "ADS",
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Center
                                        },
                                        adsButton
                                    },
                                },
                                new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Start,
                                    Padding = new Thickness(5),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            Text = "Permis de conduire",
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Center
                                        },
                                        driverLicenceButton
                                    },
                                },
                                new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Start,
                                    Padding = new Thickness(5),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            Text = "Carte Grise",
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Center
                                        },
                                        grayCardButton
                                    },
                                },
                                new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Start,
                                    Padding = new Thickness(5),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            Text = "Assurance",
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Center
                                        },
                                        assuranceButton
                                    },
                                },
                                new StackLayout()
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    VerticalOptions = LayoutOptions.Start,
                                    Padding = new Thickness(5),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            // Last of the six rows. Adding a document means
                                            // creating another button with its own command path
                                            // and adding another row like this one.
                                            Text = "RCP -optionnelle-",
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.Center
                                        },
                                        rcpButton
                                    },
                                }
                            }
                        },
                    },
                }
            };
        }
    }
}
