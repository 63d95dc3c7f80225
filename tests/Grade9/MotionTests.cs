/*
 * Drives the grade 9 motion, force, gravitation, energy and sound simulations the way a player
 * would, and checks what each one shows. Each test opens a scene with Driver.Start, then works its
 * sliders, toggles, groups, tabs and buttons. It lets simulated seconds pass with Driver.Wait and
 * asserts on the shown texts, the active objects or the transforms. The two helpers read what
 * Driver.Texts reports: one returns every text, the other the first text whose path ends with a
 * given name. Where a scene value matters, the start call passes NonGuided mode and name=value
 * overrides, so the expected numbers don't rest on scene defaults.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Grade9
{
    // Grade 9, motion, force, gravitation, work and sound: each simulation through the control the player acts
    // on, and what it computes.
    public class MotionTests
    {
        static List<string> Texts() => Driver.Texts().Select(t => t.text).ToList();
        /// <summary>
        /// Only the first match is used, and First throws when no path ends with the name, so a
        /// renamed text fails the test instead of comparing against nothing.
        /// </summary>
        static string Text(string name) => Driver.Texts().First(t => t.path.EndsWith(name)).text;

        /// <summary>
        /// Both graph scenes follow one flow. The speed slider set to 300 reads "300 kmph" at once,
        /// start then turns into stop, and after six seconds a cloned dot sits above the graph's
        /// origin.
        /// </summary>
        [Theory]
        [InlineData("GARNOVO090801_DistanceTimeGraph", "speedInTab1")]
        [InlineData("GARNOVO090802_VelocityTimeGraph", "initialSpeedInTab1")]
        public void Graphs_StartPlotsDots(string scene, string speed)
        {
            Driver.Start(scene);
            Driver.Slider(speed, 300);
            Assert.Contains("300 kmph", Texts());
            Driver.Press("startStopinTab1");
            Driver.Wait(6);
            Assert.Contains("stop", Texts());
            var dot = Engine.AllGameObjects().First(g => g.name == "go_dot(Clone)");
            Assert.True(dot.transform.localPosition.y > 0);
        }

        [Fact]
        public void MotionAlongStraightLine_TappingTheRoadPlacesTheFlag()
        {
            Driver.Start("GARNOVO090803_MotionAlongStraightLine");
            // The road is given a BoxCollider before the tap so that the tap can hit it.
            Driver.Add("go_road", "BoxCollider");
            Driver.Tap("go_road");
            Assert.True(Driver.Find("tr_flag").activeSelf);
            Driver.Wait(3);
            Assert.Contains("reset", Texts());
        }

        [Fact]
        public void UniformMotion_MovingAtTheClampedVelocityShowsTheAverage()
        {
            // Scene-held: the car's dead end 100 m right of its start, an arrow each second
            Driver.Start("GARNOVO090804_UniformAndNonUniformMotion", PelmeLix.SimulationType.NonGuided,
                "scr_car.rightDeadEndOfCar=100", "scr_car.timeInterval=1");
            // The slider is pushed to 1000 but reads 40, so the velocity is held to a ceiling of
            // 40; the later average of 40.0 is that held value, not the slider's.
            Driver.Slider("velocity", 1000);
            Assert.Contains("40 velocityUnit", Texts());
            Driver.Press("moveInTab1");
            // After four seconds the car has reached the 100 m dead end set above, so the distance
            // reads 100.0.
            Driver.Wait(4);
            Assert.Contains("100.0 distanceUnit", Texts());
            Assert.Contains("40.0 velocityUnit", Texts());
        }

        [Fact]
        public void VelocityAndAcceleration_MovingShowsTheFinalVelocity()
        {
            Driver.Start("GARNOVO090805_VelocityAndAcceleration");
            // An initial velocity of 3 must appear as 3.0 once the twelve-second run ends, and the
            // first final text is switched on by then.
            Driver.Slider("initialVelocityInTab1", 3);
            Driver.Press("moveInTab1");
            Driver.Wait(12);
            Assert.Contains("3.0 velocityUnit", Texts());
            Assert.True(Driver.Find("go_finalTexts[0]").activeSelf);
        }

        [Fact]
        public void CircularMotion_ToggleShowsTheForce()
        {
            Driver.Start("GARNOVO090806_UniformCircularMotion");
            Driver.Toggle("showForce", true);
            Assert.True(Driver.Find("go_forceArrow").activeSelf);
        }

        [Fact]
        public void FirstLaw_FlickSendsTheCardAndOffersReset()
        {
            Driver.Start("GARNOVO090902_NewtonsFirstLaw");
            Driver.Press("flick");
            Driver.Wait(4);
            // The card must end more than 1 unit left of the world origin.
            Assert.True(Driver.Find("tr_card").transform.position.x < -1);
            Assert.Contains("reset", Texts());
        }

        [Fact]
        public void SecondLaw_MassScalesTheBall()
        {
            Driver.Start("GARNOVO090903_NewtonsSecondLawOfMotion");
            Driver.Slider("mass", 4);
            // Worked number: a mass of 4 gives the ball an x scale of 2, checked to two decimals.
            Assert.Equal(2f, Driver.Find("rb_ball").transform.localScale.x, 2);
        }

        [Fact]
        public void ThirdLaw_ForceStretchesTheWeight()
        {
            Driver.Start("GARNOVO090904_NewtonsThirdLawOfMotion");
            Driver.Slider("appliedForce", 10);
            // The stretched part is the second child of the weight setup's first child; a force of
            // 10 scales its y to 5.
            Assert.Equal(5f, Driver.Find("tr_weightSetup").transform.GetChild(0).GetChild(1).localScale.y, 3);
        }

        [Fact]
        public void Momentum_HitShowsTheBallsVelocities()
        {
            Driver.Start("GARNOVO090905_ConservationofMomentum");
            Driver.Slider("velocityBallA", 5);
            Driver.Press("hit");
            Driver.Wait(1);
            // The slider value is shown with two decimals and a unit, so 5 becomes "5.00 m/s" one
            // second after the hit.
            Assert.Equal("5.00 m/s", Text("text_velocityA"));
        }

        [Fact]
        public void FreeFall_InVacuumPaperAndStoneFallTogether()
        {
            Driver.Start("GARNOVO091003_MotionofObjectUnderInfluenceofGravitation");
            // Tab 2 holds the vacuum setup. Equal timer texts mean stone and paper landed
            // together, and a nonzero timer rules out both timers never having started.
            Driver.Tab(2);
            Driver.Press("drop2");
            Driver.Wait(4);
            Assert.Equal(Text("text_timerStone"), Text("text_timerPaper"));
            Assert.NotEqual("0.00", Text("text_timerStone"));
        }

        [Fact]
        public void FreeFall_DropAfterResetAndSlowMotionDropFallAsTheFirst()
        {
            Driver.Start("GARNOVO091003_MotionofObjectUnderInfluenceofGravitation");
            var stone = Driver.Find("rb_stone").transform;
            Driver.Press("drop1");
            Driver.Wait(0.5f);
            // The height and the timer text after the first 0.5 s of fall are the reference that
            // every later drop must reproduce.
            float first = stone.position.y;
            string timer = Text("text_timerStone");
            Driver.Wait(2);
            Driver.Press("reset1");   // made kinematic: it rests again
            Driver.Wait(1);
            Driver.Press("drop1");
            Driver.Wait(0.5f);
            Assert.Equal(first, stone.position.y, 2);
            Driver.Wait(2);
            Driver.Press("reset1");
            Driver.Wait(1);
            Driver.Press("slomoDrop1");   // time scale 0.2: the same fall, five times slower
            // Five times the first 0.5 s wait is 2.5 s. After 2.6 s the timer text must equal the
            // first drop's, and the height must agree to two decimals.
            Driver.Wait(2.6f);
            Assert.Equal(timer, Text("text_timerStone"));
            Assert.Equal(first, stone.position.y, 2);
        }

        [Fact]
        public void Buoyancy_DroppedCorkFloatsAtTheWater()
        {
            // Scene-held: three objects (iron, cork, bottle) and, on the cork, a float height of 1 m
            Driver.Start("GARNOVO091006_Buoyancy", PelmeLix.SimulationType.NonGuided, "tr_objects.Length=3", "go_objectLabels.Length=3");
            // Choosing object 1 hides object 0. Its float height is then set to 1 m through the
            // floating-object component before the drop.
            Driver.Group("object", 1);
            Assert.False(Driver.Find("tr_objects[0]").activeSelf);
            Driver.Set("tr_objects[1]", "GARNOVO091006_FloatingObject", "floatHeight", "1");
            Driver.Wait(1);
            Driver.Press("drop");
            Driver.Wait(8);
            // it hangs from its force point (half a metre off its centre) at the water line, 0 m
            Assert.InRange(Driver.Find("tr_objects[1]").transform.position.y, -1f, 0f);
        }

        [Fact]
        public void Archimedes_StoneWeightScalesTheStone()
        {
            Driver.Start("GARNOVO091007_ArchimedesPrinciple");
            Driver.Slider("stoneWeight", 2);
            Driver.Wait(1);
            Assert.True(Driver.Find("tr_stone").transform.localScale.x > 1.2f);
        }

        [Fact]
        public void KineticEnergy_ReleaseMarksTheMassAndDistance()
        {
            Driver.Start("GARNOVO091101_KineticEnergy");
            Driver.Slider("massOfPan", 1);
            Driver.Press("release");
            Driver.Wait(3);
            Assert.Contains("1.00 kg", Texts());
            Assert.Contains("restart", Texts());
        }

        [Fact]
        public void ConservationOfEnergy_MassEntersThePotentialEnergy()
        {
            Driver.Start("GARNOVO091102_ConservationOfEnergy");
            Driver.Slider("mass", 10);
            Driver.Wait(1);
            // m g h, the height read from the stone, which rests on its clamp until dropped
            Assert.Equal("10 x 10 x 0.50", Text("tmProUGUI_potentialEnergyFormula"));
            // Worked through: m = 10, g = 10 and h = 0.50 multiply to 50, shown without decimals.
            Assert.Equal("50", Text("tmProUGUI_potentialEnergy"));
        }

        [Fact]
        public void SoundNeedsAMedium_AirLevelTurnsTheNeedle()
        {
            Driver.Start("GARNOVO091203_SoundNeedsaMediumtoTravel");
            // With no air the needle rests near 0 degrees. Full air turns it to 128 degrees about
            // z, checked to the nearest degree.
            Driver.Slider("airLevel", 0);
            Driver.Wait(1);
            Assert.True(Driver.Find("tr_needle").transform.eulerAngles.z < 1);
            Driver.Slider("airLevel", 100);
            Driver.Wait(1);
            Assert.Equal(128f, Driver.Find("tr_needle").transform.eulerAngles.z, 0);
        }

        [Fact]
        public void ReflectionOfSound_ChangeShowsTheAngle()
        {
            Driver.Start("GARNOVO091205_ReflectionofSound");
            Driver.Press("change");
            Driver.Wait(4);
            // the pipe turns to a random angle of incidence, 25° to 60°, and the label reads it
            float incidence = Driver.Find("tr_pipeI").transform.eulerAngles.y - 90;
            Assert.InRange(incidence, 25, 60);
            Assert.Equal(incidence.ToString("F0") + "°", Text("text_angleI"));
        }

        [Fact]
        public void WaterCycle_ToggleShowsEvaporationLabel()
        {
            Driver.Start("GARNOVO091401_WaterCycle");
            Driver.Toggle("eRT", true);
            Assert.True(Driver.Find("go_eRTLabel").activeSelf);
            Driver.Toggle("eRT", false);
            // Once hidden, the label is looked up by exact name among Engine.AllGameObjects
            // instead of through Driver.Find.
            Assert.False(Engine.AllGameObjects().First(g => g.name == "go_eRTLabel").activeSelf);
        }
    }
}
