/*
 * Starts each grade 10 energy, environment or natural resource scene, works one or two of its
 * controls (switches, sliders, tabs, toggles, group picks, button presses), waits a set time, then
 * checks a displayed text, an object's rotation or scale, or which object is active. Some scenes
 * need a component attached with Driver.Add, or an animation event's method invoked with
 * Driver.Call, before their behaviour can be seen.
 */
using System.Linq;
using Player;
using Xunit;

namespace Tests.Grade10
{
    // Grade 10 sources of energy, environment and natural resources (GARNOVO1014… to GARNOVO1016…).
    public class EnergyAndEnvironmentTests
    {
        /// <summary>
        /// Single over all on-screen texts: exactly one path may end with the given suffix,
        /// otherwise the call throws instead of returning a text.
        /// </summary>
        static string Text(string path) => Driver.Texts().Single(t => t.path.EndsWith(path)).text;

        [Fact]
        public void ThermoElectricTurbineTurnsWhenTheHeaterIsOn()
        {
            Driver.Start("GARNOVO101401_ThermoElectric");
            Driver.Press("switch");
            Driver.Slider("heat", 100);
            Driver.Wait(3);
            Assert.NotEqual(0f, Driver.Find("turbineBlades").transform.eulerAngles.z);
            // The switch's own label must change to "switchOffHeater", and the blades must have
            // turned off a zero z angle, after 3 seconds at full heat.
            Assert.Equal("switchOffHeater", Text("Buttons/switch/Text"));
        }

        [Fact]
        public void SolarCellChargesTheBatteryInSunlight()
        {
            Driver.Start("GARNOVO101402_SolarCell");
            Driver.Tab(2);
            Driver.Slider("slider2", 1);
            Driver.Wait(3);
            Assert.Equal("100 %", Text("BatteryDisplay/Child1"));
        }

        [Fact]
        public void HydroPowerControlGateOpensAndCloses()
        {
            Driver.Start("GARNOVO101402_HydroPowerPlants");
            Driver.Tab(2);
            Driver.Wait(2);
            Driver.Press("ControlGates");
            Driver.Wait(4);
            Assert.Equal("close", Text("Buttons/ControlGates/Text"));
        }

        [Fact]
        public void SolarCookerCooksInAnHourOfFullSunlight()
        {
            Driver.Start("GARNOVO101405_SolarCooker");
            Driver.Slider("sunlightSolarCooker", 1);
            Driver.Press("start");
            // StartTimer is called directly because the test cannot rely on the placing animation
            // reaching its end; without this call the timer and temperature checks below would not
            // be reached.
            Driver.Call("StartTimer");   // the pot's placing animation's end calls it
            Driver.Wait(6);
            // After 6 seconds of waiting at full sunlight the timer must read exactly one hour,
            // with the pot at "140 <sup>o</sup>C" and the cooked object shown.
            Assert.Equal("01:00:00", Text("go_timer(Clone)"));
            Assert.Equal("140 <sup>o</sup>C", Text("TemperatureBubble(Clone)/DisplayText"));
            Assert.True(Driver.Find("go_cooked").activeSelf);
        }

        [Fact]
        public void WindTurnsTheTurbineBladesAndTheNacelleShowsItsParts()
        {
            Driver.Start("GARNOVO101404_WindEnergy");
            // The turbine component is added to the WindEnergy object, and the blades are read
            // from that object's first child, which must turn off a zero x angle once wind blows.
            Driver.Add("GARNOVO101404_WindEnergy", "GARNOVO101404_Turbine");
            Driver.Slider("windSpeedInTab1", 1);
            Driver.Wait(1);
            Assert.NotEqual(0f, Driver.Find("GARNOVO101404_WindEnergy/Child0").transform.eulerAngles.x);
            Driver.Tab(2);
            Driver.Toggle("nacelle", true);
            Driver.Wait(3);
            Assert.True(Driver.Find("go_nacellePartsLabel").activeSelf);
        }

        [Fact]
        public void FoodChainTabsShowTheirOwnChain()
        {
            Driver.Start("GARNOVO101502_FoodChain");
            Driver.Tab(4);
            // Tab 4 must show the pond chain while the forest chain is hidden, so each tab shows
            // only its own chain.
            Assert.True(Driver.Find("Pond Food Chain").activeSelf);
            Assert.False(Driver.Find("Forest Food Chain").activeSelf);
        }

        [Fact]
        public void FoodWebHasItsTab()
        {
            Driver.Start("GARNOVO101503_FoodWeb");
            Driver.Tab(1);
            Assert.Contains(Driver.Texts(), t => t.text == "tab1Name");
        }

        [Fact]
        public void PhTestShowsTheChosenWatersPh()
        {
            Driver.Start("GARNOVO101603_pHTestOfTheWater");
            Driver.Group("typeOfWater", 2);
            Driver.Wait(1);
            Driver.Press("pour");
            Driver.Wait(6);
            // The second water type must read exactly "7.8" six seconds after pouring.
            Assert.Equal("7.8", Text("tm_pHNumber"));
        }

        [Fact]
        public void RainFillsTheWellAndResetEmptiesIt()
        {
            Driver.Start("GARNOVO101610_TraditionalWaterHarvesting");
            Driver.Press("startRainTab1");
            // After 41 seconds of rain the well's y scale must be above 1; reset must then set it
            // to exactly 0 at once, with no wait between.
            Driver.Wait(41);
            Assert.True(Driver.Find("Khadin_System_CS/Water_Well").transform.localScale.y > 1);
            Driver.Press("resetTab1");
            Assert.Equal(0f, Driver.Find("Khadin_System_CS/Water_Well").transform.localScale.y);
        }
    }
}
