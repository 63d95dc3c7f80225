/*
 * Drives the grade 6 and 7 chemistry simulations and checks the colours and objects each reaction
 * leaves. Before a colour is compared, the test writes a known colour into the scene's material so
 * the result can be matched exactly.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grades6And7
{
    // Grades 6 and 7, acids, bases and changes: each simulation driven as the player drives it.
    public class ChemistryTests
    {
        [Fact]
        public void LitmusTestShowsEachStripInItsOwnColour()
        {
            Driver.Start("GARNOVO070501_LitmusTest");
            var strips = Sim.Field<MeshRenderer[]>("mr_Litmuses");
            // The strips start with zero alpha; after the test each keeps its own colour with
            // alpha raised to 1.
            strips[0].materials[1].color = new Color(1, 0, 0, 0);
            strips[1].materials[1].color = new Color(0, 0, 1, 0);
            Driver.Press("test");
            Driver.Wait(4);
            Assert.Equal(new Color(1, 0, 0, 1), strips[0].materials[1].color);
            Assert.Equal(new Color(0, 0, 1, 1), strips[1].materials[1].color);
        }

        [Fact]
        public void ChinaRoseTurnsTheTestTubeToTheTabsColour()
        {
            Driver.Start("GARNOVO070503_ChinaRoseIndicator");
            Driver.Tab(2);
            // Tab 2 pairs with the final liquid material at index 1, whose colour the tube must
            // take.
            Sim.Field<Material[]>("mat_finalTestTubeLiquids")[1].color = new Color(0.8f, 0.1f, 0.3f);
            Driver.Press("testInTab2");
            Driver.Wait(10);
            var c = Sim.Field<MeshRenderer>("mr_liquidTestTube").material.color;
            Assert.Equal(0.8f, c.r, 2);
            Assert.Equal(0.1f, c.g, 2);
            Assert.True(Sim.Shown("resetInTab2"));
        }

        [Fact]
        public void IceMeltsInTheSun()
        {
            Driver.Start("GARNOVO070601_PhysicalChanges");
            Driver.Press("placeInSun");
            Driver.Wait(8);
            Assert.True(Sim.Field<Transform[]>("tr_iceCubesInBeaker")[0].localScale.x < 0.9f);
        }

        [Fact]
        public void CarbonDioxideTurnsLimeWaterMilky()
        {
            Driver.Start("GARNOVO070602_CO2WithLimeWater");
            Driver.Press("addVinegar");
            Driver.Wait(8);
            Driver.Press("testForCO2");
            Driver.Wait(30);
            Assert.True(Sim.Field<GameObject>("go_labelRefForLimeWaterTurnedMilky").activeSelf);
            // The Color32 field is converted to Color so it can be compared with the liquid's
            // material colour.
            Assert.Equal((Color)Sim.Field<Color32>("col_finalLime"), Sim.Field<MeshRenderer>("mr_liquidInTestTube").sharedMaterial.color);
        }
    }
}
