/*
 * Checks in-process rules of the service layer on a fresh data folder, with no server: the driver
 * status tunnel, status setting with its display event, the module map, and device info creation.
 * The assembly attribute turns off parallel runs across the whole test assembly, so tests that
 * share TkCtx's static database and the process environment run one at a time.
 */
using System;
using System.Linq;
using PeldaRix.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeldaRix.Tests
{
    /// <summary>
    /// The rules of PeldaRix.Services that every job runs through, in-process, on a fresh data folder (no server needed).
    /// </summary>
    public class ServicesRulesTests
    {
        /// <summary>
        /// Has no mapping, so resolving it and injecting it can both be checked for refusal.
        /// </summary>
        private interface INeverMapped
        {
        }

        static ServicesRulesTests()
        {
            InProcess.Init();
        }

        [Fact]
        public void Tunnel_is_read_back_through_a_new_database_handle_and_cleared()
        {
            DriverStatusDto.SetTunnel(HailAndRideSteps.HailReceived, "hail-1");
            // The second call adds the ride id and keeps the hail id from the first.
            DriverStatusDto.SetTunnel(HailAndRideSteps.RideOngoing, "ride-1");

            var status = TkCtx.Db.All<DriverStatusDto>().Single();
            Assert.True(status.OnRide);
            Assert.Equal("hail-1", status.ActiveHailId);
            Assert.Equal("ride-1", status.ActiveRideId);
            Assert.Equal(HailAndRideSteps.RideOngoing, (HailAndRideSteps)Enum.Parse(typeof(HailAndRideSteps), status.HailOrRideStep));
            Assert.NotNull(status.HailOrRideDateSet);

            // A call with no id moves the step on and keeps the ride id.
            DriverStatusDto.SetTunnel(HailAndRideSteps.RideNotation);
            Assert.Equal("ride-1", DriverStatusDto.GetDbStatus().ActiveRideId);

            // KillTunnel clears the step, both ids and OnRide, while the status row itself
            // remains.
            DriverStatusDto.KillTunnel();
            status = DriverStatusDto.GetDbStatus();
            Assert.False(status.OnRide);
            Assert.Null(status.HailOrRideStep);
            Assert.Null(status.ActiveHailId);
            Assert.Null(status.ActiveRideId);
        }

        [Fact]
        public void SetStatus_stores_the_status_and_turns_the_availability_display()
        {
            int raised = 0;
            // Counts raises; each SetStatus call must raise the event once.
            UpdateAvailabilityDisplayEventHandler handler = () => raised++;
            TkEvents.UpdateAvailabilityDisplayEvent += handler;
            try
            {
                DriverStatusDto.SetStatus("free");
                Assert.Equal("free", TkCtx.Db.All<DriverStatusDto>().Single().Status);
                DriverStatusDto.SetStatus("occupied");
                Assert.Equal("occupied", DriverStatusDto.GetDbStatus().Status);
                Assert.Equal(2, raised);
            }
            finally
            {
                // Unsubscribed in finally, so that the counter does not outlive the test.
                TkEvents.UpdateAvailabilityDisplayEvent -= handler;
            }
        }

        [Fact]
        public void Module_map_never_replaces_a_mapping_and_refuses_an_unmapped_interface()
        {
            // Mapping IAccountService again to another type is ignored. Resolution still gives
            // AccountService, and a new instance on each call.
            TkCtx.InjectModule(typeof(IAccountService), typeof(BasePlatformCommonService));
            Assert.Equal("AccountService", TkCtx.Service<IAccountService>().GetType().Name);
            Assert.NotSame(TkCtx.Service<IAccountService>(), TkCtx.Service<IAccountService>());

            // Resolving and injecting an unmapped interface both throw a plain Exception.
            Assert.Throws<Exception>(() => TkCtx.Service<INeverMapped>());
            Assert.Throws<Exception>(() => TkCtx.InjectModule(typeof(INeverMapped), null));
        }

        [Fact]
        public void GetOrCreateDevice_fills_only_the_empty_fields()
        {
            var db = TkCtx.Db;
            db.Write(() =>
            {
                db.RemoveAll(nameof(DeviceInfosDto));
                // The row is seeded with only UniqueId set, so the call below must keep it and
                // fill the rest.
                db.Add(new DeviceInfosDto { UniqueId = "kept-id" });
            });

            var device = TkCtx.CommonService.GetOrCreateDevice();

            Assert.Equal("kept-id", device.UniqueId);
            Assert.Equal(TkCtx.PlatformCommonService.GetSystemType(), device.SystemType);
            Assert.Single(TkCtx.Db.All<DeviceInfosDto>());

            db.Write(() => db.RemoveAll(nameof(DeviceInfosDto)));
            // With no row left, the id comes from the platform service.
            Assert.Equal("device-from-platform", TkCtx.CommonService.GetOrCreateDevice().UniqueId);
        }
    }
}
