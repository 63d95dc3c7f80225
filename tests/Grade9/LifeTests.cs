/*
 * Starts each cell, tissue and kingdom scene, switches tabs or option groups through Driver, and
 * checks which models are active. Theories share one body across scenes whose hierarchies match,
 * and some scenes start with "path=value" overrides that set a tab's name or the size of the tabs
 * array before the test runs. Models are found by path under the simulation object, by Driver's
 * name lookup, or, for RBC, through Engine's list of all game objects.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Grade9
{
    // Grade 9, cells, tissues and the diversity of living things: each simulation through its tabs and toggle
    // groups, and the model it shows.
    public class LifeTests
    {
        /// <summary>
        /// Active checks activeInHierarchy, so it is false when any parent is hidden even if the
        /// object's own flag is set.
        /// </summary>
        static bool Active(string name) => Driver.Find(name).activeInHierarchy;

        [Fact]
        public void OsmosisWithAnEgg_RemovingTheShellFadesInTheYolks()
        {
            Driver.Start("GARNOVO090502_OsmosisWithAnEgg");
            Driver.Press("removeShell");
            Driver.Wait(12);
            // After 12 s the yolk's alpha must exceed 0.2, showing that the fade has begun.
            Assert.True(Driver.Find("mr_yolkH2O").GetComponent<Renderer>().material.color.a > 0.2f);
        }

        [Fact]
        public void Meristems_ApicalTypeShowsStemOrRoot()
        {
            Driver.Start("GARNOVO090601_MeristematicTissue");
            Driver.Tab(2);
            Program.Run("group \" \" 1"); // the group's key is a space: the player takes it quoted
            Driver.Wait(2);
            // Two seconds after the choice, the first meristem is expected to be hidden and the
            // third shown.
            Assert.False(Driver.Find("mr_meristems[0]").activeSelf);
            Assert.True(Driver.Find("mr_meristems[2]").activeSelf);
        }

        [Theory]
        [InlineData("GARNOVO090602_SimplePermanentTissue")]
        [InlineData("GARNOVO090604_EpithelialTissue")]
        public void Tissues_EachTabShowsItsSetup(string scene)
        {
            Driver.Start(scene);
            Driver.Tab(2);
            Assert.True(Driver.Find("go_setups[1]").activeSelf);
            Assert.False(Driver.Find("go_setups[0]").activeSelf);
        }

        [Fact]
        public void ConnectiveTissue_BloodCellGroupShowsPlatelets()
        {
            Driver.Start("GARNOVO090605_ConnectiveTissue");
            Driver.Tab(5);
            // Option 1 in the fifth tab's group is expected to show Platelets and hide RBC.
            Driver.Group("tab5Name", 1);
            Assert.True(Active("Platelets"));
            Assert.False(Engine.AllGameObjects().First(g => g.name == "RBC").activeSelf);
        }

        [Theory]
        [InlineData("GARNOVO090606_MuscularTissues", "Smooth_Muscle", "Striated_Muscle")]
        [InlineData("GARNOVO090701_Monera", "Anabaena", "Bacteria_RodShape")]
        [InlineData("GARNOVO090702_Protista", "Amoeba", "Paramecium")]
        [InlineData("GARNOVO090703_Fungi", "Penicillium", "Aspherigillus")]
        public void Kingdoms_SecondTabShowsItsOrganism(string scene, string shown, string hidden)
        {
            Driver.Start(scene);
            Driver.Tab(2);
            // Paths are relative to the simulation object; Transform.Find returns null for a
            // missing path, so a wrong name fails with a null reference rather than at the
            // assertion.
            Assert.True(Driver.Simulation().transform.Find("Setup/" + shown).gameObject.activeSelf);
            Assert.False(Driver.Simulation().transform.Find("Setup/" + hidden).gameObject.activeSelf);
        }

        [Theory]
        [InlineData("GARNOVO090704_PlantaeSet1", "Setup/Thallophyta/Ulva", "Setup/Thallophyta/Cladophora")]
        [InlineData("GARNOVO090705_PlantaeSet2", "Setup/Gymnosperms/Cycas", "Setup/Gymnosperms/Pinus")]
        public void Plantae_GroupShowsTheChosenPlant(string scene, string shown, string hidden)
        {
            Driver.Start(scene);
            // Option 1 of the first group should show the first plant given and hide the second.
            Driver.Group("toggleGroup1Name", 1);
            Assert.True(Driver.Simulation().transform.Find(shown).gameObject.activeSelf);
            Assert.False(Driver.Simulation().transform.Find(hidden).gameObject.activeSelf);
        }

        // The scene's tabs are [Serializable] structs of models, named after their element: the chosen toggle's
        // (or tab's) model is shown.
        [Theory]
        [InlineData("GARNOVO090706_AnimaliaInvertebratesSet1")]
        [InlineData("GARNOVO090707_AnimaliaInvertebratesSet2")]
        [InlineData("GARNOVO090708_AnimaliaInvertebratesSet3")]
        public void Invertebrates_ToggleShowsTheChosenModel(string scene)
        {
            Driver.Start(scene);
            Driver.Group("tabs[0].toggleGroupNames", 1);
            // Option 1 should show the first tab's second model and hide its first.
            Assert.True(Driver.Find("tabs[0].Models[1]").activeSelf);
            Assert.False(Driver.Find("tabs[0].Models[0]").activeSelf);
        }

        [Fact]
        public void InvertebratesSet2_SecondTabNamesTheChosenSpecies()
        {
            // Scene-held: the second tab's name, the one the code puts the message box on
            Driver.Start("GARNOVO090707_AnimaliaInvertebratesSet2", PelmeLix.SimulationType.NonGuided, "tabs[1].tabName=tab2Name");
            Driver.Tab(2);
            Driver.Group("tabs[1].toggleGroupNames", 2);
            // The shown text must equal tabs[1].objectNames[2] exactly, the entry at the chosen
            // option's index.
            Assert.Contains(Driver.Texts(), t => t.text == "tabs[1].objectNames[2]");
        }

        [Theory]
        [InlineData("GARNOVO090709_Reptilia")]
        [InlineData("GARNOVO090710_Amphibia")]
        [InlineData("GARNOVO090711_Aves")]
        [InlineData("GARNOVO090712_Pisces")]
        [InlineData("GARNOVO090713_Mammalia")]
        public void Vertebrates_EachTabShowsItsModel(string scene)
        {
            // With the tabs array cut to three, tab 4 lies past the scene's own tabs, and
            // returning to tab 1 must show its model again.
            Driver.Start(scene, PelmeLix.SimulationType.NonGuided, "tabs.Length=3");
            Driver.Tab(2);
            Assert.False(Driver.Find("tabs[0].Models[0]").activeSelf);
            Assert.True(Driver.Find("tabs[1].Models[0]").activeSelf);
            Driver.Tab(4);   // the platform's description tab
            Driver.Tab(1);
            Assert.True(Driver.Find("tabs[0].Models[0]").activeSelf);
        }
    }
}
