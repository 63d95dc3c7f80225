/*
 * Drives soil, sowing, irrigation and microorganism scenes through Driver's tabs, buttons, sliders
 * and option groups, then checks which objects turned active, a blade angle, a slider value copied
 * to a second tab, or a material vector. Two tests change the scene first: one renames showcase
 * entries through start-up overrides, and the other adds a FillStartEndSetter component and moves
 * its end marker.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 crops and microorganisms, through the controls as the player drives them.
    public class FarmingTests
    {
        static GameObject Find(string name) => Driver.Find(name);

        [Fact]
        public void PloughButtonSendsTheCowsOut()
        {
            Driver.Start("GARNOVO080101_PreparationOfSoil");
            Driver.Tab(2);
            Driver.Press("plough");
            Driver.Wait(1);
            Assert.True(Find("go_plough").activeSelf);
        }

        [Fact]
        public void CultivatorPloughLiftsTheBladeThenShowsItsLabel()
        {
            Driver.Start("GARNOVO080102_PreparationOfSoilCultivator");
            Driver.Tab(2);
            Driver.Press("plough");
            Driver.Wait(1.2f);
            // After 1.2 s the blade's local y rotation is expected at 20°, to one decimal, and the
            // label under go_ploughPoint is expected to be shown.
            Assert.Equal(20f, Find("go_plough").transform.localEulerAngles.y, 1);
            Assert.True(Find("go_ploughPoint").transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void SowButtonStartsTheSeedDrill()
        {
            Driver.Start("GARNOVO080103_Sowing");
            Driver.Tab(2);
            Driver.Press("sow1");
            Driver.Wait(0.5f);
            Assert.True(Find("go_cowSow").activeSelf);
        }

        [Fact]
        public void StartTurnsTheSprinklersOn()
        {
            Driver.Start("GARNOVO080106_ModernMethodsOfIrrigation");
            Driver.Press("start1");
            // The twelfth sprinkler (index 11) is checked straight after the press, with no wait.
            Assert.True(Find("ps_sprinklers[11]").GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void CattleSpeedIsSharedByBothTabs()
        {
            Driver.Start("GARNOVO080109_TraditionalMethodsOfIrrigationRahat");
            Driver.Slider("speedOfCattle", 3);
            // The value 3 set on speedOfCattle is read back from UIManager's parameter data under
            // speedOfCattle2, the slider the other tab holds.
            Assert.Equal(3f, PelmeLix.UIManager.GetParameterData().slider["speedOfCattle2"].value);
        }

        [Fact]
        public void ChosenOrganismIsShownAlone()
        {
            Driver.Start("GARNOVO080201_Microorganisms", PelmeLix.SimulationType.NonGuided, // as the scene names them, under their tab's holder
                "go_showcase[0].name=spiral", "go_showcase[0].parent=bacteria", "go_showcase[1].name=rodShaped", "go_showcase[1].parent=bacteria");
            // Option 1 should show rodShaped, the renamed showcase entry 1, and hide spiral, entry
            // 0.
            Driver.Group("selectBacteria", 1);
            Assert.True(Find("rodShaped").activeSelf);
            Assert.False(Find("spiral").activeSelf);
        }
        [Fact]
        public void FillStartEndSetterFollowsItsEndMarker()
        {
            Driver.Start("GARNOVO080106_ModernMethodsOfIrrigation");
            var land = Driver.Add("Land", "FillStartEndSetter").gameObject;
            // The end marker is Land's second child; after 0.1 s the material's _EndPosition
            // should hold its position (2, 0, 3) with w set to 1.
            land.transform.GetChild(1).position = new Vector3(2, 0, 3);
            Driver.Wait(0.1f);
            Assert.Equal(new Vector4(2, 0, 3, 1), land.GetComponent<MeshRenderer>().material.GetVector("_EndPosition"));
        }
    }
}
