/*
 * Drives grade 10 biology scenes by name through the Driver and checks the outcome after one
 * control changes (a tab, a toggle group entry, or a pair of button presses with waits). The
 * checks are which of two named objects is active, how far a transform has scaled, or how many
 * children a scene array's transforms hold. Each test starts its own scene first, so no state
 * passes from one test to the next.
 */
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Tests.Sim;

namespace Tests.Biology
{
    // Grade 10 biology, reproduction, heredity and evolution (GARNOVO1008…, GARNOVO1009…), as the player drives them,
    // and the scene rules they rest on.
    public class ReproductionAndHeredityTests
    {
        /// <summary>
        /// Reads the object's own active flag (activeSelf), not whether its parents are active, so
        /// an object switched on under a hidden parent still counts as shown.
        /// </summary>
        static bool Active(string name) => Driver.Find(name).activeSelf;

        [Theory]
        [InlineData("GARNOVO100801_MaleReproductionSystem", 3, "Sperm", "Male Human Body")]
        [InlineData("GARNOVO100802_FemaleReproductionSystem", 4, "Ovum", "Female HumanBody")]
        [InlineData("GARNOVO100805_HumanSperm", 2, "go_setups[1]", "go_setups[0]")]
        public void TabShowsItsModel(string scene, int tab, string shown, string hidden)
        {
            Driver.Start(scene);
            Driver.Tab(tab);
            // Both objects are checked only after 1.5 seconds of play following the tab change;
            // checking the hidden one as well catches a tab that turns its model on without
            // turning the other off.
            Driver.Wait(1.5f);
            Assert.True(Active(shown));
            Assert.False(Active(hidden));
        }

        [Fact]
        public void PotatoBudsGrowAfterWatering()
        {
            Driver.Start("GARNOVO100803_VegetativePropagation");
            Driver.Press("dropWater");
            Driver.Wait(6);
            Driver.Press("placePotatoes");
            // The water is given 6 seconds before the potatoes are placed, then 32 more to grow;
            // the first grandchild of the potato setup must reach an x scale of 2, compared to two
            // decimal places.
            Driver.Wait(32);
            Assert.Equal(2f, Field<Transform>("tr_potatoSetup").GetChild(0).GetChild(0).localScale.x, 2);
        }

        [Theory]
        [InlineData("GARNOVO100903_HomologousOrgans", " ", 2, "Frog_hand", "Human_hand_Skeleton")]
        [InlineData("GARNOVO100904_AnalogousOrgans", " ", 1, "Bat_Wing", "Bird_Wing_Skeleton")]
        [InlineData("GARNOVO100905_Fossils", "tabs[0].toggleGroupName", 3, "tabs[0].models[3].model", "tabs[0].models[0].model")]
        [InlineData("GARNOVO100906_TracingEvolutionaryRelationships", "tabs[0].toggleGroupNames", 4, "tabs[0].Models[4]", "tabs[0].Models[0]")]
        public void ToggleShowsItsOrgan(string scene, string group, int index, string shown, string hidden)
        {
            Driver.Start(scene);
            // Two rows pass a single space as the group name, and it reaches Group unchanged; the
            // index picks the entry whose object must then be active while the object named last
            // must not.
            Driver.Group(group, index);
            Assert.True(Active(shown));
            Assert.False(Active(hidden));
        }

        [Fact]
        public void SceneFieldObjectHoldsChildrenOnlyUntilTheCodeAddsOne()
        {
            Driver.Start("GARNOVO100805_HumanSperm");
            var counted = Field<Transform[]>("tr_camLocations");
            // The first transform must have exactly SceneFill.ArrayLength children, set up before
            // any code adds to it.
            Assert.Equal(SceneFill.ArrayLength, counted[0].childCount);
            new GameObject("made").transform.SetParent(counted[1]);
            // Exactly one child after parenting one new object shows the second transform started
            // with none.
            Assert.Equal(1, counted[1].childCount);
        }
    }
}
