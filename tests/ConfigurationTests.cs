/*
 * Checks that the shipped configuration workbook opens and yields its layer table: three layer
 * keys in sheet order and nine columns for the valve row, several with bar-separated choices.
 */
using System.IO;
using System.Linq;
using LANLEFEN;
using Xunit;

namespace Tests
{
    public class ConfigurationTests
    {
        public ConfigurationTests() { Plugin.Load(); }

        [Fact]
        public void ShippedWorkbookOpensWithTheConfiguredPasswordAndListsItsLayers()
        {
            string xlsx = Path.Combine(Plugin.Dir001, "Configuration", "VALVANIX_CADTemplate_Configuration.xlsx");
            var layers = commandFunctions.DicLayerInfo(xlsx);
            Assert.Equal(new[] { "WATER_PIPE", "VALVE", "SERVICE_AREA" }, layers.Keys.ToArray());
            // The lookup uses lower-case "valve" while the keys are upper case, so the dictionary
            // must match keys without regard to case.
            Assert.Equal(new[] { "Point", "Water", "", "Gate|Butterfly", "1|2", "Proposed|As_Built", "CONTINUOUS", "0.25", "VALVE_GATE|VALVE_BUTTERFLY" },
                layers["valve"]);
        }
    }
}
