/*
 * Adds components to objects of grade 6 and 7 scenes with Driver.Add and checks what each one does
 * alone. One turns its object, one sets a line's width, and one turns swipes into ratchet rotation
 * reported through an event.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grades6And7
{
    // The scene components that no code adds, each put on an object of a grade 6 or 7 scene, as its scene would.
    public class SceneComponentTests
    {
        [Fact]
        public void LookAtCamTurnsAwayFromTheCamera()
        {
            Driver.Start("GARNOVO071303_SimplePendulum");
            Driver.Add("tr_bob", "LookAtCam");
            var bob = Driver.Find("tr_bob").transform;
            // Turned away means the bob's forward lies along the camera-to-bob direction, within
            // half a degree.
            Assert.True(Vector3.Angle(bob.position - Camera.main.transform.position, bob.forward) < 0.5f);
        }

        [Fact]
        public void LineWidthFollowsTheCamerasOrbitRadius()
        {
            Driver.Start("GARNOVO071303_SimplePendulum");
            Driver.Add("tr_bob", "LineRendererWidthAdjust");
            var line = Driver.Find("tr_bob").GetComponent<LineRenderer>();
            // Worked through: with an orbit radius of 4, the width is 0.005 / 2 x 4 = 0.01, the
            // same at both ends.
            Assert.Equal(0.005f / 2f * CameraManager.orbitRadius.current, line.startWidth, 5);
            Assert.Equal(line.startWidth, line.endWidth);
        }

        [Fact]
        public void SwipeDownRightOfTheWheelWindsTheRatchet()
        {
            Driver.Start("GARNOVO071412_ElectricBell");
            var ratchet = (RatchetMotion)Driver.Add("tr_plugKey", "RatchetMotion");
            ratchet.maxTurns = 1;
            // The setup is at most one turn, a 400 px window and the wheel at the origin. The drag
            // starts at the ripple, one unit right of the wheel, and moves 80 px down. The last
            // value OnRotate reports must fall between 0.0085 and 0.1.
            ratchet.scr_rotate.windowSize = 400;
            ratchet.scr_rotate.transform.position = Vector3.zero;
            Driver.Find("go_ripple").transform.position = new Vector3(1, 0, 0);
            float wound = 0;
            ratchet.OnRotate.AddListener(t => wound = t);
            Driver.Drag("go_ripple", 0, -80);
            Assert.InRange(wound, 0.0085f, 0.1f);
        }
    }
}
