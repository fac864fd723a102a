// The loading application's part: the version sessions of client 10001 with a little sample
// data, and the ways in which the application reaches the parts' job pages and settings pages.
using System;
using System.Linq;
using System.Reflection;
using Common.App.Steuern.UebernahmeANL;
using Dorrinex.App.DravaZo.Steuern.EGF;
using Dorrinex.App.Steuern.ESt2025.App;
using Dorrinex.Framework.Base;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Steuern.EGFUIConfiguration;
using Dorrinex.Steuern.Types;
using Microsoft.Practices.CompositeUI.EventBroker;
using E2019 = Dorrinex.Steuern.ESt2019.GewinnEinkünfte.Model;
using E2025 = Dorrinex.Steuern.BasisGewinnEinkünfte2025.GewinnEinkünfte.Model;
using EStFormNames = Dorrinex.Steuern.EStUIConfiguration.FormNames;

namespace Dorrinex.Example
{
    /// <summary>
    /// Builds the sample state that Program works on, plus the calls the loading application would
    /// make. The constructor opens an EGF 2019 and an ESt 2025 version session for one client from
    /// in-memory models. It gives each session a settings provider with its own repository and
    /// refills the static asset store. The static helpers reach controls by reflection: Navigate
    /// finds a constructor by its navigation URI, and SendCppEvent invokes the method subscribed to
    /// the HandleCppEvent topic. The settings helpers call ReadValues, then WriteValues and
    /// SettingsSaved, in the dialog's order.
    /// </summary>
    public class SampleHost
    {
        public const string Mandant = "10001";
        public const string BelegeNachreichenEGF = "{1e1d71b6-f8c5-4b44-96e9-682cfbfe66d7}";
        public const string HandleCppEventTopic = "event://Dorrinex.Framework.Base/HandleCppEvent";
        /// <summary>
        /// It includes the application instance id, so the root form id differs per instance.
        /// CreateEgfModel uses it as the parent of each business's top form instance.
        /// </summary>
        private static readonly string RootForm = "RootForm_" + ApplicationInstance.Id;

        /// <summary>The EGF 2019 session: being edited, two businesses, the second with a special-business annex.</summary>
        public VersionSession Egf { get; }

        /// <summary>The ESt 2025 session: two businesses.</summary>
        public VersionSession Est { get; }

        public SampleHost()
        {
            Egf = ModelSessionManager.OpenVersionSession(Mandant, 2019, CreateEgfModel());
            // The repository type differs per session, EGF getting the EGF repository and ESt the
            // LSt one, so the same page key can yield different settings.
            Egf.AddProvider(new ModelSettingsProvider(new DorrinexSettingConfigRepository()));
            Est = ModelSessionManager.OpenVersionSession(Mandant, 2025, CreateEstModel());
            Est.AddProvider(new ModelSettingsProvider(new Dorrinex.App.DravaZo.Steuern.LSt.DorrinexSettingConfigRepository()));
            // The store is static, and clearing it first keeps a second SampleHost from mixing
            // with rows left by an earlier one.
            Uebernahme.Anlagenbestand.Clear();
            // Keyed by ledger client. 20001 matches the EGF business Handel and 30002 the ESt
            // business Gastronomie, while 20002 and 30001 get no rows.
            Uebernahme.Anlagenbestand["20001"] = Anlagen("Zeile 10", "Zeile 14");
            Uebernahme.Anlagenbestand["30002"] = Anlagen("Kraftfahrzeuge", "Sammelposten 2025");
        }

        /// <summary>Asset rows as the fixed-asset accounting delivers them: a group row, then its assets.</summary>
        public static System.Collections.Generic.List<object[]> Anlagen(string gruppe1, string gruppe2) =>
            new System.Collections.Generic.List<object[]>
            {
                new object[] { 0m, gruppe1 },
                new object[] { 2m, "PKW", 30000m, 24000m, 0m, 1000m, 6000m, null, 17000m, "0320", "1" },
                new object[] { 2m, "LKW", 50000m, 40000m, 5000m, null, 10000m, 0m, 35000m, "0350", "2" },
                new object[] { 0m, gruppe2 },
                new object[] { 2m, "Drucker", 900m, 900m, 900m, null, 180m, null, 720m, "0490", "3" },
            };

        private static ModelRoot CreateEgfModel()
        {
            // The Editing state and the Ja value under the field key give the Elster settings page
            // something to show and change.
            var model = new ModelRoot(FormGroup.EGF) { EditState = ModelEditState.Editing };
            model.Add(new EnumField<AuswahlJaNein>(), BelegeNachreichenEGF).Value = AuswahlJaNein.Ja;
            var anlagen = model.Add(new ModelObjectList<E2019.EÜREineAnlage>(), "EÜREineAnlage");
            var euer = new FormInfo(FormNames.AnlageZurEuer, new FormCommand(1, "Anlage EÜR", "AusgabeNachEingabetyp",
                new FormInstanceIndexHint("EÜREineAnlage", 0, null), new FormInstanceIndexHint("AusgabeNachEingabetyp", 0, typeof(Eingabetyp))),
                typeof(E2019.EÜRAusgabeNachEingabetyp));
            // Command ids 1 to 4 tell the four forms apart. The two SE forms are typed to the SE
            // annex objects, and the two EÜR forms to the output-by-input-type object.
            var avEuer = new FormInfo(FormNames.AnlageAVEUR, new FormCommand(2, "Anlage AV zur EÜR", "AusgabeNachEingabetyp"), typeof(E2019.EÜRAusgabeNachEingabetyp));
            var se = new FormInfo(FormNames.AnlageSE, new FormCommand(3, "Anlage SE", "AnlageSE"), typeof(E2019.EÜREineAnlageAnlageSE));
            var avSe = new FormInfo(FormNames.AnlageAVSE, new FormCommand(4, "Anlage AV SE", "AnlageSE"), typeof(E2019.EÜREineAnlageAnlageAVSE));
            foreach (var form in new[] { euer, avEuer, se, avSe })
                model.Forms.AddFormInfo(form);

            // Handel gets an AV EÜR form below its EÜR form. Handwerk gets a new SE annex with an
            // SE form below its EÜR form.
            foreach (var (art, fibu) in new[] { ("Handel", "20001"), ("Handwerk", "20002") })
            {
                var anlage = anlagen.AddNew();
                anlage.ArtDesBetriebes.Value = art;
                anlage.FibuMandant.Value = fibu;
                // The list is indexed by the enum value of the official input type, and that
                // output object roots both the business form and the AV child.
                var amtlich = anlage.AusgabeNachEingabetyp[(int)Eingabetyp.EuerAmtlich];
                var instance = CreateFormInstance(euer, RootForm, amtlich, art);
                if (art == "Handel")
                    CreateFormInstance(avEuer, instance.Id, amtlich, "Anlage AV zur EÜR");
                else
                    CreateFormInstance(se, instance.Id, anlage.AnlageSE.AddNew(), "Werkstatt");
            }
            return model;
        }

        private static ModelRoot CreateEstModel()
        {
            // FormGroup EUER for the ESt model, which has no settings field and no form instances:
            // only two form infos and two businesses.
            var model = new ModelRoot(FormGroup.EUER) { EditState = ModelEditState.Editing };
            var anlagen = model.Add(new ModelObjectList<E2025.EÜREineAnlage>(), "EÜREineAnlage");
            model.Forms.AddFormInfo(new FormInfo((EStFormNames)Steuern2025FormNames.EinzelEAEÜR,
                new FormCommand((int)Steuern2025Commands.EinzelEAEÜR, "Einzelaufstellung EÜR", "AusgabeNachEingabetyp"), typeof(E2025.EÜRAusgabeNachEingabetyp)));
            model.Forms.AddFormInfo(new FormInfo((EStFormNames)Steuern2025FormNames.EAEÜR,
                new FormCommand((int)Steuern2025Commands.Avueb, "Anlage AVEÜR", "AusgabeNachEingabetyp"), typeof(E2025.EÜRAusgabeNachEingabetyp)));
            foreach (var (art, fibu) in new[] { ("Handel", "30001"), ("Gastronomie", "30002") })
            {
                var anlage = anlagen.AddNew();
                anlage.ArtDesBetriebes.Value = art;
                anlage.FibuMandant.Value = fibu;
            }
            return model;
        }

        /// <summary>
        /// Index hints are built from mainFormRoot. The caller then gets whatever instance the
        /// forms manager hands back through ref, which can differ from the one built here.
        /// </summary>
        public static FormInstanceInfo CreateFormInstance(FormInfo form, string parentId, ModelObject mainFormRoot, string name)
        {
            var instance = new FormInstanceInfo(name, form, parentId, ModelElementHelper.CreateIndexHints(mainFormRoot).ToArray());
            form.FormsManager.GetOrCreateFormInstance(ref instance);
            return instance;
        }

        /// <summary>Creates the control that the navigation attribute of a constructor names, and builds it up.</summary>
        public static ISupportControlNotification Navigate(string uri)
        {
            // Searches every type of the EGF configuration assembly. Single throws when no
            // constructor, or more than one, carries the URI, and Invoke(null) needs that
            // constructor to take no parameters.
            var constructor = typeof(DorrinexEGFFeatureConfiguration).Assembly.GetTypes()
                .SelectMany(t => t.GetConstructors())
                .Single(c => c.GetCustomAttribute<NavigationAttribute>()?.Uri == uri);
            var control = (ISupportControlNotification)constructor.Invoke(null);
            // The control is built up before it is returned, so it is ready before any event is
            // sent to it.
            control.BuildUp();
            return control;
        }

        /// <summary>Sends a C++ event to the control's subscription of the HandleCppEvent topic; returns the event's return value.</summary>
        public static string SendCppEvent(object control, string eventName, string jobLink, string eventData)
        {
            // GetMethods without flags returns public methods only, and Single requires exactly
            // one of them to subscribe to the topic.
            var handler = control.GetType().GetMethods()
                .Single(m => m.GetCustomAttribute<EventSubscriptionAttribute>()?.Topic == HandleCppEventTopic);
            var args = new CppEventArgs { EventName = eventName, URI = jobLink, EventData = eventData };
            // The handler is called with the control as sender. It answers by setting ReturnValue
            // on the same args object, which is read after the call.
            handler.Invoke(control, new[] { control, args });
            return args.ReturnValue;
        }

        /// <summary>Opens a page of the settings dialog as the dialog does: created by the product's factory, then read.</summary>
        public static ISettingsPropertyPage OpenSettingsPage(ISettingsPropertyPageFactory factory, string key, VersionSession session)
        {
            var page = factory.CreatePropertyPage(key);
            // For a key the factory has no page for, ReadValues is skipped and null is returned.
            page?.ReadValues(new ModelSettingsInfo(session.Id));
            return page;
        }

        /// <summary>Closes a settings page with OK: the page writes its values, then hears that they are saved.</summary>
        public static void SaveSettingsPage(ISettingsPropertyPage page, VersionSession session)
        {
            var info = new ModelSettingsInfo(session.Id);
            // WriteValues comes before SettingsSaved, as on OK in the dialog.
            page.WriteValues(info);
            page.SettingsSaved(info);
        }
    }
}
