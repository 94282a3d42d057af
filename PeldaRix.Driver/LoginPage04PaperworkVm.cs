/*
 * Backs a login step where the driver enters paperwork details. The constructor fills the
 * owner-type picker and listens for text changes in the INSEE entry. If a stored
 * DriverPaperworkDto exists, it copies its fields into bound properties and looks up the stored
 * city code on the main thread. Typing in the INSEE entry opens a city selection modal, which
 * receives this object as its IADSCitySelection. NextBtnCmd checks the fields, sends a new
 * DriverPaperworkDto to the driver service and, on success, opens the vehicle page.
 */
using Xamarin.Forms;
using PeldaRix.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PeldaRix.Driver
{
	public class LoginPage04PaperworkVm : BaseVm, IADSCitySelection
	{
		LoginPage04Paperwork _view;
		/// <summary>
		/// While the code writes the city name into ADSInsee, this flag stops the resulting
		/// TextChanged from opening the modal again.
		/// </summary>
		bool _isFeedingAdsInseeEntry = false;
		CityCodeDto _selectedADSCity;
		/// <summary>
		/// Set to true when the modal is pushed, and while it is true, further text changes push
		/// nothing.
		/// </summary>
		public bool CitySelectionIsVisible {get;set;}

		public LoginPage04PaperworkVm(LoginPage04Paperwork view)
		{
			_view = view;
			_view.OwnerTypeSelector.Items.Add("Individuel");
			_view.OwnerTypeSelector.Items.Add("Société");
			_view.AdsInseeEntry.TextChanged += OnAdsInseeEntryChanged;
			var paperwork = TkCtx.Db.All<DriverPaperworkDto>().FirstOrDefault();
			if (paperwork != null)
			{
				// The loader shown here is dismissed inside the main-thread callback, after the
				// city lookup or straight away when no ADSInsee was stored.
				LoaderView.Pop();
				Device.BeginInvokeOnMainThread(async () =>
				{
					if (!string.IsNullOrEmpty(paperwork.ADSInsee)){
						SelectedADSCity = await TkCtx.DriverService.GetCity(paperwork.ADSInsee);
						//Forcing the entry to display the correct string
						if (SelectedADSCity != null)
						{
							_isFeedingAdsInseeEntry = true;
							ADSInsee = SelectedADSCity.Name;
							// The 50 ms delay keeps the flag raised while the entry reacts to the
							// new text.
							await Task.Delay(50);
							_isFeedingAdsInseeEntry = false;
						}
					}
					LoaderView.Dismiss();
				});
				// These assignments run before the queued callback, so these fields appear at once
				// while the city is still loading.
				ADSNumber = paperwork.ADSNumber;
				ProfessionalLicence = paperwork.ProfessionalLicence;
				LicenceOwnerName = paperwork.LicenceOwnerName;
				AreaNumber = paperwork.AreaNumber;
				VehicleLicencePlate = paperwork.VehicleLicencePlate;
				Doubling = paperwork.Doubling;

				//WARNING - Non relevant for MVP
				int ownerTypeIndex = 0;
				// Any stored owner type other than "individual" selects index 1 ("Société"), and
				// an empty value or "individual" keeps index 0. For example, "company" gives 1.
				if (!string.IsNullOrEmpty(paperwork.LicenceOwnerType) && paperwork.LicenceOwnerType != "individual")
				{
					ownerTypeIndex = 1;
				}
				SelectedOwnerTypeIndex = ownerTypeIndex;
			}
		}

		async void OnAdsInseeEntryChanged(object sender, TextChangedEventArgs e)
		{
			if (CitySelectionIsVisible || _isFeedingAdsInseeEntry) return;
			CitySelectionIsVisible = true;
			await TkPage.Navigation.PushModalAsync(new CityCodeSelectionModal(this));
		}

		public CityCodeDto SelectedADSCity
		{
			get{
				return _selectedADSCity;
			}
			set
			{
				 SetValue(ref _selectedADSCity, value);
			}
		}

		string adsInsee;
		public string ADSInsee
		{
			get
			{
				return adsInsee;
			}
			set
			{
				SetValue(ref adsInsee, value);
			}
		}

		string adsNumber;
		public string ADSNumber
		{
			get
			{
				return adsNumber;
			}
			set
			{
				SetValue(ref adsNumber, value);
			}
		}

		string professionalLicence;
		public string ProfessionalLicence
		{
			get
			{
				return professionalLicence;
			}
			set
			{
				SetValue(ref professionalLicence, value);
			}
		}

		string licenceOwnerName;
		public string LicenceOwnerName
		{
			get
			{
				return licenceOwnerName;
			}
			set
			{
				SetValue(ref licenceOwnerName, value);
			}
		}

		public int selectedOwnerTypeIndex;
		//WARNING - Non relevant for MVP
		public string SelectedOwnerTypeString
		{
			get
			{
				// Index 0 maps to "individual" and any other index maps to "company", in line with
				// the two picker items added in the constructor.
				if (SelectedOwnerTypeIndex == 0)
				{
					return "individual";
				}
				else
				{
					return "company";
				}
			}
		}

		public int SelectedOwnerTypeIndex
		{
			get
			{
				return selectedOwnerTypeIndex;
			}
			set
			{
				SetValue(ref selectedOwnerTypeIndex, value);
			}
		}

		string areaNumber;
		public string AreaNumber
		{
			get
			{
				return areaNumber;
			}
			set
			{
				SetValue(ref areaNumber, value);
			}
		}

		string vehicleLicencePlate;
		public string VehicleLicencePlate
		{
			get
			{
				return vehicleLicencePlate;
			}
			set
			{
				SetValue(ref vehicleLicencePlate, value);
			}
		}

		bool doubling;
		public bool Doubling
		{
			get
			{
				return doubling;
			}
			set
			{
				SetValue(ref doubling, value);
			}
		}

		/// <summary>
		/// Each read of this property builds a new Command.
		/// </summary>
		public Command NextBtnCmd{
			get
			{
				return new Command(async () => {
					
					// SelectedADSCity is required, so text typed into ADSInsee without picking a
					// city fails this check.
					if (SelectedADSCity == null || string.IsNullOrEmpty(ADSNumber) || string.IsNullOrEmpty(ADSInsee) || string.IsNullOrEmpty(ProfessionalLicence) || string.IsNullOrEmpty(LicenceOwnerName) || string.IsNullOrEmpty(AreaNumber) || string.IsNullOrEmpty(VehicleLicencePlate))
					{
						await TkPage.DisplayAlert("Erreur","Merci de remplir tous les champs du formulaire.","OK");
						return;	
					}
					LoaderView.Pop();
					// ADSInsee is sent as the selected city's Code, not as the entry text, which
					// holds the city name.
					var paperwork = new DriverPaperworkDto
						{
							AreaNumber = AreaNumber,
							ProfessionalLicence = ProfessionalLicence,
							LicenceOwnerName = LicenceOwnerName,
							LicenceOwnerType = SelectedOwnerTypeString,
							VehicleLicencePlate = VehicleLicencePlate,
							ADSInsee = SelectedADSCity?.Code,
							ADSNumber = ADSNumber,
							Doubling = Doubling
						};
					var success = await TkCtx.DriverService.Paperwork(paperwork);
					// On failure the loader is dismissed after the alert and the user stays on
					// this page to correct the fields.
					if (!success)
					{
						await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, merci de vérifier vos informations.","OK");
						LoaderView.Dismiss();
						return;
					}
					LoaderView.Dismiss();
					await TkPage.Navigation.PushAsync(new LoginPage05Vehicle());
				});
			}
		}
	}
}
