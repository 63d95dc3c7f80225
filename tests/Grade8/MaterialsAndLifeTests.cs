using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 fibres, flames, cells and embryos, through the controls as the player drives them.
    public class MaterialsAndLifeTests
    {
        static GameObject Find(string name) => Driver.Find(name);
        static bool Shown(string text) => Driver.Texts().Any(t => t.text == text);

        [Fact]
        public void TwoWeightsOnTheFibreReadOneKilogram()
        {
            Driver.Start("GARNOVO080302_StrengthsOfDifferentTypesOfFibres");
            Driver.Press("addWeight");
            Driver.Wait(1.5f);
            Driver.Press("addWeight");
            Driver.Wait(1.5f);
            Assert.True(Shown("1 kg"));
        }

        [Fact]
        public void ChosenSourceAloneBurns()
        {
            Driver.Start("GARNOVO080604_DifferentTypesOfFlames");
            Driver.Group("selectSource", 2);
            Assert.True(Find("go_flames[2]").activeSelf);
            Assert.False(Find("go_flames[0]").activeSelf);
        }

        [Fact]
        public void FlameStructureHasItsTab()
        {
            Driver.Start("GARNOVO080605_StructureOfaFlame");
            Assert.True(Shown("structureOfAFlame"));
        }

        [Fact]
        public void CellTabsSwapTheCells()
        {
            Driver.Start("GARNOVO080801_StructureOfDifferentTypesOfCells");
            Driver.Tab(3);
            Assert.True(Find("go_cells[2]").activeSelf);
            Assert.False(Find("go_cells[0]").activeSelf);
        }

        [Fact]
        public void RootNodulesTabMovesTheCamera()
        {
            Driver.Start("GARNOVO080202_NitrogenFixation");
            Find("tr_cameraLocations[1]").transform.position = new Vector3(0, 2, -5);
            Driver.Tab(2);
            Assert.True(Vector3.Distance(new Vector3(0, 2, -5), Camera.main.transform.position) < 0.01f);
        }

        [Fact]
        public void PlayPauseStopsTheEmbryoAnimation()
        {
            Driver.Start("GARNOVO080902_DevelopmenOfEmbryo");
            Driver.Press("playPause");
            Assert.True(Shown("play"));
        }
        // Their tabs' names, models and camera places are the scene's (tabs[i]); the tabs switch the models.
        [Theory]
        [InlineData("GARNOVO080805_PlantAndAnimalCells", "go_model")]
        [InlineData("GARNOVO080903_LifeCycleOfFrog", "Model")]
        public void TabsSwitchTheSceneHeldModels(string scene, string model)
        {
            Driver.Start(scene);
            Driver.Tab(2);
            var sim = Driver.Simulation();
            var tabs = (System.Array)sim.GetType().GetField("tabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sim);
            GameObject Model(int i) { var t = tabs.GetValue(i); return (GameObject)t.GetType().GetField(model).GetValue(t); }
            Assert.True(Model(1).activeSelf);
            Assert.False(Model(0).activeSelf);
        }
    }
}
