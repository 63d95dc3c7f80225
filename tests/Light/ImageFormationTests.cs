using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Light
{
    // Grade 10 light: where the image forms and how large it is, for an object before, at and beyond the focus.
    // The scene held the focal length (2), the bounds and the colliders that the rays hit: given as scene values.
    public class ImageFormationTests
    {
        /// <summary>
        /// Layer mask -1 hits every layer. The candle's top child is at y = 1, so the candle is 1
        /// high. The camera looks along z from 14 in front.
        /// </summary>
        static readonly string[] Candle = { "focalLength=2", "raycastMaxDistance=100", "lm_rayHitLayer=-1",
            "tr_candleSetup/2.localPosition=0,1,0", "tr_candleSetup.collider=0.3,2.2,0.3", "tr_screenSetup.collider=0.2,0.5,1", "tr_cameraLocation.position=0,1,-14", "tr_cameraTarget.position=0,1,0" };
        /// <summary>
        /// Candle and screen both stay left of the mirror at x = 0, between -10 and -0.5.
        /// </summary>
        static readonly string[] Mirror = Candle.Concat(new[] { "vec_minimumBoundOfCandle=-10,0,0", "vec_maximumBoundOfCandle=-0.5,0,0",
            "vec_minBoundOfScreen=-10,0,0", "vec_maxBoundOfScreen=-0.5,0,0", "tr_mirrorSetup.collider=0.1,200,6", "tr_screenSetup.position=-8,0,0" }).ToArray();
        /// <summary>
        /// The candle stays left of the lens, up to -0.5. The screen stays right of it, from 0.5 to
        /// 12.
        /// </summary>
        static readonly string[] Lens = Candle.Concat(new[] { "vec_minBoundForCandle=-10,0,0", "vec_maxBoundForCandle=-0.5,0,0",
            "vec_minBoundForScreen=0.5,0,0", "vec_maxBoundForScreen=12,0,0", "tr_candleSetup/3.localPosition=0,-1,0", "tr_lensSetup.collider=0.1,10,6", "tr_screenSetup.position=8,0,0" }).ToArray();

        /// <summary>
        /// The y of the image's top is the image height, negative when inverted.
        /// </summary>
        static float ImageHeight() => Driver.Find("tr_screenSetup/Child0").transform.position.y;

        // Concave mirror, f = 2 at x = 0, candle 1 high: at infinity a point at F; beyond C (u = 6) v = 3, m = -1/2;
        // at C m = -1; between C and F (u = 3) v = 6, m = -2; at F and inside F no real image (the screen keeps y = 1).
        [Theory]
        [InlineData("GARNOVO101003_ImageFormationByConcaveMirror", 3, -0.5f)]
        [InlineData("GARNOVO101003_ImageFormationByConcaveMirror", 4, -1f)]
        [InlineData("GARNOVO101003_ImageFormationByConcaveMirror", 5, -2f)]
        [InlineData("GARNOVO101003_ImageFormationByConcaveMirror", 6, 1f)]
        [InlineData("GARNOVO101021_ImageFormationByConcaveMirrorAtC", 1, -1f)]
        [InlineData("GARNOVO101022_ImageFormationByConcaveMirrorBetweenCAndF", 1, -2f)]
        [InlineData("GARNOVO101023_ImageFormationByConcaveMirrorBeyondC", 1, -0.5f)]
        public void ConcaveMirrorFormsTheImageOfEachTab(string scene, int tab, float height)
        {
            Assert.True(Driver.Start(scene, PelmeLix.SimulationType.NonGuided, Mirror));
            Driver.Tab(tab);
            // The height is checked to within 0.15 of the magnification.
            Assert.InRange(ImageHeight(), height - 0.15f, height + 0.15f);
        }

        [Fact]
        public void ConcaveMirrorAtInfinityFocusesAtF()
        {
            Driver.Start("GARNOVO101003_ImageFormationByConcaveMirror", PelmeLix.SimulationType.NonGuided, Mirror);
            Driver.Tab(2);
            // With parallel rays, the image marker sits at F, x = -2.
            Assert.Equal(-2f, Driver.Find("tr_indicatorForImagePosition").transform.position.x, 3);
        }

        [Fact]
        public void MirrorCameraFacesBackAtTheMainCamera()
        {
            Driver.Start("GARNOVO101003_ImageFormationByConcaveMirror", PelmeLix.SimulationType.NonGuided, Mirror);
            Driver.Add("MirrorCamera", "GARNOVO101003_CameraAtMirror");
            Driver.Tab(2);
            // At 180° about y the mirror camera looks along -z, towards the main camera at z =
            // -14.
            Assert.Equal(180f, Driver.Find("MirrorCamera").transform.eulerAngles.y, 1);
        }

        // Convex lens, f = 2: beyond 2F (u = 6) v = 3, m = -1/2; at 2F v = 4, m = -1; between 2F and F (u = 3) v = 6, m = -2.
        [Theory]
        [InlineData("GARNOVO101012_ImageFormationByConvexLens", 3, -0.5f)]
        [InlineData("GARNOVO101024_ImageFormationByConvexLensAt2F1", 1, -1f)]
        [InlineData("GARNOVO101025_ImageFormationByConvexLensBetween2F1AndF1", 1, -2f)]
        [InlineData("GARNOVO101026_ImageFormationByConvexLensBeyond2F1", 1, -0.5f)]
        public void ConvexLensFormsTheImageOfEachTab(string scene, int tab, float height)
        {
            Assert.True(Driver.Start(scene, PelmeLix.SimulationType.NonGuided, Lens));
            Driver.Tab(tab);
            Assert.InRange(ImageHeight(), height - 0.15f, height + 0.15f);
        }

        [Fact]
        public void DraggingTheCandleTowardsTheLensEnlargesTheImage()
        {
            Driver.Start("GARNOVO101026_ImageFormationByConvexLensBeyond2F1", PelmeLix.SimulationType.NonGuided, Lens);
            Driver.Tab(2);
            float before = ImageHeight();
            Driver.Drag("tr_candleSetup", 40, 0);
            Assert.True(Driver.Find("tr_candleSetup").transform.position.x > -6);
            // Inverted heights are negative, so a larger image has a smaller y. At u = 6 y is
            // -0.5. At u = 5, 1/v = 1/2 - 1/5 gives v = 3.33 and m = -0.67.
            Assert.True(ImageHeight() < before);
        }

        // Concave lens and convex mirror: a virtual image, seen through the lens's or mirror's camera, wider for a
        // near object than for one at infinity.
        [Theory]
        [InlineData("GARNOVO101013_ImageFormationByConcaveLens", "tr_lensSetup", 155f, 150f)]
        [InlineData("GARNOVO101005_ImageFormationByConvexMirror", "tr_mirrorSetup", 40f, 10f)]
        public void VirtualImageViewNarrowsAtInfinity(string scene, string setup, float near, float infinity)
        {
            var values = Candle.Concat(new[] { "vec_minBoundForCandle=-10,0,0", "vec_maxBoundForCandle=-0.5,0,0", "fovForInfinity=10", "fovForOther=40",
                setup + ".collider=0.1,10,6", "tr_screenSetup.position=3,0,0" }).ToArray();
            Driver.Start(scene, PelmeLix.SimulationType.NonGuided, values);
            // For the mirror, the expected views are fovForOther, 40, and fovForInfinity, 10.
            Assert.Equal(near, Driver.Find(setup + "/Child1").GetComponent<Camera>().fieldOfView, 1);
            Driver.Tab(2);
            Assert.Equal(infinity, Driver.Find(setup + "/Child1").GetComponent<Camera>().fieldOfView, 1);
        }
    }
}
