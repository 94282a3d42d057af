using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PeldaRix.Tests
{
    /// <summary>
    /// Sign-up from a fresh start to the home page (issue 6), through the start and the screens.
    /// </summary>
    public class SignUpTests
    {
        [Fact]
        public void A_new_driver_signs_up_to_the_home_page_and_lands_there_after_a_restart()
        {
            string data = Path.Combine(Path.GetTempPath(), "peldarix-" + Guid.NewGuid());
            var settings = new Dictionary<string, string> { ["PELDARIX_CAMERA_IMAGE"] = Path.Combine(AppContext.BaseDirectory, "photo.png") };
            using var server = new Server();
            using (var app = new App(server.Url, data, settings))
            {
                app.SignUp(server, "0612345678");
            }
            using (var app = new App(server.Url, data, settings))
                app.Page("RootPage", "LIBRE");
        }
    }
}
