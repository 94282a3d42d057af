/*
 * A view model for the city modal that edits the contract it shares with the caller. Search starts
 * from the contract's text, and each change writes the text back to the contract and starts a city
 * lookup that fills ResultList. Picking a list item stores the city and its label in the contract.
 * It then clears the visibility flag and closes the modal. The view must be built before this
 * constructor runs, because the constructor subscribes to its list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class CityCodeSelectionModalVm : BaseVm
    {
        CityCodeSelectionModal _view;
        IADSCitySelection _contract;

        public CityCodeSelectionModalVm(CityCodeSelectionModal view, IADSCitySelection contract)
        {
            _view = view;
            _contract = contract;

            // Going through the setter means any prefilled text is searched at once.
            Search = _contract.ADSInsee;

            _view.CitySearchList.TkItemSelectedEvent += OnCitySelected;
        }

        private async void OnCitySelected(object item)
        {
            _contract.SelectedADSCity = item as CityCodeDto;
            // For example, Name "Lyon" and DistrictCode "69" give "Lyon (69)", which then shows as
            // the search text.
            _contract.ADSInsee = $"{_contract.SelectedADSCity.Name} ({_contract.SelectedADSCity.DistrictCode})";

            await Task.Delay(10);
            await PopModal();
        }

        string search;
        public string Search
        {
            get { return search; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Null or empty text clears the results without calling the service.
                    ResultList = null;
                }
                else
                {
                    // The search runs on a background thread without awaiting; its results are
                    // set on the main thread, and a slower earlier query that finishes last is
                    // dropped, so it can't overwrite newer results.
                    Task.Run(async () =>
                    {
                        var result = await TkCtx.DriverService.SearchCity(value);
                        Device.BeginInvokeOnMainThread(() => { if (value == search) ResultList = new List<CityCodeDto>(result); });
                    });
                }
                SetValue<string>(ref search, value);
                // The contract gets every edit, including empty text.
                _contract.ADSInsee = value;
            }
        }

        IList<CityCodeDto> resultList;
        public IList<CityCodeDto> ResultList
        {
            get { return resultList; }
            set { SetValue<IList<CityCodeDto>>(ref resultList, value); }
        }


        public override Command BackBtnCmd
        {
            get
            {
                // Each read builds a new Command.
                return new Command(async () => await PopModal());
            }
        }

        private async Task PopModal()
        {
            // The flag is cleared before the pop is awaited.
            _contract.CitySelectionIsVisible = false;
            await TkPage.Navigation.PopModalAsync();
        }

    }
}
