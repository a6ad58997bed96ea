/*
 * Checks that Helper.DoesArcGISProExist follows the installs registered through the shared test
 * environment: false before registration, true after, and an exception when the registration lacks
 * a location.
 */
using Esri.prosdk_utilities.Helpers;
using Microsoft.Win32;
using System;
using Xunit;

namespace Esri.prosdk_utilities.Tests {
    public class InstallTests : TestEnvironment {
        [Fact]
        public void ArcGISProExistsWhenItsInstallIsRegistered() {
            // Nothing is registered yet, so the check must report false.
            Assert.False(Helper.DoesArcGISProExist());

            RegisterInstalls();
            Assert.True(Helper.DoesArcGISProExist());

            Unregister("ArcGISPro");
            // Re-registering with a null second argument makes the check throw instead of
            // returning false.
            Register("ArcGISPro", null, "3.5.0.57366");
            var error = Assert.Throws<InvalidOperationException>(() => Helper.DoesArcGISProExist());
            Assert.Equal("Install location could not be found. Please verify that ArcGIS Pro and the SDK are both installed correctly.", error.Message);
        }
    }
}
