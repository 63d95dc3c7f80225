/*
 * Runs scenes of the grade 10 life processes lessons through Driver and checks what each reaches.
 * Each test passes a scene name to Driver.Start and acts by tab, slider, group, call or press,
 * waiting where the scene answers late. It then asserts on object activity, particle settings,
 * animation speeds, liquid level, or renderer alpha read by Alpha.
 */
using System.Linq;
using System.Reflection;
using Player;
using static Tests.Sim;
using UnityEngine;
using Xunit;

namespace Tests.Biology
{
    // Grade 10 biology, life processes (GARNOVO1006…), as the player drives them.
    public class LifeProcessesTests
    {
        /// <summary>
        /// sharedMaterial reads material slot 0 without making an instance copy. A read of material
        /// by scene code puts its copy into that same slot, so this alpha is the one the scene set
        /// either way.
        /// </summary>
        static float Alpha(string name) => Driver.Find(name).GetComponent<MeshRenderer>().sharedMaterial.color.a;

        [Fact]
        public void PhotosynthesisLeafTabBreaksThePlantDownToTheLeafCell()
        {
            Driver.Start("GARNOVO100601_Phosynthesys");
            Driver.Tab(2);
            Driver.Wait(10);
            Assert.True(Field<Transform>("tr_leafCell").gameObject.activeSelf);
            Assert.False(Field<Transform>("tr_plantBody").gameObject.activeSelf);
        }

        [Fact]
        public void SunlightSliderSetsTheSunlightEmissionAndSpeed()
        {
            Driver.Start("GARNOVO100601_PhotosynthesisInteractions");
            Driver.Tab(3);
            Driver.Slider("sunlight", 10);
            var sun = Field<ParticleSystem>("sunlightParticle");
            // Slider value 10 is expected to give an emission rate of 10 and a simulation speed of
            // 2.5 (10 / 4) on the first child particle system.
            Assert.Equal(10f, sun.emission.rateOverTime.constant);
            Assert.Equal(2.5f, sun.transform.GetChild(0).GetComponent<ParticleSystem>().main.simulationSpeed);
        }

        [Fact]
        public void StomataLabelsToggleOff()
        {
            Driver.Start("GARNOVO100601_Stomata");
            Driver.Call("ToggleLabels");
            Assert.False(Field<Transform>("tr_labels").GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void AlimentaryCanalTabFadesTheOtherOrgans()
        {
            Driver.Start("GARNOVO100602_HumanAlimentaryCanal");
            Driver.Tab(3);
            Assert.Equal(1f, Alpha("mat_body[0]"), 2);
            // 30 / 255 is about 0.118, which precision 2 rounds to 0.12 on both sides; the body at
            // index 0 must stay fully opaque.
            Assert.Equal(30 / 255f, Alpha("mat_body[3]"), 2);
        }

        [Fact]
        public void ChestActivitySliderSpeedsTheLungs()
        {
            Driver.Start("GARNOVO100603_HumanRespiratorySystem");
            Driver.Tab(2);
            Driver.Slider("activity1", 1);
            Driver.Wait(1.5f);
            var chest = Driver.Find("go_scenes[1]").GetComponent<Animation>();
            // After 1.5 seconds the chest animation speed is compared to three decimals and the
            // lung alpha to two.
            Assert.Equal(1.85f, chest["GARNOVO100603_Chest"].speed, 3);
            Assert.Equal(0.12f, Alpha("mr_rightLung"), 2);
        }

        [Fact]
        public void HeartActivitySliderSetsTheBeat()
        {
            Driver.Start("GARNOVO100604_HumanHeart");
            Driver.Slider("activityInTab1", 4);
            // 100 / 96 is about 1.0417, and with precision 4 both sides are rounded to four
            // decimals before comparing.
            Assert.Equal(100f / 96f, Driver.Find("go_hearts[0]").GetComponent<Animator>().speed, 4);
        }

        [Fact]
        public void ExcretoryPartSelectionFadesTheRest()
        {
            Driver.Start("GARNOVO100605_HumanExcretorySystem");
            Driver.Group(" ", 1);
            Driver.Wait(1.5f);
            Assert.Equal(1f, Alpha("mr_tab1[1]"), 2);
            // 0.067 rounds to 0.07 at two decimals, so an alpha of roughly 0.065 to 0.075 passes,
            // while the selected part at index 1 must stay at 1.
            Assert.Equal(0.067f, Alpha("mr_tab1[2]"), 2);
        }

        [Fact]
        public void BlowingTurnsTheLimeWaterMilky()
        {
            Driver.Start("GARNOVO100606_LiberationOfCO2DuringAerobicRespiration");
            Driver.Press("blow");
            Driver.Wait(12);
            Assert.True(Driver.Find("go_caco3Label[1]").activeSelf);
            Assert.False(Driver.Find("go_limeWaterLabel[1]").activeSelf);
        }

        [Fact]
        public void PouringFillsTheFlask()
        {
            Driver.Start("GARNOVO100607_LiberationOfCO2DuringFermentation");
            Driver.Press("pour");
            Driver.Wait(3);
            // After 3 seconds of pouring, the flask level must equal 0.2 to two decimals.
            Assert.Equal(0.2f, Field<LiquidVolumeAnimator>("lva_flask").level, 2);
        }
    }
}
