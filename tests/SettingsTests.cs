/*
 * Checks settings and their UI for the EGF and LSt modules. DorrinexEGFFeatureConfiguration
 * answers feature questions from environment variables. The two setting repositories decide which
 * print keys are valid for a session's year and which property page each key belongs to, and the
 * two page factories turn page keys into page controls. The page tests open a page through
 * SampleHost.OpenSettingsPage, change its editors, save with SaveSettingsPage, then read back the
 * model field or the stored setting string and reopen the page, so both writing and re-reading are
 * covered.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Dorrinex.App.DravaZo.Steuern.EGF;
using Dorrinex.Example;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Steuern.EGFUIConfiguration;
using Dorrinex.Steuern.Types;
using Xunit;
using LSt = Dorrinex.App.DravaZo.Steuern.LSt;

namespace Dorrinex.Tests
{
    /// <summary>
    /// The tests set process environment variables; Dispose removes both afterwards, so the next
    /// test starts with no settings.
    /// </summary>
    public class FeatureConfigurationTests : IDisposable
    {
        private readonly DorrinexEGFFeatureConfiguration _features = new DorrinexEGFFeatureConfiguration();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SupportsFeatureEUER", null);
            Environment.SetEnvironmentVariable("SupportsFeatureEUERYear", null);
        }

        [Fact]
        public void EUER_is_on_and_FileImport_off_without_settings()
        {
            // With no variables set, EUER defaults to on and FileImport to off.
            Assert.True(_features.SupportsFeature(FeatureNames.EUER, 2021));
            Assert.False(_features.SupportsFeature(FeatureNames.FileImport, 2021));
        }

        [Fact]
        public void EUER_is_off_from_the_year_set_on()
        {
            // The year given is the first unsupported one: 2019 still passes, 2020 already fails.
            Environment.SetEnvironmentVariable("SupportsFeatureEUERYear", "2020");

            Assert.True(_features.SupportsFeature(FeatureNames.EUER, 2019));
            Assert.False(_features.SupportsFeature(FeatureNames.EUER, 2020));
        }

        [Theory]
        [InlineData("1", false)]
        [InlineData("0", true)]
        public void EUER_is_off_only_for_SupportsFeatureEUER_1(string value, bool supported)
        {
            // Only the value 1 switches EUER off, and the overload without a year gives the same
            // answer as the one with a year.
            Environment.SetEnvironmentVariable("SupportsFeatureEUER", value);

            Assert.Equal(supported, _features.SupportsFeature(FeatureNames.EUER));
            Assert.Equal(supported, _features.SupportsFeature(FeatureNames.EUER, 2015));
        }
    }

    public class SettingRepositoryAndFactoryTests
    {
        private readonly SampleHost _host = new SampleHost();

        [Fact]
        public void The_print_settings_go_to_page_Drucken_and_the_rest_to_the_base_page()
        {
            var egf = new DorrinexSettingConfigRepository();
            var lst = new LSt.DorrinexSettingConfigRepository();
            // Both repositories are evaluated against the same EGF session.
            var info = new ModelSettingsInfo(_host.Egf.Id);

            // EGF offers three date print keys and LSt puts two stamp keys before them;
            // Assert.Equal compares the sequences, so order counts too.
            Assert.Equal(new[] { "DruckDatumEnabled", "DruckSystemDatum", "DruckAbwDatum" }, egf.GetValidConfigs(info).Select(c => c.Key));
            Assert.Equal(new[] { "StempelDruckBearbeiter", "StempelDruckEMail", "DruckDatumEnabled", "DruckSystemDatum", "DruckAbwDatum" }, lst.GetValidConfigs(info).Select(c => c.Key));
            Assert.All(egf.GetValidConfigs(info), c => Assert.Equal("Drucken", egf.GetElementPropertyPageKey(c, info)));
            // A key in neither list falls back to page EGF in both repositories, so the LSt
            // repository also uses EGF as its base page.
            var other = new SettingConfig("Kontenrahmen", typeof(string), SettingScope.User, FormGroup.EGF, new DateTime(2015, 1, 1), new DateTime(3000, 1, 1));
            Assert.Equal("EGF", egf.GetElementPropertyPageKey(other, info));
            Assert.Equal("EGF", lst.GetElementPropertyPageKey(other, info));
        }

        [Fact]
        public void The_EGF_print_settings_start_in_2015_and_the_LSt_ones_in_2013()
        {
            // A session for 2014 lies before the EGF start year but not before the LSt one, so EGF
            // yields no key and LSt all five.
            var session = ModelSessionManager.OpenVersionSession(SampleHost.Mandant, 2014, new ModelRoot(FormGroup.EGF));
            var info = new ModelSettingsInfo(session.Id);

            Assert.Empty(new DorrinexSettingConfigRepository().GetValidConfigs(info));
            Assert.Equal(5, new LSt.DorrinexSettingConfigRepository().GetValidConfigs(info).Count());
        }

        [Fact]
        public void The_factories_make_the_page_of_each_key_and_null_for_others()
        {
            var egf = new DorrinexSettingsPropertyPageFactory();
            var lst = new LSt.DorrinexSettingsPropertyPageFactory();

            // Each known key yields its page type, and an unknown key yields null instead of
            // throwing.
            Assert.IsType<PrintV2>(egf.CreatePropertyPage("Drucken"));
            Assert.IsType<Elster>(egf.CreatePropertyPage("Elster"));
            Assert.IsType<App.Steuern.EGF.Global.Module.EGF>(egf.CreatePropertyPage("EGF"));
            Assert.Null(egf.CreatePropertyPage("Unbekannt"));
            Assert.IsType<LSt.Print>(lst.CreatePropertyPage("Drucken"));
            // The LSt factory has no Elster page.
            Assert.Null(lst.CreatePropertyPage("Elster"));
        }
    }

    public class ElsterPageTests
    {
        private readonly SampleHost _host = new SampleHost();
        private readonly DorrinexSettingsPropertyPageFactory _factory = new DorrinexSettingsPropertyPageFactory();

        /// <summary>
        /// Reads the model field the Elster page edits, looked up by
        /// SampleHost.BelegeNachreichenEGF.
        /// </summary>
        private EnumField<AuswahlJaNein> Field() =>
            _host.Egf.Model.GetModelElement<EnumField<AuswahlJaNein>>(SampleHost.BelegeNachreichenEGF);

        /// <summary>
        /// Searches nested containers too, because the recursive Find flag is set.
        /// </summary>
        private static RadioGroup Radio(ISettingsPropertyPage page) =>
            ((Control)page.Control).Controls.Find("radioGroupElster", true).OfType<RadioGroup>().Single();

        [Fact]
        public void The_page_shows_the_field_and_writes_the_choice_back_in_a_closed_update_bracket()
        {
            var page = SampleHost.OpenSettingsPage(_factory, "Elster", _host.Egf);
            // Index 0 stands for Ja and 1 for Nein, as the field values asserted below show.
            Assert.Equal(0, Radio(page).SelectedIndex);
            Assert.True(Radio(page).Enabled);

            Radio(page).SelectedIndex = 1;
            SampleHost.SaveSettingsPage(page, _host.Egf);

            Assert.Equal(AuswahlJaNein.Nein, Field().Value);
            // UpdateLevel back at 0 shows that the save closed every update bracket it opened.
            Assert.Equal(0, _host.Egf.Model.UpdateLevel);
            // A newly opened page reads the stored Nein back as index 1.
            Assert.Equal(1, Radio(SampleHost.OpenSettingsPage(_factory, "Elster", _host.Egf)).SelectedIndex);
        }

        [Fact]
        public void Nothing_is_written_while_the_model_is_not_edited_or_before_ReadValues()
        {
            // In Viewing state the radio group is disabled and saving leaves the field at Ja.
            _host.Egf.Model.EditState = ModelEditState.Viewing;
            var page = SampleHost.OpenSettingsPage(_factory, "Elster", _host.Egf);
            Assert.False(Radio(page).Enabled);
            Radio(page).SelectedIndex = 1;
            SampleHost.SaveSettingsPage(page, _host.Egf);
            Assert.Equal(AuswahlJaNein.Ja, Field().Value);

            _host.Egf.Model.EditState = ModelEditState.Editing;
            // Created by the factory but not opened through SampleHost, so its values were never
            // read; saving it must write nothing.
            var unread = _factory.CreatePropertyPage("Elster");
            Radio(unread).SelectedIndex = 1;
            SampleHost.SaveSettingsPage(unread, _host.Egf);
            Assert.Equal(AuswahlJaNein.Ja, Field().Value);
        }

        [Fact]
        public void An_EUER_model_has_its_own_field_and_another_group_fails()
        {
            // An EUER model in Editing state with its own settings provider; the field is added
            // under the key the page looks up for this group.
            var euer = ModelSessionManager.OpenVersionSession(SampleHost.Mandant, 2020, new ModelRoot(FormGroup.EUER) { EditState = ModelEditState.Editing });
            euer.AddProvider(new ModelSettingsProvider(new DorrinexSettingConfigRepository()));
            var field = euer.Model.Add(new EnumField<AuswahlJaNein>(), "{379d1470-2a80-400e-839d-54f772a6083b}");
            field.Value = AuswahlJaNein.Ja;
            var page = SampleHost.OpenSettingsPage(_factory, "Elster", euer);
            Radio(page).SelectedIndex = 1;
            SampleHost.SaveSettingsPage(page, euer);
            Assert.Equal(AuswahlJaNein.Nein, field.Value);

            // A Common group session has no Elster field for the page, so opening it throws
            // ArgumentException.
            var common = ModelSessionManager.OpenVersionSession(SampleHost.Mandant, 2020, new ModelRoot(FormGroup.Common));
            common.AddProvider(new ModelSettingsProvider(new DorrinexSettingConfigRepository()));
            Assert.Throws<ArgumentException>(() => SampleHost.OpenSettingsPage(_factory, "Elster", common));
        }

        [Fact]
        public void A_closed_session_is_refused()
        {
            // Once the session is closed, opening the page throws InvalidOperationException.
            ModelSessionManager.CloseVersionSession(_host.Egf);

            Assert.Throws<InvalidOperationException>(() => SampleHost.OpenSettingsPage(_factory, "Elster", _host.Egf));
        }
    }

    public class PrintPageTests
    {
        private readonly SampleHost _host = new SampleHost();

        /// <summary>
        /// Finds an editor by its control name, which equals the setting key.
        /// </summary>
        private static T Editor<T>(ISettingsPropertyPage page, string key) where T : Control =>
            ((Control)page.Control).Controls.Find(key, true).OfType<T>().Single();

        /// <summary>
        /// Reads the raw stored string through the session's settings provider; Single throws if
        /// the key is absent.
        /// </summary>
        private string Stored(VersionSession session, string key) =>
            session.GetProviderOrDefault<IModelSettingsProvider>().GetSettings(new ModelSettingsInfo(session.Id)).Single(s => s.Key == key).Value;

        [Fact]
        public void The_EGF_page_shows_the_defaults_and_stores_what_was_edited()
        {
            var factory = new DorrinexSettingsPropertyPageFactory();
            var page = SampleHost.OpenSettingsPage(factory, "Drucken", _host.Egf);
            // Defaults: date printing enabled and no alternative date set.
            Assert.True(Editor<CheckEdit>(page, "DruckDatumEnabled").Checked);
            Assert.False(Editor<DateEdit>(page, "DruckAbwDatum").Checked);

            Editor<CheckEdit>(page, "DruckSystemDatum").Checked = false;
            Editor<DateEdit>(page, "DruckAbwDatum").Checked = true;
            Editor<DateEdit>(page, "DruckAbwDatum").Value = new DateTime(2026, 3, 31);
            SampleHost.SaveSettingsPage(page, _host.Egf);

            // Booleans are stored as True/False text and dates as year-month-day text.
            Assert.Equal("False", Stored(_host.Egf, "DruckSystemDatum"));
            Assert.Equal("2026-03-31", Stored(_host.Egf, "DruckAbwDatum"));
            var again = SampleHost.OpenSettingsPage(factory, "Drucken", _host.Egf);
            Assert.False(Editor<CheckEdit>(again, "DruckSystemDatum").Checked);
            Assert.Equal(new DateTime(2026, 3, 31), Editor<DateEdit>(again, "DruckAbwDatum").Value);
        }

        [Fact]
        public void The_LSt_page_has_an_editor_for_each_print_setting()
        {
            var page = SampleHost.OpenSettingsPage(new LSt.DorrinexSettingsPropertyPageFactory(), "Drucken", _host.Est);
            Assert.False(Editor<CheckEdit>(page, "StempelDruckEMail").Checked);

            Editor<CheckEdit>(page, "StempelDruckEMail").Checked = true;
            Editor<DateEdit>(page, "DruckAbwDatum").Checked = false;
            SampleHost.SaveSettingsPage(page, _host.Est);

            Assert.Equal("True", Stored(_host.Est, "StempelDruckEMail"));
            // Unchecking the date editor stores null rather than an empty string.
            Assert.Null(Stored(_host.Est, "DruckAbwDatum"));
            // Counts only direct children of the page control, so all five editors must sit
            // directly on it.
            Assert.Equal(5, ((Control)page.Control).Controls.OfType<CheckEdit>().Count() + ((Control)page.Control).Controls.OfType<DateEdit>().Count());
        }
    }
}
