/*
 * Drives charge and seismograph scenes the way the player would, through Driver's sliders,
 * buttons, tabs, option groups and timed waits, then checks positions, velocities, active flags
 * and the controls on offer. Each test starts its own scene, and the waits let the scene's motion
 * run before a value is read.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 charges and earthquakes, through the controls as the player drives them.
    public class ChargesTests
    {
        /// <summary>
        /// Looks objects up by their scene names, as every assertion here does.
        /// </summary>
        static GameObject Find(string name) => Driver.Find(name);

        [Fact]
        public void RubbedRefillPullsOnlyAsManyPapersAsTheRubTimeAllowsAgainAfterAReset()
        {
            Driver.Start("GARNOVO081501_ChargingbyRubbing");
            // With the rub time at 1, only the second paper is expected to move after 4.5 s:
            // rb_papers[1] has positive x velocity while rb_papers[2] is still at rest.
            Driver.Slider("rubTime1", 1);
            Driver.Press("rub1");
            Driver.Wait(4.5f);
            Assert.Equal(new Vector3(2.2f, 0.15f, 0), Find("col_bodies[0]").transform.parent.position);
            Assert.True(Find("rb_papers[1]").GetComponent<Rigidbody>().velocity.x > 0);
            Assert.Equal(0f, Find("rb_papers[2]").GetComponent<Rigidbody>().velocity.x);
            // the reset lays the papers down again: a second rub brings them where the first did
            var paper = Find("rb_papers[0]").transform;
            // The first height is read 6 s after the first rub (4.5 + 1.5), matching the 6 s
            // waited after the second rub, so both readings come at the same point in the motion.
            Driver.Wait(1.5f);
            Vector3 first = paper.position;
            Driver.Press("reset1");
            Driver.Wait(0.5f);
            Driver.Press("rub1");
            Driver.Wait(6);
            Assert.Equal(first.y, paper.position.y, 2);
        }

        [Fact]
        public void SecondTabSwapsTheBalloonsForRefills()
        {
            Driver.Start("GARNOVO081502_TypeOfCharges");
            Driver.Tab(2);
            Assert.False(Find("tr_balloon1").activeSelf);
            Assert.True(Find("tr_refill2").activeSelf);
        }

        [Fact]
        public void ElectroscopeShowsTheChosenBody()
        {
            Driver.Start("GARNOVO081503_SimpleElectroscope");
            Driver.Group("bodySelect1", 2);
            Assert.True(Find("tr_bodies[2]").transform.parent.gameObject.activeSelf);
            Assert.False(Find("tr_bodies[0]").transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void EarthquakeShakesTheSeismograph()
        {
            Driver.Start("GARNOVO081504_Seismograph");
            Driver.Press("earthQuake");
            // The shake is checked straight after the press, with no wait.
            Assert.True(Find("anim_shake").GetComponent<Animation>().isPlaying);
            Driver.Wait(5);
            Assert.True(Sim.Shown("reset"));   // after the shake, the reset leads on
            Driver.Press("reset");
            Driver.Wait(1);
            Assert.True(Sim.Shown("earthQuake"));   // the scene is reloaded
        }
    }
}
