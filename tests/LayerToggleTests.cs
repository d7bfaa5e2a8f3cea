/*
 * Checks the two layer toggles, started from the command line and from toolbar clicks. The tests
 * look at the configured layers' on/off states and at the button bitmaps and help strings that
 * follow them. Fresh runs each test in a new drawing with an extra unconfigured layer OTHER. The
 * states of layer 0 and OTHER then show which layers each toggle touches.
 */
using System;
using System.IO;
using System.Linq;
using AutoCADHost;
using Xunit;

namespace Tests
{
    public class LayerToggleTests
    {
        public LayerToggleTests() { Plugin.Load(); }

        static readonly string[] All = { "WATER_PIPE", "VALVE", "SERVICE_AREA", "0", "OTHER" };

        /// <summary>
        /// Off states in the order of All, so index 3 is layer 0 and index 4 is OTHER.
        /// </summary>
        static bool[] Off() => All.Select(n => Draw.LayerRecord(n).IsOff).ToArray();
        static string Bitmap(string button) => Path.GetFileNameWithoutExtension(StartupTests.Bitmap(button));
        static string Help(string button) => StartupTests.Toolbar().Item(button).HelpString;

        // A drawing just started, with one more layer that is not configured.
        static void Fresh(Action body) => StartupTests.Fresh(() => { Draw.New("OTHER"); body(); });

        [Fact]
        public void LayOnOffSwitchesOnlyTheConfiguredLayersAndTheBulb() => Fresh(() =>
        {
            // OTHER starts off; LayOnOff is expected to leave it off when it turns the configured
            // layers back on.
            Draw.LayerRecord("OTHER").IsOff = true;
            Host.Run("LayOnOff\n");
            Assert.Equal("Bulb_Off", Bitmap("ValvanixLayersOnOff"));
            Assert.Equal("Switch off Gis Layers", Help("ValvanixLayersOnOff"));
            Assert.Equal(new[] { true, true, true, false, true }, Off());
            Ui.Click("SyroRioBars", "ValvanixLayersOnOff");
            // An empty run follows the click before its effect is checked.
            Host.Run("");
            Assert.Equal("Bulb_On", Bitmap("ValvanixLayersOnOff"));
            Assert.Equal("Switch On Gis Layers", Help("ValvanixLayersOnOff"));
            Assert.Equal(new[] { false, false, false, false, true }, Off());
        });

        [Fact]
        public void NonLayOnOffShowsOnlyTheConfiguredLayersThenAll() => Fresh(() =>
        {
            Host.Run("LayOnOff\n");
            Host.Run("NonLayOnOff\n");
            Assert.Equal("GIS_BlackFlag", Bitmap("Non-ValvanixLayersOnOff"));
            Assert.Equal("Bulb_On", Bitmap("ValvanixLayersOnOff"));
            // After LayOnOff has turned the configured layers off, NonLayOnOff is expected to show
            // only them: 0 and OTHER go off.
            Assert.Equal(new[] { false, false, false, true, true }, Off());
            Ui.Click("SyroRioBars", "Non-ValvanixLayersOnOff");
            Host.Run("");
            Assert.Equal("GIS_RedFlag", Bitmap("Non-ValvanixLayersOnOff"));
            // A second press turns every layer on, with the red flag shown on the button.
            Assert.Equal(new[] { false, false, false, false, false }, Off());
        });

        [Fact]
        public void SyroRioBarAfterNonLayOnOffShowsTheFlagAndBulbOfTheLayers() => Fresh(() =>
        {
            Host.Run("NonLayOnOff\n");
            // SyroRioBar is expected to show button images that match the layer states already
            // set, not the defaults.
            Host.Run("SyroRioBar\n");
            Assert.Equal("GIS_BlackFlag", Bitmap("Non-ValvanixLayersOnOff"));
            Assert.Equal("Bulb_On", Bitmap("ValvanixLayersOnOff"));
        });
    }
}
