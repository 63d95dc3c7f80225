/*
 * Starts each grade 10 current electricity scene, sets the meters and controls a circuit needs
 * (key, sliders, battery reversal, resistor choice), waits, then compares the meters' displayed
 * text with the values the circuit code should compute. Readings are exact strings, so formatting
 * such as "12.5" or "-225" must match as well as the value. One test checks a mode switch between
 * label sets instead of a reading.
 */
using System.Linq;
using Player;
using Xunit;

namespace Tests.Grade10
{
    // Grade 10 current electricity (GARNOVO1012…): the meters show the current and voltage each circuit's code
    // computes from the values set. A milliammeter's isMilliMeter is what its scene held, set as the scene would.
    public class CurrentElectricityTests
    {
        /// <summary>
        /// Single needs exactly one on-screen text whose path ends in the meter's name plus
        /// "/Child0"; none, or two meters sharing a name suffix, makes the call throw rather than
        /// pick one.
        /// </summary>
        static string Reading(string meter) => Driver.Texts().Single(t => t.path.EndsWith(meter + "/Child0")).text;

        static void MilliAmmeter(string name) => Driver.Set(name, "DigitalMeter", "isMilliMeter", "on");

        [Fact]
        public void ElectricCurrentFollowsTheCellsAndTheirDirection()
        {
            Driver.Start("GARNOVO101201_ElectricCurrent");
            MilliAmmeter("MilliAmmeter");
            Driver.Press("plugKey");
            Driver.Slider("voltage", 3);
            // Reversing the battery must flip the sign, so the expected reading is the negative
            // "-225" rather than 225.
            Driver.Toggle("reverseBattery", true);
            Driver.Wait(2);
            Assert.Equal("-225", Reading("MilliAmmeter"));
        }

        [Fact]
        public void PotentialDifferenceIsTheSupplyVoltage()
        {
            Driver.Start("GARNOVO101202_PotentialDifference");
            Driver.Press("plugKey");
            Driver.Slider("voltage", 4);
            Driver.Wait(2);
            // A slider value of 4 expected to read "6" volts matches the Ohm's law case, where 3
            // cells read "4.5", both at 1.5 volts for each step.
            Assert.Equal("6", Reading("Voltmeter"));
        }

        [Fact]
        public void CircuitDiagramRheostatSetsThePrimaryCurrent()
        {
            Driver.Start("GARNOVO101203_CircuitDiagram");
            MilliAmmeter("MilliAmmeter");
            Driver.Tab(8);
            Driver.Slider("Rheostat (Rh)", 100);
            Driver.Wait(1);
            // A rheostat setting of 100 must give "12.5" mA and place the rider at x 0.6, compared
            // to three decimal places, so the slider drives both the meter and the rider's
            // position.
            Assert.Equal("12.5", Reading("MilliAmmeter"));
            Assert.Equal(0.6f, Driver.Find("rheostat_rider").transform.localPosition.x, 3);
        }

        [Fact]
        public void OhmsLawCurrentIsVoltageOverResistanceAndAPointIsDrawn()
        {
            Driver.Start("GARNOVO101204_OhmsLaw");
            Driver.Slider("NoOfCells", 3);
            Driver.Press("plugKey");
            Driver.Wait(1);
            // The expected readings imply 1.5 volts a cell (3 × 1.5 = 4.5) and a current of "0.2"
            // on the milliammeter, which is not switched to millimetre mode here.
            Assert.Equal("4.5", Reading("Voltmeter"));
            Assert.Equal("0.2", Reading("MilliAmmeter"));

            Driver.Press("drawPoint");
            // Drawing a point after this reading must turn on the third graph point object.
            Assert.True(Driver.Find("go_graphPoints[2]").activeSelf);
        }

        [Theory]
        [InlineData("GARNOVO101205_ElectricalResistance", 2, "90")]
        [InlineData("GARNOVO101206_FactorsAffectingResistance", 1, "9")]
        public void ChosenResistorSetsTheCurrent(string scene, int option, string milliAmperes)
        {
            Driver.Start(scene);
            MilliAmmeter("DigitalMilliAmmeter");
            Driver.Press("plugKey");
            Driver.Wait(1);
            Driver.Group("ChooseOption", option);
            Driver.Wait(1);
            // The meter is switched to milliamperes before the key is placed, and the option is
            // chosen only after a second of current flow, so the reading reflects a change of
            // resistor in a live circuit.
            Assert.Equal(milliAmperes, Reading("DigitalMilliAmmeter"));
        }

        [Theory]
        [InlineData("GARNOVO101207_ResistorsInSeries", "37.5")]
        [InlineData("GARNOVO101208_ResistorsInParallel", "350")]
        public void ResistorsSetTheMainCurrent(string scene, string milliAmperes)
        {
            Driver.Start(scene);
            MilliAmmeter("MilliAmmeterMain");
            Driver.Press("plugKey1");
            Driver.Slider("Resistor1", 2);
            Driver.Slider("Resistor2", 3);
            Driver.Wait(2);
            // Both scenes must show "3" on the main voltmeter for the same slider settings, so the
            // different currents (37.5 in series, 350 in parallel) come only from how the two
            // resistors combine.
            Assert.Equal(milliAmperes, Reading("MilliAmmeterMain"));
            Assert.Equal("3", Reading("VoltmeterMain"));
        }

        [Fact]
        public void HeatingEffectConstructionModeShowsTheStructureLabels()
        {
            Driver.Start("GARNOVO101209_ApplicationsOfHeatingEffect");
            // The first entry of SelectMode must show the structure labels and hide the main ones.
            Driver.Group("SelectMode", 1);
            Driver.Wait(1);
            Assert.True(Driver.Find("StructureLabelsControl").activeSelf);
            Assert.False(Driver.Find("MainLabelsControl").activeSelf);
        }
    }
}
