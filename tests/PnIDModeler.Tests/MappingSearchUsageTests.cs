/*
 * These tests cover the class mapping that ClientApp.Start loads and its XML round trip, keyword
 * matching in SearchText, the usage waypoint that collectADPData records, the category a part row
 * gets, and the ChangeAndNotify helper. ClientApp.HostApp, ClientApp.ClassMapping and the
 * SearchText keyword are static, so each test that sets them resets them in a finally block and
 * later tests do not inherit them. mgMLFacade.ReachedWaypoints is also shared and only grows, so
 * its test measures the change from a count taken beforehand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.P360.Data;
using CefSharp.MinimalExample.Wpf.Mvvm;
using MC3DotNetWrapper;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using Xunit;

namespace PnIDModeler.Tests
{
    public class MappingSearchUsageTests
    {
        [Fact]
        public void PartTypeMappingLoadsAtStartAndExportsForImport()
        {
            // A Guid gives each run its own temporary file name, and the finally block deletes it
            // even when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                ClientApp.Start(new RecordingHost());
                // Single throws on zero or several matches, so this also checks that the startup
                // mapping holds exactly one GateValve entry.
                var gateValve = ClientApp.ClassMapping.ClassMappings.Single(c => c.PnIDClassName == "GateValve");
                Assert.Equal("Gate Valve", gateValve.FamilyName);
                Assert.Equal(CompareType.Contains, gateValve.PropertyMappings.Single(p => p.PnIDPropertyName == "PnPClassName").CompareType);

                ClientApp.ClassMapping.ToXmlFile(file);
                var imported = PnIDRevitClassMapping.FromXmlFile(file);
                // Each property mapping is flattened to "class family property parameter
                // compareType", and the two sequences are compared element by element, so the
                // import must keep every listed field and the order of both class and property
                // mappings.
                Assert.Equal(
                    ClientApp.ClassMapping.ClassMappings.SelectMany(c => c.PropertyMappings.Select(p => c.PnIDClassName + " " + c.FamilyName + " " + p.PnIDPropertyName + " " + p.ParameterName + " " + p.CompareType)),
                    imported.ClassMappings.SelectMany(c => c.PropertyMappings.Select(p => c.PnIDClassName + " " + c.FamilyName + " " + p.PnIDPropertyName + " " + p.ParameterName + " " + p.CompareType)));
            }
            finally
            {
                File.Delete(file);
                // Without this reset, the next test that reads ClientApp would see this test's
                // host and mapping.
                ClientApp.HostApp = null;
                ClientApp.ClassMapping = null;
            }
        }

        [Fact]
        public void MappingFileOfWrongFormatImportsAsNull()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // A semicolon-separated line that is not XML: FromXmlFile is expected to return
                // null for it rather than throw.
                File.WriteAllText(file, "Tag;Mark;Equals");
                Assert.Null(PnIDRevitClassMapping.FromXmlFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SearchMatchesEveryWordOfTheKeyword()
        {
            try
            {
                // Each of the two words must occur in the source: "gate" matches "Gate" regardless
                // of case, and "V-1" matches inside "V-101", while "P-101" has no "V-1".
                SearchText.setSearchText("gate V-1");
                Assert.True(SearchText.satisfySearch("Gate Valve V-101"));
                Assert.False(SearchText.satisfySearch("Gate Valve P-101"));
            }
            finally
            {
                SearchText.setSearchText(null);
            }
        }

        [Fact]
        public void BlankSearchSourceNeverMatches()
        {
            try
            {
                // With the keyword cleared, any non-blank source matches, but a source of spaces
                // alone does not.
                SearchText.clearSearchText();
                Assert.True(SearchText.satisfySearch("Gate Valve V-101"));
                Assert.False(SearchText.satisfySearch("   "));
            }
            finally
            {
                SearchText.setSearchText(null);
            }
        }

        [Fact]
        public void UsageDataGoesOutUnderTheHostsAddinId()
        {
            var host = new RecordingHost { AddinId = 7 };
            try
            {
                ClientApp.HostApp = host;
                // Other tests may already have added waypoints, so the test checks the growth from
                // this count instead of a fixed total.
                int before = mgMLFacade.ReachedWaypoints.Count;
                var state = new mgMLState(PnIDWaypoint.state_Generic);
                // The call must add exactly one waypoint, named pnIDWaypoint, under the host's
                // AddinId 7 rather than the default 42, and holding this same state instance.
                PnIDWaypoint.collectADPData(state);

                Assert.Equal(before + 1, mgMLFacade.ReachedWaypoints.Count);
                var reached = mgMLFacade.ReachedWaypoints.Last();
                Assert.Equal(PnIDWaypoint.pnIDWaypoint, reached.Name);
                Assert.Equal(7, reached.AddinId);
                Assert.Same(state, reached.States.Single());
            }
            finally
            {
                ClientApp.HostApp = null;
            }
        }

        [Fact]
        public void PartCategoryFollowsTheRowType()
        {
            // Builds a part row whose category can depend only on its PnPClassName and PnPTable
            // properties.
            Func<string, string, PnIdEntity> part = (className, table) =>
            {
                var row = new PnIdPart { Id = className };
                row.Properties["PnPClassName"] = className;
                row.Properties["PnPTable"] = table;
                return row;
            };
            // A line entity maps to PipeLines with no properties set, and so does a segment from
            // the Lines table; reducers, equipment and hand valves map to Reducer,
            // MechanicalEquipment and PipeAccessory.
            var expected = new Dictionary<PnIdEntity, string>
            {
                { new PnIdLine { Id = "L1" }, "PipeLines" },
                { part("PrimaryLineSegment", "Lines"), "PipeLines" },
                { part("ConcentricReducer", "Reducers"), "Reducer" },
                { part("CentrifugalPump", "Equipment"), "MechanicalEquipment" },
                { part("GateValve", "HandValves"), "PipeAccessory" },
            };
            foreach (var pair in expected)
            {
                Assert.Equal(pair.Value, PnIDWaypoint.getPartCategory(new PartInfoViewModel(pair.Key)));
            }
        }

        private class Named
        {
            public PropertyChangedEventHandler Changed;
            public string Name;

            public bool SetName(string value)
            {
                // The lambda names the property, so the raised event's PropertyName is "Name".
                return Changed.ChangeAndNotify(ref Name, value, () => this.Name);
            }
        }

        [Fact]
        public void ChangeAndNotifySetsAndNotifiesOnlyOnAChange()
        {
            var item = new Named { Name = "a" };
            var events = new List<string>();
            // Records whether the sender is the item, together with the property name.
            item.Changed += (sender, e) => events.Add((sender == item) + " " + e.PropertyName);

            // The first call changes "a" to "b" and raises one event, while the second passes an
            // equal value, returns false and raises nothing.
            Assert.True(item.SetName("b"));
            Assert.False(item.SetName("b"));
            Assert.Equal("b", item.Name);
            Assert.Equal(new[] { "True Name" }, events);
        }
    }
}
