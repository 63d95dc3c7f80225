/*
 * Drives matter and atom scenes through buttons, option groups and tabs, usually waiting a set
 * time before checking which labels or messages are shown or which children of a setup are active.
 * Labels are compared as exact strings, markup included. The last test adds CircleDraw to an orbit
 * moved off the origin and checks every point of the line it draws.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade9
{
    // Grade 9, matter and atoms: each simulation through the control the player acts on, and what it computes.
    public class MatterTests
    {
        /// <summary>
        /// Texts builds a fresh list of every label's text on each call, so each assertion sees the
        /// texts as they stand at that moment.
        /// </summary>
        static List<string> Texts() => Driver.Texts().Select(t => t.text).ToList();
        static bool Active(string name) => Driver.Find(name).activeInHierarchy;
        /// <summary>
        /// Child picks a child by index, so these checks rely on the order of children in each
        /// setup.
        /// </summary>
        static GameObject Child(string name, int i) => Driver.Find(name).transform.GetChild(i).gameObject;

        [Fact]
        public void GasesAreCompressible_FillingWaterLeadsToChalk()
        {
            Driver.Start("GARNOVO090111_GasesAreReadilyCompressible");
            Driver.Press("fillWater");
            Driver.Wait(12);
            Assert.Contains("fillChalk", Texts());
            // Twelve seconds after the press, the next step's label is expected in place of the
            // first: fillChalk is present and fillWater is gone.
            Assert.DoesNotContain("fillWater", Texts());
        }

        [Fact]
        public void BoilingPoint_HeatingShowsTheIceAtZero()
        {
            Driver.Start("GARNOVO090112_BoilingPointOfWaterAndMeltingPointOfIce");
            Driver.Press("heat");
            Driver.Wait(4);
            // Four seconds of heating are expected to show the ice at 0 °C along with its first
            // message.
            Assert.Contains("0 <sup>o</sup>C", Texts());
            Assert.Contains("iceMessage1", Texts());
        }

        [Fact]
        public void BoilingPoint_ResetShowsOnceTheWaterHasBoiledAway()
        {
            Driver.Start("GARNOVO090112_BoilingPointOfWaterAndMeltingPointOfIce");
            Driver.Press("heat");
            // 190 s of heating are expected to boil the water off, bringing its second message and
            // the reset button.
            Driver.Wait(190);
            Assert.Contains("waterMessage2", Texts());
            Assert.Contains("reset", Texts());
        }

        [Fact]
        public void Sublimation_HeatingShrinksTheSalt()
        {
            Driver.Start("GARNOVO090113_Sublimation");
            Driver.Press("heat");
            Driver.Wait(12);
            // Twelve seconds of heating should shrink the salt below 0.8 on x.
            Assert.True(Driver.Find("tr_salt").transform.localScale.x < 0.8f);
        }

        [Theory]
        [InlineData(1, "26 <sup>o</sup>C")]
        [InlineData(2, "23 <sup>o</sup>C")]
        public void Evaporation_ConditionSetsTheTemperature(int condition, string shown)
        {
            Driver.Start("GARNOVO090114_FactorsAffectingEvaporation");
            Driver.Group("condition", condition);
            // Condition 1 is expected to show 26 °C and condition 2 to show 23 °C.
            Assert.Contains(shown, Texts());
        }

        [Fact]
        public void TypesOfMixture_AddingToBeakerAOffersBeakerB()
        {
            Driver.Start("GARNOVO090201_TypesOfMixture");
            Driver.Press("addToBeakerA");
            Driver.Wait(12);
            Assert.Contains("addToBeakerB1", Texts());
        }

        [Fact]
        public void Solutions_SampleChangesTheWatchGlass()
        {
            Driver.Start("GARNOVO090202_SuspensionColloidalAndTrueSolution");
            Driver.Group("sampleTab1", 1);
            // Sample option 1 should show the watch glass's seventh child (index 6) and hide the
            // sixth.
            Assert.True(Child("tr_watchGlass", 6).activeSelf);
            Assert.False(Child("tr_watchGlass", 5).activeSelf);
        }

        [Fact]
        public void ImmiscibleLiquids_SolutionShowsItsLiquid()
        {
            Driver.Start("GARNOVO090206_SeparationOfTwoImmiscibleLiquids");
            Driver.Group("solution1", 1);
            // Solution option 1 should show the setup's fourth child and hide its third.
            Assert.True(Child("tr_solution1Setup", 3).activeSelf);
            Assert.False(Child("tr_solution1Setup", 2).activeSelf);
        }

        [Fact]
        public void Chromatography_ConnectingOffersDip()
        {
            Driver.Start("GARNOVO090207_Chromatography");
            Driver.Press("connect");
            Driver.Wait(12);
            Assert.Contains("dip", Texts());
        }

        [Theory]
        [InlineData("GARNOVO090208_SeparationOfTwoMiscibleLiquidsByDistillation")]
        [InlineData("GARNOVO090209_SeparationMiscibleFractionalDistillation")]
        public void Distillation_MixingFillsTheBeaker(string scene)
        {
            Driver.Start(scene);
            // The beaker's fourth child starts hidden and must show 12 s after mixing, in both
            // distillation scenes.
            Assert.False(Child("tr_beaker", 3).activeSelf);
            Driver.Press("mix");
            Driver.Wait(12);
            Assert.True(Child("tr_beaker", 3).activeSelf);
        }

        [Fact]
        public void WaterPurification_StartPlaysTheAnimation()
        {
            Driver.Start("GARNOVO090210_WaterPurificationSystem");
            Driver.Press("start");
            Assert.True(Driver.Simulation().GetComponent<Animation>().isPlaying);
        }

        [Fact]
        public void ConservationOfMass_PouringOffersPlace()
        {
            Driver.Start("GARNOVO090301_LawofConservationofMass");
            Driver.Group("choose", 1);
            // Choosing option 1 shows the label's second child at once, before the pour.
            Assert.True(Child("go_labelR1", 1).activeSelf);
            Driver.Press("pour");
            Driver.Wait(12);
            Assert.Contains("place", Texts());
        }

        [Fact]
        public void ModelsOfAtom_BohrTabShowsTheOrbits()
        {
            Driver.Start("GARNOVO090402_ModelsofAnAtom");
            Driver.Tab(3);
            Assert.True(Active("go_orbit"));
            // Tab 3 should show go_orbit in the hierarchy while go_orbitPlane's own flag stays
            // off.
            Assert.False(Driver.Find("go_orbitPlane").activeSelf);
        }

        // CircleDraw, a scene component of the atom's orbits: a circle of radius 1 around its object.
        [Fact]
        public void CircleDraw_DrawsAUnitCircleAroundItsObject()
        {
            Driver.Start("GARNOVO090402_ModelsofAnAtom");
            var orbit = Driver.Find("go_orbit");
            orbit.transform.position = new Vector3(2, 1, 0);
            Driver.Add("go_orbit", "CircleDraw");
            Driver.Wait(0.1f);
            var line = orbit.GetComponent<LineRenderer>();
            // The line must have 126 points, each at distance 1 from (2, 1, 0) to three decimals,
            // so the circle is centred on the object's moved position.
            Assert.Equal(126, line.positionCount);
            Assert.All(Enumerable.Range(0, line.positionCount), i => Assert.Equal(1f, Vector3.Distance(line.GetPosition(i), new Vector3(2, 1, 0)), 3));
        }
    }
}
