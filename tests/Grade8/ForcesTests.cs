using PelmeLix;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 forces, friction and pressure, through the controls as the player drives them.
    public class ForcesTests
    {
        static GameObject Find(string name) => Driver.Find(name);

        [Fact]
        public void PressureReddensTheHeadWithForceOverArea()
        {
            Driver.Start("GARNOVO081108_Pressure");
            Driver.Slider("force", 500);
            Driver.Wait(1.2f);
            Assert.Equal(new Color32(255, 200, 200, 255), (Color32)Find("mr_head").GetComponent<SkinnedMeshRenderer>().material.color);
        }

        [Fact]
        public void PushGivesTheBallThreeTimesTheForce()
        {
            Driver.Start("GARNOVO081104_ForceChangingTheStateOfMotion");
            Driver.Slider("force", 3);
            Driver.Press("push");
            Assert.Equal(9f, Find("rb_ball").GetComponent<Rigidbody>().velocity.z, 3);
        }

        [Fact]
        public void ContactForcesCartSliderLoadsSacks()
        {
            Driver.Start("GARNOVO081101_ContactForces");
            Driver.Tab(2);
            Driver.Slider("weightB", 3);
            Assert.True(Find("go_sacks[2]").activeSelf);
            Assert.False(Find("go_sacks[3]").activeSelf);
        }

        [Fact]
        public void PullingTheBoxMovesTheSpringBalancePointer()
        {
            Driver.Start("GARNOVO081202_ReduceFriction");
            float during = 0;
            InputManager.OnPrimaryInputDrag += p => during = Mathf.Min(during, Find("tr_pointer").transform.localPosition.y);
            Driver.Drag("tr_draggableObject", -300, 0);
            Assert.InRange(during, -0.51f, -0.3f); // up to the regular surface's 5 N of 10
        }
        [Fact]
        public void HeavierBrickIsScaledUp()
        {
            Driver.Start("GARNOVO081203_FactorsAffectingFrictionWithSpringBalance");
            Driver.Slider("mass", 10);
            Assert.Equal(1.5f, Find("tr_brickSetup/Child0").transform.localScale.x, 3);
        }

        [Fact]
        public void PushedBatterySlidesLessOnCloth()
        {
            float Slide(int surface)
            {
                Driver.Start("GARNOVO081201_FrictionFactors");
                Driver.Group("surface", surface);
                Driver.Press("push");
                Driver.Wait(2);
                return Find("tr_batterySetup").transform.position.x;
            }
            Assert.True(Slide(2) < Slide(1)); // cloth's drag 1.5 against metal's 0.4
        }

        [Fact]
        public void MagneticStrengthScalesTheSecondMagnet()
        {
            Driver.Start("GARNOVO081107_NonContactForces");
            Driver.Slider("magneticStrength", 3);
            Assert.Equal(1.5f, Find("col_magnet2").transform.localScale.x, 3);
        }

        [Fact]
        public void ShowForcesToggleHidesTheDischargeArrows()
        {
            Driver.Start("GARNOVO081106_PressureExertedByLiquids");
            Driver.Toggle("showForcesA", false);
            Assert.False(WaterDischarge.showForce);
        }
    }
}
