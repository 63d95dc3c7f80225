/*
 * Runs grade 10 chemistry simulations from the same text commands the player accepts: each case
 * starts a scene, runs a semicolon-separated script of presses, waits, group picks, tabs and
 * slider moves, checks that no engine exceptions were raised, and reads one result back. That
 * result is either an object's state as Driver.Show prints it, or the whole list of texts on
 * screen. A few facts go further, starting a scene with a field set beforehand, reading a material
 * or component directly, or repeating a press to check it is ignored.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Chemistry10
{
    // Grade 10 chemistry (GARNOVO1001… to GARNOVO1005…): each simulation driven by the player's commands, one control
    // changed and one computed result read back (an object's state, as `show NAME` prints it, or a text).
    public class Grade10ChemistryTests
    {
        /// <summary>
        /// Shared runner for the command-driven cases: the scene must start, every command must
        /// run, and play must raise no exception, before any result is checked.
        /// </summary>
        static void Play(string scene, string commands)
        {
            Assert.True(Driver.Start(scene));
            // Splitting only on ';' keeps spaces inside a command, so "group Select Metal : 2"
            // reaches Program.Run as one string; a command can therefore never contain a semicolon
            // itself.
            foreach (var command in commands.Split(';')) Program.Run(command);
            // Checked after every command has run, so an exception raised by any one of them fails
            // the case even when the final state looks right.
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Each expected value must appear as a substring of Show's output, so numbers are written
        /// exactly as printed: colours as RGBA with three decimals, vectors with two, liquid levels
        /// with two. For example "liquid level 0.45" matches only if Show prints that level rounded
        /// the same way.
        /// </summary>
        [Theory]
        [InlineData("GARNOVO100101_BurningMagnesiumRibbon", "press start;wait 15", "tr_tongs/tr_MgRibbon/Ribbons", "active True")]
        [InlineData("GARNOVO100102_LeadNitrateWithPotassiumIodide", "press pour;wait 15", "tr_testube/PotassiumNitrateLabel", "active True")]
        [InlineData("GARNOVO100104_CombinationReaction", "press pour;wait 15", "tr_beaker/liquid", "colour RGBA(0.818, 0.834, 0.851, 0.916)")]
        [InlineData("GARNOVO100105_DecompositionReaction", "press HeatIronOrCopper;wait 20", "FerricOxideLabel", "active True")]
        [InlineData("GARNOVO100106_DecompositionReactionofLeadNitrate", "press HeatIronOrCopper;wait 20", "LeadOxideLabel", "active True")]
        [InlineData("GARNOVO100107_ElectrolysisOfWater", "press placeRemoveKey;wait 10", "scr_plugKey/Key", "position (0.00, 0.00, 0.00)")]
        [InlineData("GARNOVO100108_DecompositionOfSilverChloride", "press start;wait 15", "mr_solute", "colour RGBA(0.500, 0.500, 0.500, 1.000)")]
        [InlineData("GARNOVO100109_DisplacementReaction", "press start;wait 10", "tr_nail", "colour RGBA(0.910, 0.773, 0.667, 1.000)")]
        [InlineData("GARNOVO100110_DoubleDisplacementReaction", "press start;wait 15", "tr_testTubeBariumChloride/Child1", "liquid level 0.45")]
        [InlineData("GARNOVO100201_pHTestByColourIndicator", "group acids 2;wait 1;press redLitmusForAcids;wait 10", "go_labelReferencedObjects[2]", "active True")]
        [InlineData("GARNOVO100203_AcidsReactWithMetal", "press pour;wait 15;press test;wait 15", "go_h2GasLabel", "active True")]
        [InlineData("GARNOVO100204_BasesReactWithMetal", "press pour;wait 15;press heat;wait 15;press test;wait 15", "go_h2GasLabel", "active True")]
        [InlineData("GARNOVO100205_MetalCarbonatesReactWithAcids", "wait 1;press addDilHClInTab1;wait 16", "tr_solute", "active False")]
        [InlineData("GARNOVO100207_ReactionOfMetallicOxidesWithAcids", "press addDilHCl;wait 15", "liquidAnimator_liquidInTestTube", "liquid level 0.75")]
        [InlineData("GARNOVO100209_PreparationOfHClGas", "press start;wait 15;press dryLithmus;wait 15", "tr_drylithmusPaper", "position (2.47, -2.03, 0.00)")]
        [InlineData("GARNOVO100210_DissolvingOfAcidAndBaseInWater", "press addH2SO4;wait 15", "liquidAnimator_beakerInH2SO4", "liquid level 0.55")]
        [InlineData("GARNOVO100211_pHTestOfDifferentSolutions", "tab 3;press testPH3;wait 15", "tr_strip", "rotation (0.00, 90.00, 0.00)")]
        [InlineData("GARNOVO100215_RemovingWaterOfCrystallisation", "press startHeating;wait 20", "go_labelForAnhydratedCuSO4", "active True")]
        [InlineData("GARNOVO100302_PhysicalPropertyHardness", "group toggleGroup1Name 3;wait 1;press Cut;wait 15", "tr_metals[3]/EmberParitcle", "active True")]
        [InlineData("GARNOVO100303_PhysicalPropertyMalleability", "group toggleGroup1Name 3;wait 1;press hit;wait 15", "tr_metals[3]", "scale (0.82, 0.18, 0.82)")]
        [InlineData("GARNOVO100304_PhysicalPropertyDuctility", "group metals 2;wait 1;press stretchMetal;wait 15", "tr_metals[2]", "scale (0.30, 6.00, 0.30)")]
        [InlineData("GARNOVO100308_ChemicalPropertyAir", "group Select Metal : 2;wait 1;press burn;wait 15", "tr_tongs/tr_metals[2]/Ribbons", "active True")]
        [InlineData("GARNOVO100309_ChemicalPropertyWater", "group toggleGroupName 4;wait 1;press startWaterTest;wait 15", "tr_metals[4]", "position (0.00, -0.24, 0.00)")]
        [InlineData("GARNOVO100310_ChemicalPropertyAcid", "group toggleGroupName 3;wait 1;press start;wait 15", "tr_metals[3]", "position (0.00, -0.24, 0.00)")]
        [InlineData("GARNOVO100311_ChemicalPropertyMetalSalts", "press start;wait 10", "tr_copper", "position (0.00, -0.55, 0.00)")]
        [InlineData("GARNOVO100402_AllotropesOfCarbon", "tab 2", "go_allotropes[1]", "active True")]
        [InlineData("GARNOVO100404_CombustionOfCarbonComponds", "group choose 3;wait 1;press burn;wait 5", "tr_naphthaleneFlame", "active True")]
        [InlineData("GARNOVO100406_ReactionOfSodiumWithEthanol", "press start;wait 15", "go_labelObjectForSodiumEthoxide", "active True")]
        [InlineData("GARNOVO100407_pHTestOfAceticAcidAndHCl", "press testAceticAcidInTab1;wait 15", "mr_solutions[0]", "colour RGBA(1.000, 1.000, 1.000, 1.000)")]
        [InlineData("GARNOVO100409_ReactionOfEthanoicAcidWithBases", "press addEthanoicAcidInTab1;wait 15", "liquidAnimator_reactionTestTube", "liquid level 0.70")]
        [InlineData("GARNOVO100411_CleaningCapacityOfSoap", "press pour;wait 15;press shake;wait 15", "tr_softWaterSetup/Child1", "position (0.00, -0.02, 0.00)")]
        [InlineData("GARNOVO100501_ClassificationOfElements", "tab 2", "go_tables[1]", "active True")]
        public void ControlChangesTheScene(string scene, string commands, string name, string shown)
        {
            Play(scene, commands);
            // Substring match against the printed state, so "active True" also matches a longer
            // line that contains it.
            Assert.Contains(shown, Driver.Show(name));
        }

        [Theory]
        [InlineData("GARNOVO100103_ZincGranulesAndHydrochloricAcid", "press pour;wait 15", "78 <sup>o</sup>C")]
        [InlineData("GARNOVO100202_pHTestByOlfactoryIndicator", "group chooseAIndicator 2;wait 1;press addVanillaEssence;wait 15", "acidResultMessage")]
        [InlineData("GARNOVO100305_PhysicalPropertyHeat", "group toggleGroupName 3;wait 1;press heat;wait 15", "00:00:04")]
        [InlineData("GARNOVO100307_PhysicalPropertySonority", "group metals 2;wait 1;press hitMetal;wait 15", "nextMetal")]
        [InlineData("GARNOVO100312_ElectrolyticRefining", "slider Voltage 2", "3V")]
        [InlineData("GARNOVO100403_SaturatedAndUnsaturatedCarbonCompounds", "slider numberOfAtomsAlkane 6", "hexane")]
        [InlineData("GARNOVO100408_FormationOfEster", "press startHeating;wait 15;press MixWithWater;wait 10", "FrootySmell")]
        public void ControlShowsAText(string scene, string commands, string text)
        {
            Play(scene, commands);
            // Unlike the previous case, this is a match against whole elements: one on-screen text
            // must equal the expected string exactly, such as "3V" or "00:00:04", not merely
            // contain it.
            Assert.Contains(text, Driver.Texts().Select(t => t.text));
        }

        [Fact]
        public void PHStripReadsTheSolutionsLevelThatTheSceneHeld()
        {
            // The scene starts non-guided with pHLevels[2] set to 3.5; finding "pH 3.5" on screen
            // afterwards shows the strip reads its value from that entry rather than from a fixed
            // number.
            Driver.Start("GARNOVO100211_pHTestOfDifferentSolutions", PelmeLix.SimulationType.NonGuided, "pHLevels[2]=3.5");
            Driver.Tab(3);
            Driver.Press("testPH3");
            Driver.Wait(15);
            Assert.True(Sim.Shown("pH 3.5"));
        }

        [Fact]
        public void ChangingTabRestoresTheReactionTubesLiquidColour()
        {
            Driver.Start("GARNOVO100205_MetalCarbonatesReactWithAcids");
            // The shared material is fetched once, and its colour is read before the acid is
            // added, so the test can check that returning to tab 2 brings back the colour the
            // liquid had at start.
            var liquid = Sim.Field<MeshRenderer>("mr_liquidInReactionTestTube").sharedMaterial;
            var colour = liquid.color;
            Driver.Wait(1);
            Driver.Press("addDilHClInTab1");
            Driver.Wait(16);
            Driver.Tab(2);
            Driver.Wait(1);
            // Compares against the starting colour, so a reaction colour left on the shared
            // material after the tab change fails the test.
            Assert.Equal(colour, liquid.color);
        }

        [Fact]
        public void AWorldSpaceButtonNotShownYetIgnoresATouch()
        {
            // The second press comes straight after the first, with no wait, while its button is
            // not yet shown; the liquid must then be at the single-pour level, 0.69 after 6
            // seconds, not at a level from two pours.
            Play("GARNOVO100205_MetalCarbonatesReactWithAcids", "press addDilHClInTab1;press addDilHClInTab1;wait 6");
            Assert.Contains("liquid level 0.69", Driver.Show("liquidAnimator_reactionTestTube"));
        }

        [Fact]
        public void CovalentBondsSwitchesToTheElectronDotStructure()
        {
            // Picking the first entry of hydrogenStructure must hide the first object of the first
            // bond set and show the second.
            Play("GARNOVO100401_CovalentBonds", "group hydrogenStructure 1;wait 1");
            Assert.False(Driver.Find("go_bonds[0].go[0]").activeSelf);
            Assert.True(Driver.Find("go_bonds[0].go[1]").activeSelf);
        }

        [Fact]
        public void PolishingBringsOutTheMetalsLustre()
        {
            Play("GARNOVO100301_PhysicalPropertySurface", "group selectMetal : 1;wait 1;press polish;wait 15");
            // The second material on the first grandchild of the chosen metal's setup carries the
            // lustre; after polishing its alpha must be 1 to two decimal places.
            var polished = Driver.Find("tr_metalSet[1]").transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().materials[1];
            Assert.Equal(1f, polished.color.a, 2);
        }

        [Fact]
        public void PluggingTheKeyLightsTheBulbThroughAMetal()
        {
            Play("GARNOVO100306_PhysicalPropertyElectricity", "group metals 2;wait 1;press plugKey1;wait 10");
            // A brightness of exactly 5 on the bulb's control is expected once the key is plugged
            // with the second metal in the circuit.
            Assert.Equal(5f, Driver.Find("scr_bulbIntensity").GetComponent<BulbIntensityControl>().brightnessValue);
        }
    }
}
