using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Fixes
{
    // Grade 10 simulations that need what only their scene held (numbers, children, names, colliders, layers) or
    // the events of their animation clips (art, not here: the test calls the methods those events name).
    public class SceneHeldTests
    {
        /// <summary>
        /// Joins the shown texts whose path has a /Buttons/ part, comma-separated, in Texts()
        /// order.
        /// </summary>
        static string Buttons() => string.Join(",", Driver.Texts().Where(t => t.path.Contains("/Buttons/")).Select(t => t.text));

        [Fact]
        public void AcidsWithBasesPoursTheBaseAndOffersTheIndicator()
        {
            // the test tube's fill limit, and the base's level and dropper time, as the scene held them
            Driver.Start("GARNOVO100206_ReactionOfAcidsWithBases", PelmeLix.SimulationType.NonGuided, "maxTestTubeLiquidLevel=0.9",
                "liquid_NaOHAtStart.testTubeLiquidLevel=0.2", "liquid_NaOHAtStart.dropperAnimationTime=1");
            Driver.Press("addNaOHAtStart");
            Driver.Wait(6);
            // The level after 6 s equals the liquid_NaOHAtStart.testTubeLiquidLevel held at start,
            // 0.2.
            Assert.Contains("liquid level 0.20", Driver.Show("liquidAnimator_testTubeLiquid"));
            // Only the phenolphthalein button may be offered after the pour.
            Assert.Equal("addPhenolphthalein", Buttons());
        }

        [Fact]
        public void ElectrolyticRefiningSendsCopperAtomsToTheCathode()
        {
            // the copper atoms: inactive children of tr_copperAtoms in the scene
            Driver.Start("GARNOVO100312_ElectrolyticRefining", PelmeLix.SimulationType.NonGuided,
                Enumerable.Range(0, 5).Select(i => "tr_copperAtoms/" + i + ".active=false").ToArray());
            Driver.Press("placeKey");
            Driver.Wait(2);
            Assert.Empty(Engine.Exceptions);
            // Range(0, 5) started tr_copperAtoms/0 to /4 inactive. This passes when any one of
            // them is active again.
            Assert.Contains(Enumerable.Range(0, 5), i => Driver.Find("tr_copperAtoms").transform.GetChild(i).gameObject.activeSelf);
            // The cathode's x scale must drop below 1, its size in the scene.
            Assert.True(Driver.Find("tr_cathode").transform.localScale.x < 1f);
        }

        [Fact]
        public void BarMagnetCompassDraggedToTheNextMarkEndsTheSet()
        {
            // four marking sets, the first with three marks; the bounds; the compass and the ground on the "Plane" layer
            Driver.Start("GARNOVO101303_BarMagnetFieldLines", PelmeLix.SimulationType.NonGuided, "markingBounds=0.1,0.1",
                "tr_Markings.childCount=4", "tr_Markings/0.childCount=3", "tr_Markings/0/2.position=-1.5,-0.98,0.8",
                "tr_compass.position=-0.97,-0.98,0.15", "tr_compass.collider=0.3,0.1,0.3", "tr_compass.layer=Plane",
                "Plane.collider=20,0.01,20", "Plane.layer=Plane", "Plane.position=0,-1,0");
            Driver.Add("tr_compass", "Compass", "movementBounds.outerBounds=3,3", "movementBounds.targetSize=0.3,0.3");
            Driver.Press("Mark");
            Driver.Wait(0.5f);
            Driver.Drag("tr_compass", -45, 13);
            Driver.Wait(1);
            // After one drag, only the End button remains.
            Assert.Equal("End", Buttons());
            Driver.Press("Mark");
            Driver.Wait(0.1f);
            // The second Mark renames the first marking set to Completed.
            Assert.Equal("Completed", Driver.Find("tr_Markings").transform.GetChild(0).name);
            Assert.Equal(-0.91f, Driver.Find("tr_compass").transform.position.x, 3);
        }

        [Fact]
        public void MagnetDraggedTowardsTheCoilDeflectsTheNeedle()
        {
            // the magnet's object was named "Magnet", with a box collider; the ground is on the "Plane" layer
            Driver.Start("GARNOVO101310_ElectroMagneticInductionMagnet", PelmeLix.SimulationType.NonGuided, "tr_magnet.name=Magnet",
                "tr_magnet.position=4,0,0", "tr_magnet.collider=2,0.5,0.5", "Plane.collider=40,0.01,40", "Plane.layer=Plane");
            Driver.Drag("Magnet", -60, 0);
            // The magnet starts at x = 4. A drag of -60 must leave it at 3.34, to two places.
            Assert.Equal(3.34f, Driver.Find("Magnet").transform.position.x, 2);
            // DeltaAngle maps z into (-180, 180], so 359 reads as -1. Only a deflection of more
            // than 1 degree the positive way passes.
            Assert.True(Mathf.DeltaAngle(0, Driver.Find("tr_galvanometerNeedle").transform.eulerAngles.z) > 1f);
        }

        [Fact]
        public void BioGasSlurryGrowsWhileTheBucketPours()
        {
            // seven slurry parts, the first grown to 25 high; the bucket clip's event starts the pouring
            Driver.Start("GARNOVO101403_BioGas", PelmeLix.SimulationType.NonGuided, "slurry.Length=7", "slurry[0].maxScale=1,25,1");
            Driver.Tab(2);
            Driver.Press("pour");
            // The press comes first, then the clip event that starts the pouring.
            Driver.Call("StartPouring");
            Driver.Wait(2);
            // The first slurry part, held at a max height of 25, must reach 9.81 after 2 s.
            Assert.Equal(9.81f, Driver.Find("slurry[0].tr_slurry").transform.localScale.y, 2);
        }

        [Fact]
        public void TyndallTorchWaitsForTheStirringToEnd()
        {
            Driver.Start("GARNOVO101108_ScatteringOfLightInColloid", PelmeLix.SimulationType.NonGuided, "timeToFormColloidalSolution=10");
            Driver.Press("pour");
            Driver.Press("torch");
            Driver.Toggle("lightBeam", false);   // not interactable yet: the touch is ignored
            Assert.False(Driver.Find("go_lightBeam").activeSelf);
            Driver.Call("StartStirring");     // events of the pouring and stirring clips
            Driver.Call("StirringStopped");
            // Both clip events have fired, and a second passes before the torch is pressed again.
            Driver.Wait(1);
            Driver.Press("torch");
            Assert.True(Driver.Find("go_lightBeam").activeSelf);
        }
    }
}
