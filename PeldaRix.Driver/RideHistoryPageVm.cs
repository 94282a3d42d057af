/*
 * Shows the driver's ride history from rides stored in the local database, with a completion
 * percentage and a list filtered by start date and payment type. Setting SearchDate, IsInApp,
 * IsOther or DateIndexSelected rebuilds Rides through OnUpdateFilteredList. IsInApp and IsOther
 * clear each other, and _filterLock keeps that mutual reset to a single rebuild. The constructor
 * wires the page's tap handler first, then runs Init, whose SearchDate assignment produces the
 * first list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
	internal class RideHistoryPageVm : BaseVm
	{
		#region View

		private RideHistoryPage _page;

		#endregion

		#region Property

		private ObservableCollection<RideHistoryRowVm> _rides = new ObservableCollection<RideHistoryRowVm>();
		/// <summary>
		/// Set by a setter just before it rebuilds, and cleared at the end of OnUpdateFilteredList.
		/// While it is set, a true assignment to a toggle does not start another rebuild.
		/// </summary>
		private bool _filterLock = false;

		private DateTime _searchDate;
		private string _percentText;
		private bool _noRide;
		private bool _isInApp = false;
		private bool _isOther = false;
		private int _dateIndexSelected = 0;

		#endregion

		#region INIT

		public RideHistoryPageVm(RideHistoryPage page)
		{
			_page = page;
			// Clears the selection after every tap, so no row stays selected.
			_page.RideList.TkItemTappedEvent += (obj) => {
                 _page.RideList.SelectedItem = null;};
			Init();
		}

		private void Init()
		{
			LoaderView.Pop();

			// First throws if no credentials are stored.
			var userCredentials = TkCtx.Db.All<UserCredentialsDto>().First();
			var rideList = TkCtx.Db.All<RideDto>().OrderByDescending(x => x.TravellerStartStatement).ToList();
			#region update stats
			var rideCount = 0;
			foreach (var item in rideList)
				if (item.Rate != null && !item.IsCanceled) rideCount++;

			// Counts non-canceled rides that have a rate, out of TotalHailHistory. For example, 45
			// of 60 shows 75%. Because the division is done in double, a total of zero gives NaN
			// or infinity instead of throwing.
			PercentText = $"{Math.Round((double)rideCount / userCredentials.TotalHailHistory * 100, 0)}% des courses faites\nTotal des courses : {userCredentials.TotalHailHistory}";
			#endregion

			#region update rides
			// Going through the setter while the lock is free builds the initial list of rides
			// from the last seven days.
			SearchDate = DateTime.Now.AddDays(-7);

			#endregion

			LoaderView.Dismiss();
		}

		public DateTime SearchDate
		{
			get => _searchDate;
			set
			{
				SetValue(ref _searchDate, value);
				if (_filterLock == false)
				{
					_filterLock = true;
					OnUpdateFilteredList();
				}
			}
		}
		public string PercentText
		{
			get
			{
				return _percentText;
			}
			set
			{
				SetValue(ref _percentText, value);
			}
		}
		public bool NoRide
		{
			get
			{
				return _noRide;
			}
			set
			{
				SetValue(ref _noRide, value);
			}
		}
		public bool IsInApp
		{
			get
			{
				return _isInApp;
			}
			set
			{
				SetValue(ref _isInApp, value);
				// Trace for IsInApp = true while IsOther is true: the lock is taken, IsOther is
				// set to false, and its setter skips the rebuild because IsInApp is already true.
				// The list is then rebuilt once here.
				if (_filterLock == false && value == true)
				{
					_filterLock = true;
					IsOther = false;
					OnUpdateFilteredList();
				}
				else if (value == false && IsOther == false)
				{
					OnUpdateFilteredList();
				}
			}
		}
		public bool IsOther
		{
			get
			{
				return _isOther;
			}
			set
			{
				SetValue(ref _isOther, value);
				if (_filterLock == false && value == true)
				{
					_filterLock = true;
					IsInApp = false;
					OnUpdateFilteredList();
				}
				else if (value == false && IsInApp == false)
				{
					OnUpdateFilteredList();
				}
			}
		}

		public ObservableCollection<RideHistoryRowVm> Rides
		{
			get => _rides;
			set => SetValue(ref _rides, value);
		}

		public int DateIndexSelected
		{
			get => _dateIndexSelected;
			set
			{ 
				SetValue(ref _dateIndexSelected, value);
				OnUpdateFilteredList();
			}
		}
		#endregion

		private void OnUpdateFilteredList()
		{
			var filteredRides = TkCtx.Db.All<RideDto>().Where(x => x.IsCanceled == false).OrderByDescending(x => x.TravellerStartStatement).ToList();
			DateTime DateStart;

			DateStart = SearchDate.Date;
			// Truncating to midnight includes the whole start day. Rides with no start time fail
			// the lifted comparison and are dropped.
			filteredRides = filteredRides.Where(x => x.TravellerStartStatement >= DateStart).OrderByDescending(x => x.TravellerStartStatement).ToList();
			if (IsInApp == true)
			{
				filteredRides = filteredRides.Where(x => x.PayMethodCode == "InApp").ToList();
			}
			else if (IsOther == true)
			{
				filteredRides = filteredRides.Where(x => x.PayMethodCode != "InApp").ToList();
			}
			// The bound collection is refilled in place rather than replaced.
			Rides.Clear();
			foreach (var item in filteredRides)
				Rides.Add(CreateRowVm(item));
			NoRide = Rides.Count <= 0;
			_filterLock = false;
		}
		/// <summary>
		/// A null Amount or Tip is shown as 0.
		/// </summary>
		private RideHistoryRowVm CreateRowVm(RideDto dto)
		{
			var elementVm = new RideHistoryRowVm();
			if(dto.PayMethodCode == "CB")
			{
				elementVm.PayMethodText = "CB";
			}
			else if(dto.PayMethodCode == "ESP")
			{
				elementVm.PayMethodText = "Espèces";
			}
			else
			{
				double amount = 0;
				double tip = 0;
				if (dto.Amount.HasValue)
				{
					amount = dto.Amount.Value;
				}
				if (dto.Tip.HasValue)
				{
					tip = dto.Tip.Value;
				}
				elementVm.PayMethodText = $"{amount} € (net {amount - 0.9} €)\n+ {tip} € de pourboire";
			}
			if (dto.TravellerStartStatement.HasValue)
			{
				// Converts the stored start and end times to the device's local time zone.
				elementVm.TravellerStartStatement = TimeZoneInfo.ConvertTime(dto.TravellerStartStatement.Value, TimeZoneInfo.Local);
			}
			if (dto.TravellerEndStatement.HasValue)
			{
				elementVm.TravellerEndStatement = TimeZoneInfo.ConvertTime(dto.TravellerEndStatement.Value, TimeZoneInfo.Local);
			}
			elementVm.TakeOffAddress = dto.TakeOffAddress;
			elementVm.TargetAddress = dto.TargetAddress;
			return elementVm;
		}
	}
}
