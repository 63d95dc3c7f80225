/*
 * Starts the gravitation scene in each simulation type and drives its sliders through the Driver.
 * Checks the force text shown, the placement and size of the spheres, slider clamping and
 * rounding, and that the UIManager events fire once per real change. The event tests subscribe
 * after Start, so anything raised during start-up is not recorded.
 */
using System.Collections.Generic;
using System.Linq;
using PelmeLix;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    // The first simulation, through the platform as the player drives it, and the platform rules it rests on.
    public class GravitationTests
    {
        const string Scene = "GARNOVO091001_UniversalLawOfGravitation";

        static List<string> Texts() => Driver.Texts().Select(t => t.text).ToList();

        [Theory]
        [InlineData(SimulationType.NonGuided)]
        [InlineData(SimulationType.NonGuidedCompact)]
        [InlineData(SimulationType.Guided)]
        public void SlidersSetTheForceAndMoveTheSpheres(SimulationType mode)
        {
            Assert.True(Driver.Start(Scene, mode));
            Driver.Wait(1);   // Guided shows its sliders after the intro
            Driver.Slider("massOfA", 10);
            Driver.Slider("massOfB", 10);
            Driver.Slider("distance", 1);
            Driver.Wait(1);

            // The force text appears twice. With 10 kg and 10 kg at 1 m, 6.67·10⁻¹¹ × 100 / 1²
            // gives 667.00 × 10⁻¹¹ N.
            Assert.Equal(2, Texts().Count(t => t == "667.00 * 10<sup>-11</sup> N"));
            Assert.Contains("1.00 m", Texts());
            Assert.Equal(-0.75f, Driver.Find("tr_sphere1").transform.position.x, 3);
            Assert.Equal(0.75f, Driver.Find("tr_sphere2").transform.position.x, 3);
            Assert.Equal(1.5f, Driver.Find("tr_sphere1").transform.localScale.x, 3);
        }

        [Fact]
        public void SliderClampsToItsRangeAndShowsItsDecimals()
        {
            Driver.Start(Scene);
            Driver.Slider("distance", 0);
            // Asking for 0 leaves the distance at 1, so 1 m is the lowest the slider accepts.
            Assert.Equal(1f, UIManager.GetParameterData().slider["distance"].value);
            Assert.Contains("1.00 m", Texts());

            Driver.Slider("massOfA", 5.26f);
            // 5.26 shows as 5.3, so the mass text has one decimal.
            Assert.Contains(Texts(), t => t.StartsWith("5.3") && t.Contains("kg"));
        }

        [Fact]
        public void ParameterChangeAndTabChangeCarryTheirKeys()
        {
            Driver.Start(Scene);
            var keys = new List<string>();
            var tabs = new List<(int, int)>();
            UIManager.OnParametersChange += k => keys.Add(k);
            UIManager.OnTabChange += (p, c) => tabs.Add((p, c));

            Driver.Slider("massOfB", 7);
            // Setting the same value a second time must not raise another change, so only one key
            // is recorded.
            Driver.Slider("massOfB", 7);
            Driver.Tab(2);
            Driver.Tab(1);

            Assert.Equal(new[] { "massOfB" }, keys);
            // Each tab event carries the previous tab and then the new one, and the scene starts
            // on tab 1.
            Assert.Equal(new[] { (1, 2), (2, 1) }, tabs);
        }

        [Fact]
        public void LabelsOnAndOffRaiseOnShowLabels()
        {
            Driver.Start(Scene);
            var shown = new List<bool>();
            UIManager.OnShowLabels += s => shown.Add(s);
            Driver.Labels(true);
            Assert.True(UIManager.IsLabelsOn());
            Driver.Labels(false);
            // One event is raised per toggle, carrying the new state.
            Assert.Equal(new[] { true, false }, shown);
            Assert.False(UIManager.IsLabelsOn());
        }
    }
}
