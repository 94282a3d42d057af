/*
 * Builds the account page in code: a toolbar, a title and six collapsible sections, each pairing a
 * header with a body that is created only when the section first expands. The headers bind to the
 * binding context's filled flags and validation messages, so each warning follows whatever that
 * context reports.
 */
using System;
using System.Linq;
using PeldaRix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
	public partial class AccountPage : ContentPage
	{
		private ExpandableView BasicView, DriverView, ADSView, VehicleView, SchedulesView, JustificatoryView;
		private Label CompteValidationLabel;

		// Each section's body comes from the factory the other partial files of this class hold.
		private object LoadBasicInfoView() => CreateContactTemplate().CreateContent();
		private object LoadDriverInfoView() => CreateIdentityTemplate().CreateContent();
		private object LoadADSInfoView() => CreateAdsLicenceView();
		private object LoadVehicleInfoView() => CreateVehicleView();
		private object LoadSchedulesView() => CreateStartSchedulesTemplate().CreateContent();
		private object LoadJustificatoryView() => CreateJustificatoryView();

		/// <summary>
		/// Styles and converters go into Resources before any view is built, because every
		/// FindResource call below reads them back; if MainTextColor were missing, the Color cast
		/// would throw. The sections and the loader both take proportional bounds (1, 1, 1, 1),
		/// which is the full page. The loader is added last, so it covers the sections. The
		/// justificatory header shows its warning through InvertedBooleanConverter instead of a
		/// trigger, with the same effect.
		/// </summary>
		private void InitializeComponent()
		{
			var styles = new ResourceDictionary();
			styles.MergedDictionaries.Add(new SolvavanStyles());

			BackgroundColor = Color.FromRgb(15, 94, 133);
			Resources.Add(styles);
			Resources.Add("DayOfWeekToDayNameConverter", new DayOfWeekToDayNameConverter());
			Resources.Add("InvertedBooleanConverter", new InvertedBooleanConverter());

			var rootLayout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var mainLayout = new StackLayout
			{
				Spacing = 2,
				Padding = new Thickness(0)
			};
			AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(1, 1, 1, 1));
			mainLayout.Behaviors.Add(new AutoCollapseExpandableViewsBehavior());

			var toolbar = new StackLayout { Orientation = StackOrientation.Horizontal };

			var menuButton = new ImageButton
			{
				Source = "menu_hamburger.png",
				WidthRequest = 35,
				HeightRequest = 35,
				BackgroundColor = Color.Transparent,
				Margin = new Thickness(10),
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			menuButton.SetBinding(ImageButton.CommandProperty, "MenuBtnCmd");
			toolbar.Children.Add(menuButton);

			var saveButton = new Button
			{
				Text = "Enregistrer",
				HorizontalOptions = LayoutOptions.End,
				BackgroundColor = Color.Transparent
			};
			saveButton.SetBinding(Button.CommandProperty, "SaveInfoCommand");
			saveButton.TextColor = (Color)FindResource("MainTextColor");
			toolbar.Children.Add(saveButton);

			mainLayout.Children.Add(toolbar);

			mainLayout.Children.Add(new Label
			{
				Text = "Informations",
				Style = (Style)FindResource("TitleStyle")
			});

			BasicView = CreateExpandableSection(
				CreateSectionHeader("Compte", "BasicInfoValidationMessage", "IsBasicInfoFilled", out Label compteLabel),
				LoadBasicInfoView);
			CompteValidationLabel = compteLabel;
			mainLayout.Children.Add(BasicView);

			DriverView = CreateExpandableSection(
				CreateSectionHeader("Infos chauffeur", "DriverInfoValidationMessage", "IsDriverInfoFilled", out _),
				LoadDriverInfoView);
			mainLayout.Children.Add(DriverView);

			ADSView = CreateExpandableSection(
				CreateSectionHeader("Infos ADS", "ADSInfoValidationMessage", "IsADSInfoFilled", out _),
				LoadADSInfoView);
			mainLayout.Children.Add(ADSView);

			VehicleView = CreateExpandableSection(
				CreateSectionHeader("Infos véhicule", "VehicleInfoValidationMessage", "IsVehiculeInfoFilled", out _),
				LoadVehicleInfoView);
			mainLayout.Children.Add(VehicleView);

			SchedulesView = CreateExpandableSection(
				CreateSectionHeader("Jours & Heures d'activité", "StartSchedulesValidationMessage", "IsStartSchedulesFilled", out _),
				LoadSchedulesView);
			mainLayout.Children.Add(SchedulesView);

			var justificatoryHeader = new StackLayout();
			justificatoryHeader.Children.Add(new Label
			{
				Text = "Justificatifs",
				Style = (Style)FindResource("SubtitleStyle")
			});
			var justificatoryMessage = new Label
			{
				Style = (Style)FindResource("ValidationMessageStyle"),
				HorizontalTextAlignment = TextAlignment.Center
			};
			justificatoryMessage.SetBinding(Label.TextProperty, "JustificatoryValidationMessage");
			justificatoryMessage.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("IsJustificatoryFilled", converter: (IValueConverter)FindResource("InvertedBooleanConverter")));
			justificatoryHeader.Children.Add(justificatoryMessage);

			JustificatoryView = CreateExpandableSection(justificatoryHeader, LoadJustificatoryView);
			mainLayout.Children.Add(JustificatoryView);

			rootLayout.Children.Add(mainLayout);

			var loader = new LoaderView();
			AbsoluteLayout.SetLayoutFlags(loader, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(loader, new Rectangle(1, 1, 1, 1));
			rootLayout.Children.Add(loader);

			Content = new ScrollView { Content = rootLayout };
		}

		private StackLayout CreateSectionHeader(string title, string messagePath, string filledPath, out Label messageLabel)
		{
			var header = new StackLayout();
			header.Children.Add(new Label
			{
				Text = title,
				Style = (Style)FindResource("SubtitleStyle")
			});

			messageLabel = new Label();
			messageLabel.SetBinding(Label.TextProperty, messagePath);
			messageLabel.Style = (Style)FindResource("ValidationMessageStyle");
			messageLabel.IsVisible = false;

			// The label starts hidden and this trigger shows it only while the bound filled flag
			// is false, so the warning appears just for incomplete sections.
			var trigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding(filledPath),
				Value = false
			};
			trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			messageLabel.Triggers.Add(trigger);

			header.Children.Add(messageLabel);
			return header;
		}

		/// <summary>
		/// The body is wrapped in a DataTemplate, so the loader runs only when the template is
		/// instantiated, not when the page is built.
		/// </summary>
		private static ExpandableView CreateExpandableSection(View primaryView, Func<object> loadSecondaryView)
		{
			var section = new ExpandableView();
			section.SetValue(ExpandableView.PrimaryViewProperty, primaryView);
			section.SetValue(ExpandableView.SecondaryViewTemplateProperty, new DataTemplate(loadSecondaryView));
			return section;
		}

		/// <summary>
		/// Page resources are checked before application resources; a missing key returns null,
		/// which the casts at the call sites pass on unchecked.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources.TryGetValue(key, out object value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
