/*
 * Drives the grade 6 and 7 physics simulations through their buttons, tabs, groups, sliders and
 * drags. It then checks transforms, active objects, particle and animation state, and values such
 * as bulb brightness. Objects are reached by name through Driver.Find or by field through
 * Sim.Field. A few starts use NonGuided mode with name=value overrides to fix the values a check
 * rests on.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grades6And7
{
    // Grades 6 and 7, heat, light, time, electricity and magnets: each simulation driven as the player drives it.
    public class PhysicsTests
    {
        [Fact]
        public void HeatedWaterCarriesTheSaltUp()
        {
            Driver.Start("GARNOVO070404_ConvectionOfHeat");
            Driver.Press("heat");
            Driver.Wait(5);
            Driver.Press("place");
            Driver.Wait(5);
            // Heating and then placing leaves the flask's child 7 on and child 6 off; the check
            // depends on that child order.
            Assert.True(Driver.Find("tr_flask").transform.GetChild(7).gameObject.activeSelf);
            Assert.False(Driver.Find("tr_flask").transform.GetChild(6).gameObject.activeSelf);
        }

        [Fact]
        public void ThermometerTabShowsTheLabThermometer()
        {
            Driver.Start("GARNOVO070401_Thermometers");
            Driver.Tab(2);
            Assert.True(Driver.Find("go_thermometers[1]").activeSelf);
            Assert.False(Driver.Find("go_thermometers[0]").activeSelf);
        }

        [Fact]
        public void ChosenSubstanceIsSetUpAndHeatMeltsItsWax()
        {
            Driver.Start("GARNOVO070402_TransferHeatMetal");
            // Choosing substance 1 shows its setup. After eight seconds of heat, the second child
            // of the first wax has shrunk below a y scale of 0.1.
            Driver.Group("chooseASubstance", 1);
            Assert.True(Driver.Find("go_substances[1]").activeSelf);
            Driver.Press("heat");
            Driver.Wait(8);
            Assert.True(Driver.Find("tr_waxes[0]").transform.GetChild(1).localScale.y < 0.1f);
        }

        [Fact]
        public void HotWaterBlowsUpTheBalloon()
        {
            Driver.Start("GARNOVO070801_AirExpandsOnHeating");
            Driver.Press("placeInHotWater");
            Driver.Wait(5);
            Assert.True(Driver.Find("anim_balloon").GetComponent<Animation>().IsPlaying("GARNOVO070801_ExpandBalloon"));
        }

        [Fact]
        public void BurningUnderOneBagTipsTheStick()
        {
            Driver.Start("GARNOVO070802_HotAirIsLighterThanColdAir");
            Driver.Press("burn");
            Driver.Wait(9);
            Assert.True(Driver.Find("go_flame").activeSelf);
            // The stick ends at 340 degrees about z, which is -20 degrees, checked to one decimal.
            Assert.Equal(340f, Driver.Find("tr_stick").transform.localEulerAngles.z, 1);
        }

        [Fact]
        public void CandleDragsAlongTheTableWithinItsBoundsWhileTheCameraHoldsStill()
        {
            Driver.Start("GARNOVO071503_CandleInPlaneMirror", PelmeLix.SimulationType.NonGuided,
                "maxPositionOfCandle=0.5", "tr_candleSetup.collider=0.2,0.2,0.2", "go_chessboard.position=3,0,0");
            var camera = Driver.Find("Main Camera").transform;
            Driver.Drag("tr_candleSetup", 400, 50);
            var p = Driver.Find("tr_candleSetup").transform.position;
            // With the cap at 0.5, a 400 px drag to the right ends at x = 0.5 and leaves y at 0.
            Assert.Equal(0.5f, p.x, 3);
            Assert.Equal(0f, p.y, 3);
            Assert.Equal(new Vector3(0, 1, -10), camera.position);   // a drag that holds an object doesn't orbit
            Driver.Drag("go_chessboard", 300, 0);   // on empty space
            // A drag that holds nothing does orbit the camera, so its y angle leaves zero.
            Assert.NotEqual(0f, camera.eulerAngles.y);
        }

        [Fact]
        public void PluggedKeyRingsTheBellAndShowsTheField()
        {
            Driver.Start("GARNOVO071412_ElectricBell");
            // The field lines show 0.8 s after the key is plugged, and choosing motion type 1 then
            // hides the ripple.
            Driver.Press("plugKey");
            Driver.Wait(0.8f);
            Assert.True(Driver.Find("go_magneticFieldLinesLabel").activeSelf);
            Driver.Group("motionTypes", 1);
            Assert.False(Driver.Find("go_ripple").activeSelf);
        }

        [Theory]
        [InlineData("GARNOVO061202_ConnectingCellAndBulb")]
        [InlineData("GARNOVO061301_MagnetsDifferentShapes")]
        public void SecondTabShowsTheSecondSetup(string scene)
        {
            Driver.Start(scene);
            Driver.Tab(2);
            Assert.True(Sim.Element<GameObject>("tabs", 1, "go").activeSelf);
            Assert.False(Sim.Element<GameObject>("tabs", 0, "go").activeSelf);
        }

        [Fact]
        public void TorchSwitchClosesAndLights()
        {
            Driver.Start("GARNOVO061207_InsideViewOfATorch");
            Driver.Press("switchOn");
            Driver.Wait(1);
            Assert.True(Driver.Find("go_light").activeSelf);
            // The closed switch sits at local z -0.3455, checked to three decimals.
            Assert.Equal(-0.3455f, Driver.Find("tr_switchSetup").transform.localPosition.z, 3);
        }

        [Fact]
        public void ConductorLightsTheBulbOnceTheKeyIsIn()
        {
            Driver.Start("GARNOVO061208_ConductorsAndInsulators");
            // With conductor 3 selected and the key in, the bulb's brightness is 5 and that
            // conductor's object is active.
            Driver.Group("selectConductors", 3);
            Driver.Press("plugKeyIn");
            Driver.Wait(1);
            Assert.Equal(5f, Sim.Field<BulbIntensityControl>("scr_bulbIntensity").brightnessValue);
            Assert.True(Sim.Field<Transform[]>("tr_conductors")[3].gameObject.activeSelf);
        }

        [Fact]
        public void HungMagnetComesToRestPointingNorth()
        {
            Driver.Start("GARNOVO061302_MagnetAsCompass");
            Driver.Press("rotate");
            Driver.Wait(9);
            Driver.Press("mark");
            // DeltaAngle folds the magnet's y angle into -180 to 180, so 359.9 and 0.1 both count
            // as north within one degree.
            Assert.Equal(0f, Mathf.DeltaAngle(0, Driver.Find("rb_barMagnet").transform.eulerAngles.y), 1);
            Assert.True(Driver.Find("go_canvasForNorthMark").activeSelf);
        }

        [Fact]
        public void DipoleAlignmentToggleHidesTheDipoles()
        {
            Driver.Start("GARNOVO061303_MakingMagnet");
            Driver.Toggle("showDipoleAlignment", false);
            // The dipoles are child 1 of the metal piece setup, hidden when the toggle goes off.
            Assert.False(Driver.Find("tr_metalPieceSetup").transform.GetChild(1).gameObject.activeSelf);
        }

        [Fact]
        public void SandClockTurnsOverAndRuns()
        {
            Driver.Start("GARNOVO071304_AncientTimeMeasuringDevices");
            Driver.Press("start1");
            Driver.Wait(2);
            // eulerAngles reports -12.01 as 347.99, hence the DeltaAngle comparison; the sand
            // particles must be playing as well.
            Assert.Equal(0f, Mathf.DeltaAngle(-12.01f, Driver.Find("tr_sandClock").transform.eulerAngles.y), 1);
            Assert.True(Driver.Find("ps_sand").GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void SwitchOnLightsTheBulb()
        {
            Driver.Start("GARNOVO071402_ElectricCircuit");
            Driver.Press("switchOn");
            Driver.Wait(2);
            Assert.Equal(3f, Sim.Field<BulbIntensityControl>("scr_bulb").brightnessValue);
        }

        [Fact]
        public void SixVoltsDeflectTheNeedleThreeSeventhsOfNinetyDegrees()
        {
            Driver.Start("GARNOVO071405_EffectOfCurrentOnACompassNeedle", PelmeLix.SimulationType.NonGuided, "scr_compass.interactionType=NeedleDeflection");
            Driver.Press("plugKey");
            Driver.Slider("voltage", 6);
            Driver.Wait(6);
            // Worked through: 90 x 3 / 7 is about 38.57, so at 6 V the needle's y angle is about
            // 321.43, checked to one decimal.
            Assert.Equal(360f - 90f * 3 / 7, Driver.Find("scr_compass").transform.Find("Needle").eulerAngles.y, 1);
        }

        [Fact]
        public void PluggedKeyMakesCurrentFlowInTheCoil()
        {
            Driver.Start("GARNOVO071406_Electromagnet");
            Driver.Press("plugKey");
            Driver.Wait(1);
            // The wire material's _IsCurrentFlowing float is 1 once the key is plugged.
            Assert.Equal(1f, Sim.Field<Material>("mat_wireCurrent").GetFloat("_IsCurrentFlowing"));
        }

        [Fact]
        public void StringLengthSetsTheJointsReach()
        {
            Driver.Start("GARNOVO071303_SimplePendulum");
            Driver.Tab(2);
            Driver.Slider("lengthOfString", 50);
            // A string length of 50 gives the clamp joint a maxDistance of 0.5, within three
            // decimals.
            Assert.Equal(0.5f, Sim.Field<SpringJoint>("sj_clamp").maxDistance, 3);
        }
    }
}
