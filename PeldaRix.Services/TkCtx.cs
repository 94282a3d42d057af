/*
 * Acts as a static service locator. A table maps each service interface to its implementing class,
 * and Service<T> creates a new instance of the mapped class by reflection. The named properties
 * call Service<T> once and then keep that instance in a static field, so each service is shared
 * for the whole process. InjectModule adds mappings the table lacks, and it must run before any
 * property whose interface is missing from the initial table is first read. Db differs from the
 * others: every read creates a new common service and returns its Realm connection.
 */
using System;
using System.Collections.Generic;
using Realms;
using Xamarin.Essentials;

namespace PeldaRix.Services
{
    public static class TkCtx
    {
        #region Private Variables
        /// <summary>
        /// Initial mappings cover seven interfaces. The platform, driver position, toast and
        /// tracking interfaces are absent and so depend on InjectModule.
        /// </summary>
        private static Dictionary<Type, Type> _serviceModules = new Dictionary<Type, Type>
        {
            { typeof(IAccountService),  typeof(AccountService) },
            { typeof(ICommonService),   typeof(CommonService)},
            { typeof(IDriverService),   typeof(DriverService) },
            { typeof(IHailService),     typeof(HailService) },
            { typeof(IRideService),     typeof(RideService) },
            { typeof(IPushService),     typeof(PushService) },
            { typeof(ITravellerService), typeof(TravellerService) }
        };

        /// <summary>
        /// Serializes table lookups and instance creation in Service&lt;T&gt;. The cached property
        /// fields are tested outside this lock.
        /// </summary>
        private static object instanceLocker = new object();

        private static IAccountService _accountService = null;
        private static ICommonService _commonService = null;
        private static IDriverService _driverService = null;
        private static IHailService _hailService = null;
        private static IRideService _rideService = null;
        private static IPushService _pushService = null;
        private static ITravellerService _travellerService = null;
        private static IPlatformCommonService _platformCommonService = null;
        private static IDriverPositionService _driverPositionService = null;
        private static IToastMessageService _toastMessageService = null;
        private static ITrackingService _trackingService = null;

        #endregion

        #region Public Methods
        /// <summary>
        /// Only adds mappings. When the interface is already mapped the call is ignored, so it
        /// cannot replace a default such as AccountService. Null arguments throw.
        /// </summary>
        public static void InjectModule(Type interfaceType, Type implementationType)
        {
            if (interfaceType == null || implementationType == null)
                throw new Exception("interface type and implementation type are both mandatory.");

            Type currentModule = null;
            if (!_serviceModules.ContainsKey(interfaceType) && !_serviceModules.TryGetValue(interfaceType, out currentModule))
                _serviceModules.Add(interfaceType, implementationType);
        }

        /// <summary>
        /// Returns a fresh object on every call, built with the implementation's parameterless
        /// constructor, and throws for an unmapped T. Callers that want one shared instance use the
        /// properties below instead.
        /// </summary>
        public static T Service<T>()
        {
            lock (instanceLocker)
            {
                Type implementationType;
                if (!_serviceModules.TryGetValue(typeof(T), out implementationType))
                    throw new Exception("Requested type must be a valid interface defined in service modules..");

                return (T)Activator.CreateInstance(implementationType);
            }
        }
        #endregion

        #region Public Properties
        public static IAccountService AccountService
        {
            get
            {
                if (_accountService == null)
                    _accountService = Service<IAccountService>();

                return _accountService;
            }
        }

        public static ICommonService CommonService
        {
            get
            {
                if (_commonService == null)
                    _commonService = Service<ICommonService>();

                return _commonService;
            }
        }

        public static IDriverService DriverService
        {
            get
            {
                if (_driverService == null)
                    _driverService = Service<IDriverService>();

                return _driverService;
            }
        }

        public static IHailService HailService
        {
            get
            {
                if (_hailService == null)
                    _hailService = Service<IHailService>();

                return _hailService;
            }
        }

        public static IRideService RideService
        {
            get
            {
                if (_rideService == null)
                    _rideService = Service<IRideService>();

                return _rideService;
            }
        }

        public static IPushService PushService
        {
            get
            {
                if (_pushService == null)
                    _pushService = Service<IPushService>();

                return _pushService;
            }
        }

        public static ITravellerService TravellerService
        {
            get
            {
                if (_travellerService == null)
                    _travellerService = Service<ITravellerService>();

                return _travellerService;
            }
        }

        /// <summary>
        /// IPlatformCommonService is not in the initial table, so the first read throws unless
        /// InjectModule has already registered an implementation.
        /// </summary>
        public static IPlatformCommonService PlatformCommonService
        {
            get
            {
                if (_platformCommonService == null)
                    _platformCommonService = Service<IPlatformCommonService>();

                return _platformCommonService;
            }
        }

        public static IDriverPositionService DriverPositionService
        {
            get
            {
                if (_driverPositionService == null)
                    _driverPositionService = Service<IDriverPositionService>();

                return _driverPositionService;
            }
        }

        public static IToastMessageService ToastMessageService
        {
            get
            {
                if (_toastMessageService == null)
                    _toastMessageService = Service<IToastMessageService>();

                return _toastMessageService;
            }
        }

        public static ITrackingService TrackingService
        {
            get
            {
                if (_trackingService == null)
                    _trackingService = Service<ITrackingService>();

                return _trackingService;
            }
        }

        /// <summary>
        /// Not cached: each read goes through Service&lt;T&gt;, building a new CommonService and
        /// returning its Cnx rather than the Cnx of the instance held by CommonService.
        /// </summary>
        public static Realm Db
        {
            get { return Service<ICommonService>().Cnx; }
        }

        /// <summary>
        /// True only when Xamarin.Essentials reports full internet access. Local or constrained
        /// access counts as offline.
        /// </summary>
        public static bool IsConnected()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet) { return false; } else { return true; }
        }
        #endregion
    }
}
