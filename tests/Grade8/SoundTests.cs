/*
 * Drives sound scenes through option groups, buttons, taps, tabs and sliders and checks the pitch,
 * ripple height, transparency, animator speed and wave amplitude they set.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 sound, through the controls as the player drives them.
    public class SoundTests
    {
        static GameObject Find(string name) => Driver.Find(name);

        [Fact]
        public void StrikingTheBowlPlaysAtALowerPitch()
        {
            Driver.Start("GARNOVO081302_SoundIsProducedByaVibratingBody");
            Driver.Group("choose", 2);
            Driver.Press("strike");
            Driver.Wait(1.5f);
            // The pitch is read from the AudioSource on the simulation object, 1.5 s after
            // striking with option 2 chosen.
            Assert.Equal(0.75f, Driver.Simulation().GetComponent<AudioSource>().pitch);
        }

        [Fact]
        public void TappingAGlassRipplesAtItsLiquidLevel()
        {
            Driver.Start("GARNOVO081303_Jaltarang");
            // The added collider gives the tap a target; the ripple is then expected at y 0.5 ×
            // 0.5 + 0.05 = 0.3.
            Driver.Add("go_containers[0]/Child3", "BoxCollider");
            Driver.Tap("go_containers[0]/Child3");
            Assert.Equal(0.5f * 0.5f + 0.05f, Find("ps_ripple").transform.position.y, 3);
        }

        [Theory]
        [InlineData("GARNOVO081306_SoundProducedbyHumans", 2, 0f)]
        [InlineData("GARNOVO081312_HumanEar", 2, 0f)]
        public void TabsFadeTheHumanBody(string scene, int tab, float alpha)
        {
            Driver.Start(scene);
            Driver.Tab(tab);
            // Both cases expect tab 2 to fade mr_human's material to full transparency, alpha 0.
            Assert.Equal(alpha, Find("mr_human").GetComponent<MeshRenderer>().material.color.a, 3);
        }

        [Fact]
        public void HearPlaysTheEarAnimation()
        {
            Driver.Start("GARNOVO081312_HumanEar");
            Driver.Tab(2);
            Driver.Press("hear");
            Assert.Equal(0.65f, Find("anim_hear").GetComponent<Animator>().speed);
        }

        [Fact]
        public void AmplitudeSetsTheLongitudinalWave()
        {
            Driver.Start("GARNOVO081313_CharacteristicsOfSound");
            Driver.Slider("amplitude", 20);
            // Amplitude 20 is expected to set amp to 0.7, to three decimals.
            Assert.Equal(0.7f, Find("scr_lWave").GetComponent<LWaveMotion>().amp, 3);
        }
    }
}
