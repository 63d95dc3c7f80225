using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Light
{
    // Grade 10 light: the focal length found by focusing the sun on a paper, the human eye and its defects, and
    // the Tyndall effect. Scene-held geometry is given as scene values.
    public class EyeAndFocusTests
    {
        /// <summary>
        /// Shared paper setup: the paper moves between x = -3 and 8, the bright spot scales between
        /// 0.05 and 1, and the ray starts from tr_points[0] at height 0.8.
        /// </summary>
        static readonly string[] Sun = { "tr_screenSetup/1/0.collider=0.05,1,1", "vec_minBoundForScreen=-3,0,0", "vec_maxBoundForScreen=8,0,0",
            "vec_brightSpotMinScale=0.05,0.05,0.05", "vec_brightSpotMaxScale=1,1,1", "bc_tableTop.position=0,-5,0", "tr_points[0].position=-3,0.8,0" };

        /// <summary>
        /// Single fails the test unless exactly one text ends with the suffix.
        /// </summary>
        static string Text(string end) => Driver.Texts().Select(t => t.text).Single(t => t.EndsWith(end));

        // Concave mirror at x = 3 with F 2 to its left: the reflected sunlight meets on the paper at F, 20 cm away,
        // where the paper burns.
        [Fact]
        public void ConcaveMirrorFocusesSunlightAndBurnsThePaper()
        {
            Driver.Start("GARNOVO101002_FocalLengthOfConcaveMirror", PelmeLix.SimulationType.NonGuided, Sun.Concat(new[] { "tr_concaveMirrorSetup.position=3,0,0",
                "tr_concaveMirrorSetup/1/4.localPosition=-2,0,0", "tr_concaveMirrorSetup/1/1.collider=0.05,3,3", "vec_minBoundForMirror=-3,0,0", "vec_maxBoundForMirror=6,0,0" }).ToArray());
            // At 3 units from the mirror the reading is 30.00 cm, so one unit is 10 cm.
            Assert.Equal("30.00 cm", Text(" cm"));
            // A 104-pixel drag moves the paper 1 unit towards the mirror, onto F. The reading
            // after the drag is 19.99.
            Driver.Drag("tr_screenSetup/Child1/Child0", 104, 0);
            Assert.Equal("19.99 cm", Text(" cm"));
            var ray = Driver.Find("tr_points[0]").GetComponent<LineRenderer>();
            // The reflected ray's third point lies on y = 0, the axis through F.
            Assert.Equal(0f, ray.GetPosition(2).y, 1);
            Driver.Wait(18);
            // _Progress has reached 1 after 18 s at F.
            Assert.Equal(1f, Driver.Find("tr_screenSetup/Child1/Child0").GetComponent<MeshRenderer>().material.GetFloat("_Progress"), 2);
        }

        [Fact]
        public void ConvexLensFocusesSunlightAtF()
        {
            Driver.Start("GARNOVO101011_FocalLengthOfConvexLens", PelmeLix.SimulationType.NonGuided, Sun.Concat(new[] { "tr_screenSetup.position=4,0,0",
                "tr_convexLensSetup/1/4.localPosition=2,0,0", "tr_convexLensSetup/1/0.collider=0.05,3,3", "vec_minBoundForLens=-3,0,0", "vec_maxBoundForLens=6,0,0" }).ToArray());
            // The screen starts at x = 4 with F 2 units right of the lens. This drag of -208
            // pixels, twice the mirror test's 104, brings it 2 units back onto F.
            Driver.Drag("tr_screenSetup/Child1/Child0", -208, 0);
            Assert.Equal("19.99 cm", Text(" cm"));
            Assert.Equal(0f, Driver.Find("tr_points[0]").GetComponent<LineRenderer>().GetPosition(2).y, 1);
        }

        [Fact]
        public void BrighterLightOnTheEyeCrossSection()
        {
            Driver.Start("GARNOVO101101_TheHumanEye");
            Driver.Tab(2);
            Driver.Slider("LightStrength2", 0.3f);
            Driver.Wait(1);
            Assert.Equal(0.45f, Driver.Colour(Driver.Find("Go_Light")).Value.a, 3);
        }

        [Fact]
        public void NearerObjectMovesTheTreeOnceTheSliderIsFree()
        {
            Driver.Start("GARNOVO101102_PowerOfAccommodation");
            Driver.Slider("sliderName", 0.5f);   // locked for the rays' first 2 s: the touch is ignored
            Assert.Equal(8f, PelmeLix.UIManager.GetParameterData().slider["sliderName"].value);
            Driver.Wait(1);
            Driver.Slider("sliderName", 0.5f);
            Assert.Equal(1.356f, Driver.Find("Tree").transform.position.x, 2);
        }

        // Myopia and hypermetropia: the slider sets the tree's distance; placing the lens switches the rays to the
        // points drawn through the lens.
        [Theory]
        [InlineData("GARNOVO101103_Myopia")]
        [InlineData("GARNOVO101104_Hypermetropia")]
        public void LensCorrectsTheDefect(string scene)
        {
            Driver.Start(scene);
            Driver.Slider("sliderName", 2);
            // Slider value 2 puts the tree at x = 0.27 in both scenes.
            Assert.Equal(0.27f, Driver.Find("Tree").transform.position.x, 2);
            Driver.Tab(2);
            // tr_points[1] is set so that the ray's second point is known before the lens goes in.
            var rays = Driver.Add("tr_rays/Ray", "GARNOVO1011020304_Rays", "tr_points[1].position=1,2,0");
            Driver.Wait(0.1f);
            Assert.Equal(new Vector3(1, 2, 0), rays.GetComponent<LineRenderer>().GetPosition(1));
            Driver.Press("placeLens");
            // Once the lens is placed, the second point no longer comes from tr_points[1].
            Assert.Equal(Vector3.zero, rays.GetComponent<LineRenderer>().GetPosition(1));
        }
    }
}
