/*
 * Drives the grade 6 and 7 biology simulations as a player would: each test starts a scene, picks
 * a tab or presses a named button, waits, and checks which models, buttons and labels are active.
 * Sim.Shown, Sim.Field and Sim.Element read the running simulation's state by name, while
 * Driver.Find looks up scene objects.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grades6And7
{
    // Grades 6 and 7, living things: each simulation driven as the player drives it.
    public class BiologyTests
    {
        /// <summary>
        /// Each of these scenes has one tab. Starting must succeed, and after tab 1 is chosen its
        /// named tab content is shown.
        /// </summary>
        [Theory]
        [InlineData("GARNOVO060701_PartsOfPlant", "partsOfAPlant")]
        [InlineData("GARNOVO070902_SoilProfile", "soilProfile")]
        [InlineData("GARNOVO070202_DigestiveSystemGrassEatingAnimals", "digestiveSystemOfRuminant")]
        [InlineData("GARNOVO071101_HumanCirculatorySystem", "humanCirculatorySystem")]
        public void OneTabModelShowsItsTab(string scene, string tab)
        {
            Assert.True(Driver.Start(scene));
            Driver.Tab(1);
            Assert.True(Sim.Shown(tab));
        }

        /// <summary>
        /// Picking a tab shows that tab's setup and hides another. For example, tab 3 of the joints
        /// scene shows go_setups[2] and hides go_setups[0], so the setup index is one below the tab
        /// number.
        /// </summary>
        [Theory]
        [InlineData("GARNOVO060801_TypesOfJointsInHumanBody", 3, "go_setups[2]", "go_setups[0]")]
        [InlineData("GARNOVO071205_StructureOfAFlower", 2, "go_setups[1]", "go_setups[0]")]
        public void TabShowsItsModelOnly(string scene, int tab, string shown, string hidden)
        {
            Driver.Start(scene);
            Driver.Tab(tab);
            Assert.True(Driver.Find(shown).activeSelf);
            Assert.False(Driver.Find(hidden).activeSelf);
        }

        [Theory]
        [InlineData("GARNOVO060702_TypesofLeaves")]
        [InlineData("GARNOVO060703_TypesofRoots")]
        public void SecondTabShowsTheSecondKind(string scene)
        {
            Driver.Start(scene);
            Driver.Tab(2);
            // Tab 2 maps to index 1 of the tabs list, and the object of index 0 is hidden.
            Assert.True(Sim.Element<GameObject>("tabs", 1, "go").activeSelf);
            Assert.False(Sim.Element<GameObject>("tabs", 0, "go").activeSelf);
        }

        [Fact]
        public void PitcherPlantTabMovesTheCameraToThePitcher()
        {
            Driver.Start("GARNOVO070103_PitcherPlant");
            // The second camera location is moved to a known point before the tab change, so after
            // two seconds the camera must be within 0.01 of (2, 3, -4).
            Driver.Find("tr_camLocations").transform.GetChild(1).position = new Vector3(2, 3, -4);
            Driver.Tab(2);
            Driver.Wait(2);
            Assert.True(Vector3.Distance(new Vector3(2, 3, -4), Camera.main.transform.position) < 0.01f);
        }

        [Fact]
        public void MusclesContractThenOfferRelax()
        {
            Driver.Start("GARNOVO060803_MusclesWorking");
            Driver.Press("contract");
            Driver.Wait(2);
            Assert.True(Sim.Shown("relax"));
            Assert.False(Sim.Shown("contract"));
        }

        [Fact]
        public void PullingTheDiaphragmLetsAirIn()
        {
            Driver.Start("GARNOVO071003_MechanismOfBreathing");
            Driver.Press("pull");
            Assert.Equal(90f, Driver.Find("tr_arrow").transform.eulerAngles.z, 2);
            Assert.True(Driver.Find("tr_arrow").activeSelf);
        }

        [Fact]
        public void StarchTestDropsIodineAndOffersReset()
        {
            Driver.Start("GARNOVO060201_StarchTest");
            Driver.Press("test1");
            Driver.Wait(8);
            // After the iodine is dropped, the reagent bottle's liquid level is 0.55 to two
            // decimals and reset1 is offered.
            Assert.Equal(0.55f, Sim.Field<LiquidVolumeAnimator>("liquid_reagentBottle").level, 2);
            Assert.True(Sim.Shown("reset1"));
        }

        [Fact]
        public void ProteinTestPutsTheSpecimenAndWaterInTheTestTube()
        {
            Driver.Start("GARNOVO060202_ProteinTest");
            Driver.Press("add1");
            Driver.Wait(4);
            Driver.Press("addWater1");
            Driver.Wait(4);
            // Once specimen and water are in the tube, the first specimen's label is hidden and
            // the copper sulfate step is the next button.
            Assert.False(Sim.Element<GameObject>("specimens", 0, "go_label").activeSelf);
            Assert.True(Sim.Shown("addCuSO41"));
        }
    }
}
