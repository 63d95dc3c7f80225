using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using static Tests.Sim;

namespace Tests.Biology
{
    // Grade 10 biology, control and coordination (GARNOVO1007…), as the player drives them.
    public class ControlAndCoordinationTests
    {
        [Fact]
        public void TappingFourNeuronHeadsHidesTheMessage()
        {
            Driver.Start("GARNOVO100701_Neuron");
            Driver.Find("GARNOVO100701_Neuron/CameraSetup/CameraLocationNeuronClusterOne").transform.position = new Vector3(0, 0, -5);
            Driver.Tab(2);
            Driver.Add("GARNOVO100701_Neuron/Setup/Neuron Cluster/group1/Head", "BoxCollider");
            for (int i = 0; i < 4; i++) Driver.Tap("GARNOVO100701_Neuron/Setup/Neuron Cluster/group1/Head");
            // A one-second wait comes after the last tap and before the prompt is checked.
            Driver.Wait(1);
            Assert.DoesNotContain(Driver.Texts(), t => t.text == "Click On Neuron Head");
        }

        [Fact]
        public void LeavingTheClusterTabResetsTheFiredGroups()
        {
            Driver.Start("GARNOVO100701_Neuron");
            Driver.Find("GARNOVO100701_Neuron/CameraSetup/CameraLocationNeuronClusterOne").transform.position = new Vector3(0, 0, -5);
            Driver.Tab(2);
            Driver.Add("GARNOVO100701_Neuron/Setup/Neuron Cluster/group1/Head", "BoxCollider");
            Driver.Tap("GARNOVO100701_Neuron/Setup/Neuron Cluster/group1/Head");
            Driver.Tab(1);
            // Checked right after the tab switch with no wait: a legacy clip here plays for one
            // second of game time and then stops and rewinds, after which IsPlaying would report
            // false.
            Assert.True(Driver.Find("GARNOVO100701_Neuron/Setup/Neuron Cluster/group1").GetComponent<Animation>().IsPlaying("GARNOVO100701_ResetGroupOne_Impulse"));
        }

        [Fact]
        public void PrickingTheHandTriggersTheReflex()
        {
            Driver.Start("GARNOVO100702_ReflexArc");
            Driver.Press("PrickOnHand");
            Driver.Wait(2.5f);
            // No state machine runs to consume triggers, so one set by the prick stays set through
            // the 2.5-second wait and TriggerSet still sees its nonzero value.
            Assert.True(Field<Animator>("anim_stimulation").TriggerSet("OnClickButtonInTabOne"));
        }

        [Fact]
        public void BrainCrossSectionTab()
        {
            Driver.Start("GARNOVO100703_HumanBrain");
            Driver.Tab(2);
            Assert.True(Driver.Find("GARNOVO100703_HumanBrain/Setup/Human Brain Cross Section").activeSelf);
            Assert.False(Driver.Find("Human Brain").activeSelf);
        }

        [Fact]
        public void TouchingTheStemFoldsIt()
        {
            const string group = "GARNOVO100704_SensitivePlant/Setup/sensitive plant/group2";
            Driver.Start("GARNOVO100704_SensitivePlant");
            Driver.Add(group + "/StemCollider", "GARNOVO100704_DeformStem");
            Driver.Add(group + "/StemCollider", "BoxCollider");
            Driver.Tap(group + "/StemCollider");
            Driver.Wait(3.5f);
            var bent = Driver.Find(group).transform.eulerAngles;
            // eulerAngles come back in the 0–360 range, so a tilt of −15 degrees about x reads as
            // 345; each axis is checked within half a degree.
            Assert.Equal(345f, bent.x, 0.5f);
            Assert.Equal(15f, bent.z, 0.5f);
        }

        [Fact]
        public void SunOnTheLeftBendsThePlantTowardsIt()
        {
            Driver.Start("GARNOVO100705_Phototropism");
            Driver.Slider("SourceLight", 0);
            Driver.Wait(11);
            // With the slider at 0 the sun sits at x = −5; the plant's bend angle is then expected
            // to settle at 300, within one degree.
            Assert.Equal(-5f, Driver.Find("GARNOVO100705_Phototropism/Setup/SunLight").transform.position.x);
            Assert.Equal(300f, Field<GameObject>("go_plant").GetComponent<MegaBend>().angle, 1f);
        }

        [Fact]
        public void TurnedPotBendsStemUpAndRootsDown()
        {
            Driver.Start("GARNOVO100706_Geotropism");
            Driver.Slider("rotateClamp", 45);
            Driver.Wait(21);
            Assert.Equal(45f, Driver.Find("GARNOVO100706_Geotropism/Setup/Stand_Clamp").transform.eulerAngles.x, 1);
            // The stem's bend is expected at −225 and the root's at 37.5 after the 45-degree turn
            // and 21 seconds of waiting, each within one degree.
            Assert.Equal(-225f, Field<GameObject>("go_plant").GetComponent<MegaBend>().angle, 1f);
            Assert.Equal(37.5f, Field<GameObject>("go_root").GetComponent<MegaBend>().angle, 1f);
            Assert.DoesNotContain(Driver.Texts(), t => t.path.EndsWith("go_timer(Clone)"));   // the stop watch goes a second after the turn
        }

        [Fact]
        public void MaleTabShowsTheMaleGlands()
        {
            Driver.Start("GARNOVO100708_EndocrineSystem");
            Driver.Tab(2);
            Assert.True(Driver.Find("Male Endocrine Glands").activeSelf);
            Assert.False(Driver.Find("Female Endocrine Glands").activeSelf);
        }
    }
}
