using Player;
using UnityEngine;
using Xunit;

namespace Tests.Fixes
{
    // Simulations that rest on what only their scene held (an array's length, a placement, a setting), given at Start.
    public class SceneHeldValuesTests
    {
        /// <summary>
        /// Walks down from the named object one child index at a time, in the order given. It
        /// reports activeSelf, so a hidden parent does not make the result false.
        /// </summary>
        static bool Active(string field, params int[] children)
        {
            var t = Driver.Find(field).transform;
            foreach (var i in children) t = t.GetChild(i);
            return t.gameObject.activeSelf;
        }

        [Fact]
        public void FatTestShowsAnOilPatchForDriedCoconut()
        {
            // The scene held one specimen a tab (5), dried coconut's holding fat
            Driver.Start("GARNOVO060203_FatTest", PelmeLix.SimulationType.NonGuided, "specimens.Length=5", "specimens[0].containsFat=true");
            Driver.Press("crush1");
            Driver.Wait(6);
            Driver.Press("test1");
            Driver.Wait(6);
            // Path 0, 1 under the paper setup is the oil label and 0, 2 is the water label.
            // Reordering those children breaks both asserts.
            Assert.True(Active("tr_paperSetup", 0, 1));    // the oil label
            Assert.False(Active("tr_paperSetup", 0, 2));   // not the water label
        }

        [Fact]
        public void SkeletonTabShowsOnlyItsBones()
        {
            // The scene held a tab of bones for each of the 6 tabs
            Driver.Start("GARNOVO060802_TheHumanSkeleton", PelmeLix.SimulationType.NonGuided, "tabs.Length=6");
            Driver.Tab(3);   // hand
            // mr_bones is private, so it is read by reflection. Renaming the field makes GetField
            // return null and the test throws here.
            var bones = (MeshRenderer[][])Driver.Simulation().GetType().GetField("mr_bones", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Driver.Simulation());
            // A shown bone's material alpha is exactly 1 and a faded one's is exactly 0. No
            // partial fade counts.
            Assert.Equal(1f, bones[1][0].material.color.a);
            Assert.Equal(0f, bones[0][0].material.color.a);   // the skull fades
            Assert.Equal(0f, bones[5][0].material.color.a);   // and the bones no tab holds
        }

        [Fact]
        public void BurningPlaysTheChosenMaterialsAnimation()
        {
            // The scene held the two tabs, their names and no toggle group name
            Driver.Start("GARNOVO080601_BurningOfDifferentMaterials", PelmeLix.SimulationType.NonGuided, "tabs.Length=2",
                "tabs[0].tabName=combustible", "tabs[1].tabName=nonCombustible", "tabs[0].toggleGroupNames=", "tabs[1].toggleGroupNames=");
            Driver.Group("emptySpace0", 1);   // coal
            Driver.Wait(1);
            Driver.Press("burn1");
            // Option 1 in the group must start the coal clip by that exact name. It is checked
            // right after the press, with no wait.
            Assert.True(Driver.Find("tr_Setup").GetComponent<Animation>().IsPlaying("GARNOVO100404_Coal"));
        }

        [Fact]
        public void TorchLightReflectsAtTheAngleItFalls()
        {
            // The scene's mirror stands in front of the torch (its normal facing it), the torch turned 300° (within its 210-330°), the mirror on the layer the light looks for
            Driver.Start("GARNOVO081601_LawsOfReflection", PelmeLix.SimulationType.NonGuided, "tr_mirrorSetup.position=0,0,3", "tr_mirrorSetup.collider=10,1,0",
                "tr_mirrorSetup/1/0.localPosition=0,0,-1", "tr_torchSetup.position=-1.732,0,0", "tr_torchSetup.eulerAngles=0,300,0", "lm_mirror=1");
            Driver.Press("torchOnOffInTab1");
            // The incidence angle shows as text once the torch is on.
            Assert.Contains(Driver.Texts(), t => t.text == "30°");
            var light = Driver.Find("tr_torchSetup").transform.GetChild(2).GetComponent<LineRenderer>();
            // The three points are the torch, the hit on the mirror and the reflected end.
            Assert.Equal(3, light.positionCount);
            // The tolerance is 0.05 in world units at the far end of the line.
            Assert.True(Vector3.Distance(new Vector3(5, 0, -5.66f), light.GetPosition(2)) < 0.05f);   // reflected at 30° the other side of the normal
        }

        [Fact]
        public void TorchLightThatMissesTheMirrorRunsOnUnreflected()
        {
            Driver.Start("GARNOVO081601_LawsOfReflection", PelmeLix.SimulationType.NonGuided, "tr_mirrorSetup.position=0,0,3", "tr_mirrorSetup.collider=10,1,0",
                "tr_mirrorSetup/1/0.localPosition=0,0,-1", "tr_torchSetup.position=-1.732,0,0", "tr_torchSetup.eulerAngles=0,210,0", "lm_mirror=1");
            Driver.Press("torchOnOffInTab1");
            // A beam that misses must throw nothing. This is checked before the count, so a throw
            // fails here rather than giving a wrong count.
            Assert.Empty(UnityEngine.StandIn.Engine.Exceptions);
            // Two points: the torch and the unreflected end.
            Assert.Equal(2, Driver.Find("tr_torchSetup").transform.GetChild(2).GetComponent<LineRenderer>().positionCount);
        }

        [Theory]   // the scene held each body's days to rotate and revolve and its place on the orbit's long axis
        [InlineData("GARNOVO081706_Planet", 365f, 150f, 9.125f)]
        [InlineData("GARNOVO081706_Moon", 40f, 10f, 1f)]
        public void BodyIsAQuarterRoundItsEllipseAfterAQuarterOfItsYear(string component, float days, float x, float quarter)
        {
            Driver.Start("GARNOVO081706_TheSolarSystem");
            // Rotation is set to 1 day so it does not stand in the way. The body starts on the
            // long axis at (x, 0, 0).
            var body = Driver.Add("Body", component, "numberOfEarthDaysToRotate=1", "numberOfEarthDaysToRevolve=" + days, "Body.localPosition=" + x + ",0,0");
            // In each case the wait is days / 40: 365 gives 9.125 and 40 gives 1.
            Driver.Wait(quarter);
            // Planet: expected (0, 0, 100), within 7.5. Moon: (0, 0, 6.67), within 0.5.
            Assert.True(Vector3.Distance(new Vector3(0, 0, x / 1.5f), body.transform.localPosition) < x / 20);   // within 3°: the short axis is the long one / 1.5
        }

        [Fact]
        public void ConstellationLinesJoinTheirStars()
        {
            // The scene's line renderers held a point for each of their stars (as many as the stars' arrays)
            var lines = new[] { "ursaMinor", "cassopeia", "ursaMajor1", "ursaMajor2", "ursaMajor3", "leo", "orion1", "orion2", "orion3" };
            Driver.Start("GARNOVO081703_Constellations", PelmeLix.SimulationType.NonGuided,
                System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(lines, l => "lr_" + l + ".positionCount=12")));
            // Star 6 is within the 12 points. Moving it shows whether the line follows the star's
            // new place.
            Driver.Find("tr_ursaMinorStars[6]").transform.position = new Vector3(1, 2, 3);
            // Moving the slider makes the lines redraw from their stars.
            Driver.Slider("time1", 6);
            Assert.Equal(new Vector3(1, 2, 3), Driver.Find("lr_ursaMinor").GetComponent<LineRenderer>().GetPosition(6));
            // An "out of bounds" log would mean a line was indexed past its positionCount.
            Assert.DoesNotContain(UnityEngine.StandIn.Engine.Logs, l => l.Contains("out of bounds"));
        }

        [Fact]
        public void AccommodationRaysRunThroughTheirThreePoints()
        {
            // The scene held two rays (placing the second makes them), each through 3 points, as its animation draws them
            Driver.Start("GARNOVO101102_PowerOfAccommodation", PelmeLix.SimulationType.NonGuided, "tr_rays/1.position=0,0,0");
            // Child0 and Child1 are the two rays. Each gets a 3-point array before any point is
            // moved.
            for (int i = 0; i < 2; i++) Driver.Set("tr_rays/Child" + i, "GARNOVO1011020304_Rays", "tr_points.Length", "3");
            var ray = Driver.Find("tr_rays/Child0").GetComponent<GARNOVO1011020304_Rays>();
            // Index 2 is the last of the 3 points.
            ray.tr_points[2].position = new Vector3(1, 2, 0);
            Driver.Wait(3);   // the rays' animation ends; they follow their points
            Assert.Equal(new Vector3(1, 2, 0), ray.GetComponent<LineRenderer>().GetPosition(2));
            Assert.DoesNotContain(UnityEngine.StandIn.Engine.Logs, l => l.Contains("out of bounds"));
        }
    }
}
