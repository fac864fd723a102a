/*
 * Tests for the partner-import helpers of the EGF years 2015 to 2021 and for the Elster job
 * property pages, which SampleHost opens by navigation and drives with job events carrying
 * ModelJobElsterData as XML. The assembly-wide CollectionBehavior makes all tests, including the
 * asset transfer tests, run one after another, so tests that change static state such as
 * Uebernahme.Anlagenbestand do not overlap.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Example;
using Dorrinex.Framework.Base;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorrinex.Tests
{
    public class PartnerImportTests
    {
        [Theory]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2015.GesellschafterImportHelper))]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2016.GesellschafterImportHelper))]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2017.GesellschafterImportHelper))]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2018.GesellschafterImportHelper))]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2019.GesellschafterImportHelper))]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2020.GesellschafterImportHelper))]
        [InlineData(typeof(App.DravaZo.Steuern.EGF2021.GesellschafterImportHelper))]
        public void ImportGesellschafter_is_true_only_for_a_client_with_an_open_session(Type helper)
        {
            // Built only for its side effects: the helper looks up open sessions, and
            // SampleHost.Mandant is expected to have one.
            new SampleHost();
            // Each year's helper is called by reflection through a static ImportGesellschafter
            // that takes the client number and returns a bool.
            Func<string, bool> import = m => (bool)helper.GetMethod("ImportGesellschafter").Invoke(null, new object[] { m });

            Assert.True(import(SampleHost.Mandant));
            Assert.False(import("99999"));
        }
    }

    public class ElsterJobPageTests
    {
        private const string Load = "job-event://Dorrinex.JobIntegration/OnLoadCurrent";
        private const string Save = "job-event://Dorrinex.JobIntegration/OnSaveCurrent";
        private const string Link = "job://10001/elster";

        private static ISupportControlNotification Page(string name) =>
            SampleHost.Navigate("dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/" + name);

        /// <summary>
        /// Sends a save event and deserializes the returned XML to read the Fallart the page would
        /// store.
        /// </summary>
        private static int SavedFallart(object page) =>
            ((ModelJobElsterData)new XmlSerializer(typeof(ModelJobElsterData))
                .Deserialize(new StringReader(SampleHost.SendCppEvent(page, Save, Link, null)))).Fallart;

        [Theory]
        [InlineData("ModelJobElsterControlEGF2016", 1077)]
        [InlineData("ModelJobElsterControlEGF2020", 1077)]
        [InlineData("ModelJobElsterControlEGF2021", 1077)]
        [InlineData("ModelJobElsterControlESt2016", 14018)]
        [InlineData("ModelJobElsterControlESt2018", 14018)]
        [InlineData("ModelJobElsterControlESt2022", 14018)]
        public void Save_hands_back_the_loaded_job_with_the_products_case_type_and_a_load_reads_it_back(string name, int fallart)
        {
            var page = Page(name);
            // The page starts with Fallart 7; the saved text is then loaded back, so a round trip
            // is checked before the final save.
            SampleHost.SendCppEvent(page, "job-event://Dorrinex.JobIntegration/OnInitializePropertyPage", Link, "<ModelJobElsterData><Fallart>7</Fallart></ModelJobElsterData>");
            SampleHost.SendCppEvent(page, Load, Link, SampleHost.SendCppEvent(page, Save, Link, null));

            // Whatever Fallart was loaded, save reports the product's own value: 1077 for EGF and
            // 14018 for ESt.
            Assert.Equal(fallart, SavedFallart(page));
            Assert.True(page.CanClose(SaveMode.Save));
        }

        [Fact]
        public void A_load_without_data_still_gives_a_job_to_save()
        {
            var page = Page("ModelJobElsterControlEGF2021");
            // An empty payload on load must not leave the page without a job.
            SampleHost.SendCppEvent(page, Load, Link, "");

            Assert.Equal(1077, SavedFallart(page));
        }

        [Fact]
        public void An_unknown_event_changes_nothing()
        {
            var page = Page("ModelJobElsterControlESt2018");
            SampleHost.SendCppEvent(page, Load, Link, "<ModelJobElsterData><Fallart>7</Fallart></ModelJobElsterData>");

            // An unknown event returns null and its malformed payload is not parsed; the next save
            // still gives 14018.
            Assert.Null(SampleHost.SendCppEvent(page, "job-event://Dorrinex.JobIntegration/OnSomethingElse", Link, "<kein XML"));
            Assert.Equal(14018, SavedFallart(page));
        }
    }
}
