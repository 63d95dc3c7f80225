/*
 * Each test starts a scene through the Driver with "name=value" scene values, works the torch,
 * toggles and sliders, then checks either the angle texts the scene shows or the points of its
 * LineRenderer rays. The constants below hold space-separated groups of those values, which Values
 * flattens and Prefixed hangs under a parent path. The geometry is worked out here, so moving one
 * collider also means moving the normals of that face.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Light
{
    // Grade 10 light: refraction by a slab and prisms, the focal length of a mirror and a lens, the eye, and the
    // Tyndall effect. The scene held the geometry that the rays hit (prism faces Collider0…5 with their normals at
    // Normals/N: child 0 outside, child 1 inside), given as scene values.
    public class OpticsTests
    {
        /// <summary>
        /// The three faces form an equilateral prism of side 2: face 0 runs from (-1,0) to
        /// (0,1.732), face 1 from (1,0) to (0,1.732), and face 2 is the base from (-1,0) to (1,0).
        /// Each box has zero thickness in y, so it is a flat plane.
        /// </summary>
        const string Faces = "Collider0.position=-0.5,0.866,0 Collider0.eulerAngles=0,0,60 Collider0.collider=2,0,1 Collider1.position=0.5,0.866,0 Collider1.eulerAngles=0,0,120 Collider1.collider=2,0,1 Collider2.position=0,0,0 Collider2.collider=2,0,1";
        /// <summary>
        /// Unit normals for face N: child 0 points away from the prism and child 1 points into it.
        /// For example, face 2 has (0,-1) outside and (0,1) inside.
        /// </summary>
        const string Normals = "0/0.localPosition=-0.866,0.5,0 0/1.localPosition=0.866,-0.5,0 1/0.localPosition=0.866,0.5,0 1/1.localPosition=-0.866,-0.5,0 2/0.localPosition=0,-1,0 2/1.localPosition=0,1,0";
        const string Torch = "tr_torchSetup/0.position=-3,0.5,0 tr_torchSetup/0.eulerAngles=0,0,-80 tr_torchSetup/0.collider=0.3,0.3,0.3 tr_torchSetup/1.position=-5,-1,0 tr_torchSetup/2.position=-2,2,0";

        /// <summary>
        /// Splits on spaces, so no single value may contain a space.
        /// </summary>
        static string[] Values(params string[] groups) => groups.SelectMany(g => g.Split(' ')).ToArray();
        /// <summary>
        /// For example, the prefix "Normals/" turns "0/0.localPosition=..." into
        /// "Normals/0/0.localPosition=...".
        /// </summary>
        static string[] Prefixed(string prefix, string group) => group.Split(' ').Select(v => prefix + v).ToArray();
        static Vector3[] Line(string name)
        {
            var lr = Driver.Find(name).GetComponent<LineRenderer>();
            return Enumerable.Range(0, lr.positionCount).Select(lr.GetPosition).ToArray();
        }
        /// <summary>
        /// The angle in degrees of the last segment only, in the range -180 to 180. A segment going
        /// (1,1) gives 45°, and a ray bent downward gives a negative value. It needs at least two
        /// points.
        /// </summary>
        static float Slope(Vector3[] line) { var d = line[^1] - line[^2]; return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg; }

        /// <summary>
        /// A ray cast from a point that lies on a zero-thickness face does not report that face,
        /// while the same ray cast from x = -1 does hit it. The ray code depends on this when it
        /// casts again from a point where it just hit.
        /// </summary>
        [Fact]
        public void RayStartingOnABoxSurfaceDoesNotHitIt()
        {
            Driver.Start("GARNOVO101010_RefractionThroughGlassSlab");
            var box = new GameObject("face").AddComponent<BoxCollider>();
            box.size = new Vector3(0, 1, 1);
            Assert.True(Physics.Raycast(new Vector3(-1, 0, 0), Vector3.right, out _));
            Assert.False(Physics.Raycast(Vector3.zero, Vector3.right, out _));
        }

        [Fact]
        public void SlabRefractsAndTheEmergentRayIsParallel()
        {
            // A slab with faces at x = -1 and x = 1, with normals placed on both sides of each
            // face, and glass of n = 1.5.
            Driver.Start("GARNOVO101010_RefractionThroughGlassSlab", PelmeLix.SimulationType.NonGuided, Values(
                "lm_hitLayer=-1 raycastMaxdistance=50 refractiveIndexOfGlass=1.5 vec_minEulerOfTorch=0,-60,0 vec_maxEulerForTorch=0,60,0",
                "tr_torchDragObject.position=-3,0,0 tr_lightOrigin.position=-3,0,0 tr_torchRotateObject.position=-3.5,0.6,0 tr_torchRotateObject.collider=0.3,0.3,0.3",
                "Face1.position=-1,0,0 Face1.collider=0,1,10 Face1/0/0.localPosition=-1,0,0 Face1/0/1.localPosition=1,0,0",
                "Face2.position=1,0,0 Face2.collider=0,1,10 Face2/0/0.localPosition=1,0,0 Face2/0/1.localPosition=-1,0,0"));
            Driver.Press("turnOnTorch");
            Driver.Toggle("showNormals", true);
            Driver.Drag("tr_torchRotateObject", 0, 30);
            // With 24° of incidence, sin 24° / 1.5 ≈ 0.271 gives about 16° inside the glass. The
            // second face then shows the same two angles in reverse order.
            Assert.Equal(new[] { "24°", "16°", "16°", "24°" }, Driver.Texts().Where(t => t.text.EndsWith("°")).Select(t => t.text));
            var line = Line("lr_light");
            // The origin, the entry point, the exit point and the end of the emergent ray.
            Assert.Equal(4, line.Length);
            Assert.Equal(0f, Vector3.Angle(line[1] - line[0], line[3] - line[2]), 1);
        }

        [Fact]
        public void MonochromaticLightDeviatesLessForRed()
        {
            const string S = "GARNOVO101105_MonochromaticLightThroughPrism";
            Driver.Start(S, PelmeLix.SimulationType.NonGuided, Values(Torch, Faces).Concat(Prefixed("Normals/", Normals)).ToArray());
            Driver.Add("tr_torchSetup/Child0/Child4", "GARNOVO101105_Light", "tr_torchDragObject=@tr_torchSetup/Child0", "tr_normals=@Normals");
            Driver.Press("light");
            Driver.Slider("typeOfLight", 0);
            Driver.Wait(0.1f);
            // The violet reading is taken before the slider moves, because the same text changes
            // to the red value afterwards.
            string violet = Driver.Texts().Single(t => t.text.StartsWith("angleOfDeviation")).text;
            Driver.Slider("typeOfLight", 6);
            Driver.Wait(0.1f);
            Assert.Equal("angleOfDeviation = 42.0 °", violet);
            Assert.Contains(Driver.Texts(), t => t.text == "angleOfDeviation = 39.9 °");
        }

        /// <summary>
        /// Adds one light per colour, each with its own refractive index, presses "light" once, and
        /// returns the slopes of the outgoing rays in the order violet, red.
        /// </summary>
        static float[] WhiteLightSlopes(string scene, string light, string[] values, params string[] lightValues)
        {
            Driver.Start(scene, PelmeLix.SimulationType.NonGuided, values);
            foreach (var (colour, n) in new[] { ("Violet", "1.53"), ("Red", "1.51") })
                Driver.Add(scene + "/Torch/Rays/" + colour, light, lightValues.Append("refractiveIndexOfGlass=" + n).ToArray());
            Driver.Press("light");
            return new[] { Slope(Line(scene + "/Torch/Rays/Violet")), Slope(Line(scene + "/Torch/Rays/Red")) };
        }

        // The torch shines 10° up: violet (n = 1.53) is deviated by 41.8°, red (n = 1.51) by 39.5°.
        [Fact]
        public void WhiteLightSplitsIntoColours()
        {
            // Each face's normal group is renamed to an object of its own, such as "0/" becoming
            // "tr_normalZero/", so each light can be given the three normals separately.
            var slopes = WhiteLightSlopes("GARNOVO101106_RefractionOfWhiteLightThroughPrism", "GARNOVO101106_Light",
                Values(Faces, "tr_torchDragObject.position=-3,0.5,0 tr_torchDragObject.eulerAngles=0,0,-80",
                    Normals.Replace("0/", "tr_normalZero/").Replace("1/", "tr_normalOne/").Replace("2/", "tr_normalTwo/")),
                "tr_torchDragObject=@tr_torchDragObject", "tr_lightOrigin=@tr_torchDragObject", "tr_normalZero=@tr_normalZero", "tr_normalOne=@tr_normalOne", "tr_normalTwo=@tr_normalTwo");
            // 10° − 41.8° = −31.8° for violet, and 10° − 39.5° = −29.5° for red, each checked
            // within ±0.3°.
            Assert.InRange(slopes[0], -32.1f, -31.5f);
            Assert.InRange(slopes[1], -29.8f, -29.2f);
        }

        // A second, inverted prism turns both colours back parallel to the incident light.
        [Fact]
        public void SecondPrismRecombinesTheColours()
        {
            // An inverted prism next to the first: face 3 runs from (0.8,1.732) to (1.8,0), face 4
            // from (1.8,0) to (2.8,1.732), and face 5 is the top edge at y = 1.732. Its apex
            // points down at (1.8,0).
            const string Second = "Collider3.position=1.3,0.866,0 Collider3.eulerAngles=0,0,120 Collider3.collider=2,0,1 Collider4.position=2.3,0.866,0 Collider4.eulerAngles=0,0,60 Collider4.collider=2,0,1 Collider5.position=1.8,1.732,0 Collider5.collider=2,0,1";
            const string SecondNormals = "3/0.localPosition=-0.866,-0.5,0 3/1.localPosition=0.866,0.5,0 4/0.localPosition=0.866,-0.5,0 4/1.localPosition=-0.866,0.5,0 5/0.localPosition=0,1,0 5/1.localPosition=0,-1,0";
            var slopes = WhiteLightSlopes("GARNOVO101107_RecombinationOfSpectrumOfWhiteLight", "GARNOVO101107_Light",
                Values(Torch, Faces, Second).Concat(Prefixed("Normals/", Normals + " " + SecondNormals)).ToArray(),
                "tr_torchDragObject=@tr_torchSetup/Child0", "tr_lightOrigin=@tr_torchSetup/Child0", "tr_normals=@Normals");
            // A precision of 0 decimals means both slopes must round to 10°.
            Assert.Equal(10f, slopes[0], 0);
            Assert.Equal(10f, slopes[1], 0);
        }
    }
}
