using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 chemical effects of current: the circuit's meters follow the liquid and the key.
    public class ElectricTests
    {
        [Fact]
        public void ClosingTheKeyLightsTheBulbThroughTheLiquid()
        {
            Driver.Start("GARNOVO081401_ElectricConductionInLiquids");
            var bulb = Driver.Find("lf_bulb").GetComponent<BulbIntensityControl>();
            // With no key in, the bulb's brightness is exactly 0.
            Assert.Equal(0f, bulb.brightnessValue);
            Driver.Press("plugKey");
            Driver.Wait(2);
            Assert.True(bulb.brightnessValue > 0);
        }

        [Fact]
        public void ClosingTheKeyDeflectsTheCompassNeedle()
        {
            // The scene's compass shows needle deflection, its needle resting north-south (180, where the key's removal returns it)
            Driver.Start("GARNOVO081402_ElectricConductionLiquidsByMagnet", PelmeLix.SimulationType.NonGuided,
                "compass.interactionType=NeedleDeflection", "compass/Needle.eulerAngles=0,180,0");
            var needle = Driver.Find("compass").transform.Find("Needle");
            Assert.Equal(180f, needle.eulerAngles.y, 1);
            Driver.Press("plugKey");
            Driver.Wait(3);
            Assert.Equal(270f, needle.eulerAngles.y, 1);   // lemon juice, the best conductor: the full 90°
        }

        [Fact]
        public void ClosingTheKeyStartsTheCurrentForElectroplating()
        {
            // The scene's plates start at 0.6 of their full size (the size the reversal returns them to): plating takes time
            Driver.Start("GARNOVO081407_Electroplating", PelmeLix.SimulationType.NonGuided, "tr_electroPlating/1.localScale=0.6,0.6,1");
            // mat_wire is private and read by reflection. Its _IsCurrentFlowing is 1 while current
            // flows.
            var wire = (Material)Driver.Simulation().GetType().GetField("mat_wire", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Driver.Simulation());
            Driver.Press("addCuSO4");   // the key's button shows once the salt and the acid are in
            Driver.Wait(5);
            Driver.Press("addH2SO4");
            // The 5 s and 12 s waits let each pour finish before the next control shows.
            Driver.Wait(12);
            Driver.Press("plugKeyInTab1");
            Driver.Wait(3);
            Assert.Equal(1f, wire.GetFloat("_IsCurrentFlowing"));
            Assert.True(Driver.Find("tr_electroPlating").transform.GetChild(1).localScale.x > 0.6f);   // copper deposits on it
        }

        [Fact]
        public void CoinTabLeadsOnToItsResetAfterTheMedal()
        {
            Driver.Start("GARNOVO081407_Electroplating", PelmeLix.SimulationType.NonGuided, "tr_electroPlating/1.localScale=0.6,0.6,1");
            Driver.Tab(2);
            Driver.Wait(1);
            Driver.Press("plugKeyInTab2");
            // 45 s leaves 5 s past the medal at 40 s.
            Driver.Wait(45);   // the medal at half of the 80 s deposit (12 V / 1.5 V)
            Assert.True(Sim.Shown("resetInTab2"));
        }
    }
}
