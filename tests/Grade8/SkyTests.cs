using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 stars and the solar system, through the controls as the player drives them.
    public class SkyTests
    {
        static GameObject Find(string name) => Driver.Find(name);

        [Fact]
        public void HalfAMonthPutsTheMoonBehindTheEarth()
        {
            Driver.Start("GARNOVO081702_PhasesOfMoon");
            Driver.Tab(2);
            Driver.Slider("visibilityOfMoon", 15.5f);
            Assert.Equal(-3f, Find("tr_moonSetup").transform.localPosition.x, 1);
        }

        [Fact]
        public void TimeSliderTurnsTheSky()
        {
            Driver.Start("GARNOVO081703_Constellations");
            Driver.Slider("time1", 6);
            Assert.Equal(90f, Find("tr_pivot").transform.localEulerAngles.z, 0);
        }

        [Fact]
        public void EquatorialPlaneToggleHidesThePlane()
        {
            Driver.Start("GARNOVO081705_EarthRotatesOnATiltedAxis");
            Driver.Toggle("equatorialPlane", false);
            Assert.False(Find("go_equatorialPlane").activeSelf);
        }
    }
}
