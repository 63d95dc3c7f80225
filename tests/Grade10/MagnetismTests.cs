/*
 * Drives grade 10 magnetism scenes through the player's own calls (keys, toggles, sliders, tabs,
 * presses) and checks meter texts, transform rotations and scales, and which objects or behaviours
 * are enabled. Angles are compared through Mathf.DeltaAngle, which gives a signed difference
 * between -180 and 180, so a wrap past 360 does not look like a large turn. Some scenes need a
 * component added or a field set before the controls act, and one test samples the needle frame by
 * frame to catch a short swing.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade10
{
    // Grade 10 magnetic effects of electric current (GARNOVO1013…), through the player's own calls.
    public class MagnetismTests
    {
        /// <summary>
        /// Needs exactly one text whose path ends in the meter name plus "/Child0"; otherwise
        /// Single throws.
        /// </summary>
        static string Reading(string meter) => Driver.Texts().Single(t => t.path.EndsWith(meter + "/Child0")).text;

        static Vector3 Euler(string name) => Driver.Find(name).transform.eulerAngles;

        [Fact]
        public void NeedleDeflectionAmmeterFollowsTheBattery()
        {
            Driver.Start("GARNOVO101301_NeedleDeflection");
            Driver.Press("plugKey");
            Driver.Wait(1);
            Driver.Toggle("toggle1", true);
            Driver.Wait(2);
            Assert.Equal("-200", Reading("scr_milliAmmeter"));
        }

        [Fact]
        public void MagneticFieldSliderScalesTheMagnet()
        {
            Driver.Start("GARNOVO101302_MagneticField");
            Driver.Slider("slider1", 0.05f);
            // A slider value of 0.05 must scale the magnet to exactly 1.85 on x, compared to three
            // decimal places.
            Assert.Equal(1.85f, Driver.Find("tr_magnet").transform.localScale.x, 3);
        }

        [Fact]
        public void ReversingTheBatteryTurnsTheCompassNeedle()
        {
            Driver.Start("GARNOVO101304_MagneticFieldDirection");
            Driver.Set("tr_compass", "Compass", "interactionType", "StraightMagneticField");
            Driver.Press("PlaceRemoveKey");
            Driver.Wait(2);
            float before = Euler("tr_compass/Needle").y;
            Driver.Toggle("toggle1", true);
            Driver.Wait(3);
            // The needle's y angle is taken after the key is placed and again after reversal;
            // their wrapped difference must be 180 when rounded to a whole degree, so either
            // direction of turn passes.
            Assert.Equal(180f, Mathf.Abs(Mathf.DeltaAngle(before, Euler("tr_compass/Needle").y)), 0);
        }

        [Fact]
        public void RightHandRuleAmmeterFollowsTheBattery()
        {
            Driver.Start("GARNOVO101306_RightHandRule");
            Driver.Press("PlaceRemoveKey");
            Driver.Wait(2);
            Driver.Toggle("toggle1", true);
            Driver.Wait(3);
            Assert.Equal("500", Reading("scr_ammeter"));
        }

        [Fact]
        public void StraightConductorCurrentIsSixVoltsOverTheRheostat()
        {
            Driver.Start("GARNOVO101305_MagneticFieldStraightConductor");
            Driver.Set("scr_ammeter", "DigitalMeter", "isMilliMeter", "on");
            Driver.Press("placeKey");   // disabled until the filings are sprinkled: does nothing
            Driver.Slider("slider1", 80);
            Driver.Press("sprinkle");
            Driver.Wait(10);
            Driver.Press("placeKey");
            Driver.Wait(2);
            // The expected 75 is six volts over the rheostat's 80: 6 / 80 = 0.075 amperes, shown
            // as 75 on the meter set to milliamperes.
            Assert.Equal("75", Reading("scr_ammeter"));
        }

        [Fact]
        public void CircularConductorShowsItsFieldLines()
        {
            Driver.Start("GARNOVO101307_CircConducMagntField");
            Driver.Press("PourDust");
            Driver.Wait(11);
            Driver.Press("PlaceRemoveKey");
            Driver.Wait(3);
            Driver.Toggle("toggle2", true);
            // Turning the toggle on and straight back off must leave the field lines hidden, with
            // no wait between the two.
            Driver.Toggle("toggle2", false);
            Assert.False(Driver.Find("tr_fieldLines").activeSelf);
        }

        [Fact]
        public void FlemingsConductorSwingsWithTheVoltage()
        {
            Driver.Start("GARNOVO101308_FlemingsLeftHandRule");
            Driver.Add("Conductor", "GARNOVO101308_Working");
            Driver.Add("Wire", "GARNOVO101308_WireFromCoilToConductor");
            Driver.Press("plugKey");
            Driver.Wait(3);
            // DeltaAngle maps the pivot's z angle into -180 to 180, so a swing just below zero
            // reads as negative rather than near 360 and the comparison with the higher voltage
            // stays ordered.
            float low = Mathf.DeltaAngle(0, Euler("tr_conductorPivot").z);
            Driver.Slider("supplyVoltage", 4);
            Driver.Wait(3);
            // A higher supply voltage must swing the conductor further to the negative side than
            // the starting voltage did.
            Assert.True(Mathf.DeltaAngle(0, Euler("tr_conductorPivot").z) < low);
        }

        [Fact]
        public void MotorAndGeneratorShowTheCoilTurns()
        {
            Driver.Start("GARNOVO101309_ElectricMotor");
            Driver.Slider("coilTurnes", 1);
            Assert.False(Driver.Find("go_Coil2").activeSelf);

            // Starting a second scene in the same test moves the Driver on to the AC generator,
            // where five turns must show the third coil object.
            Driver.Start("GARNOVO101312_ElectricACGenerator");
            Driver.Slider("coilTurnes", 5);
            Assert.True(Driver.Find("go_Coil3").activeSelf);
        }

        [Fact]
        public void GeneratorLeftPausedCanBePausedAgainOnReturn()
        {
            Driver.Start("GARNOVO101312_ElectricACGenerator");
            Driver.Tab(2);
            Driver.Press("pause");
            Driver.Tab(1);
            Driver.Tab(2);
            // After pausing on tab 2, leaving and coming back must show the "pause" control again,
            // so the generator can be paused a second time.
            Assert.True(Sim.Shown("pause"));
        }

        [Fact]
        public void FlippingTheMagnetTurnsIt()
        {
            Driver.Start("GARNOVO101310_ElectroMagneticInductionMagnet");
            Driver.Toggle("toggle1", true);
            Driver.Wait(2);
            Assert.Equal(180f, Euler("tr_magnet").z, 1);
        }

        [Fact]
        public void InductionCoilDeflectsTheGalvanometerWhenTheKeyIsPlaced()
        {
            Driver.Start("GARNOVO101311_ElectroMagneticInductionCoil");
            Driver.Slider("slider1", 3);
            Driver.Press("placeKey");
            float peak = 0;
            // Fifty samples 0.02 seconds apart cover one second of play, and the largest absolute
            // needle angle seen is kept, since a swing can return to rest before any single later
            // check.
            for (int frame = 0; frame < 50; frame++)
            {
                Driver.Wait(0.02f);
                peak = Mathf.Max(peak, Mathf.Abs(Mathf.DeltaAngle(0, Euler("tr_galvanometerNeedle").z)));
            }
            // Precision 0 rounds to whole degrees, so the peak must round to 35.
            Assert.Equal(35f, peak, 0);
        }

        [Fact]
        public void DomesticCircuitLedGoesOutWithItsFuse()
        {
            Driver.Start("GARNOVO101313_DomesticElectricCircuits");
            var controller = Driver.Add("Controller", "GARNOVO101313_Controller");
            // Reflection reads the lf_led field whether public or not, and casts it to Behaviour
            // so its enabled flag can be checked.
            var led = (Behaviour)controller.GetType().GetField("lf_led", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(controller);
            Driver.Tab(4);
            Assert.True(led.enabled);
            Driver.Toggle("5AFuse", false);
            // Turning off the 5A fuse must disable the LED at once, with no wait after the toggle.
            Assert.False(led.enabled);
        }
    }
}
