/*
 * Runs simulations with platform options switched on, Guided mode or voice-overs, and checks what
 * the player then shows: the title bar text after a tab opens, or which clip the audio source
 * holds.
 */
using System.Collections.Generic;
using PelmeLix;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    // The platform's Guided mode and voice-overs, through a simulation as the player drives it.
    public class GuidedAndVoiceOverTests
    {
        [Fact]
        public void GuidedProceedTitlesTheTabItOpens()
        {
            Driver.Start("GARNOVO100701_Neuron", SimulationType.Guided);
            Driver.Wait(2);
            Driver.Tab(2);
            Assert.Equal("tab2Name", UIManager.go_UICanvas.transform.Find("TitleBar/Title").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void ButtonClipsPlayInTheirNumberedOrderWhateverOrderTheyArriveIn()
        {
            // VoiceOvers is static, so the finally block turns it off again even when an assertion
            // fails, keeping it from reaching other tests.
            Scenes.VoiceOvers = true;
            try
            {
                Driver.Start("GARNOVO100702_ReflexArc");
                var simulation = GameObject.Find(DataManager.currentExperiment);
                // The list puts tab1_audio2 before tab1_audio1, so the assertion only passes if
                // the clip chosen follows its number rather than its place in the list.
                simulation.GetComponent<SimulationDetails>().audioList.englishAudioClips = new List<AudioClip>
                {
                    new AudioClip { name = "tab1_introduction" }, new AudioClip { name = "tab1_audio2" }, new AudioClip { name = "tab1_audio1" }
                };
                Driver.Language("English");
                Driver.Press("PrickOnHand");
                Driver.Wait(0.1f);
                Assert.Equal("tab1_audio1", simulation.GetComponent<AudioSource>().clip.name);
            }
            finally { Scenes.VoiceOvers = false; }
        }
    }
}
