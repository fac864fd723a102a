// Stand-ins for host modules that the parts call but that are not rebuilt: the partner import,
// the host's EGF settings page, the prepayment dialog and the fixed-asset transfer dialog.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Dorrinex.Framework.Base;
using Dorrinex.ModelSystem.Common.Core;
using Dorrinex.ModelSystem.Contracts.Core;
using Dorrinex.ModelSystem.Runtime.Core;

namespace Dorrinex.App.Global.GesellschafterImport
{
    public static class GesellschafterImportMain
    {
        /// <summary>Imports the partners of a client into its open session; writes the number of errors.</summary>
        public static void RunImport(string mandantNr, ref string result)
        {
            result = ModelSessionManager.OpenSessions(mandantNr).Any() ? "0" : "1";
        }
    }
}

namespace Dorrinex.App.Steuern.EGF.Global.Module
{
    /// <summary>The host's own EGF settings page: it names the page and the session it shows.</summary>
    public class EGF : UserControl, ISettingsPropertyPage
    {
        private readonly Label _label = new Label { AutoSize = true };

        public EGF(string propertyPageKey)
        {
            Name = propertyPageKey;
            Controls.Add(_label);
        }

        public object Control => this;

        public void ReadValues(IModelSettingsInfo settingsInfo)
        {
            var session = ModelSessionManager.GetVersionSessionById(settingsInfo.VersionSessionId);
            _label.Text = Name + ": " + session.ClientId + " " + session.ModelMetaData.Year;
        }

        public void WriteValues(IModelSettingsInfo settingsInfo) { }

        public void SettingsSaved(IModelSettingsInfo settingsInfo) { }
    }
}

namespace Dorrinex.App.Steuern.ESt.Global.Module
{
    /// <summary>The prepayment dialog: lists the retrieved prepayments and the last retrieval; OK or Esc close it.</summary>
    public class FormVorauszahlung : Form
    {
        public FormVorauszahlung(VersionSession versionSession, DataSet data, string letzterAbruf)
        {
            Text = "Vorauszahlungen " + versionSession.ClientId + " " + versionSession.ModelMetaData.Year;
            Width = 520;
            Height = 320;
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = data?.Tables.Count > 0 ? data.Tables[0] : null };
            var label = new Label { Dock = DockStyle.Top, Name = "letzterAbruf", Text = "Letzter Abruf: " + letzterAbruf };
            var ok = new Button { Dock = DockStyle.Bottom, Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Width = 0, Height = 0, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { grid, label, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}

namespace Common.App.Steuern.UebernahmeANL
{
    /// <summary>
    /// The fixed-asset transfer dialog, not rebuilt: it picks the first business whose asset
    /// client has rows in the asset store and copies those rows into the transfer's asset table.
    /// </summary>
    public class Uebernahme
    {
        /// <summary>The host's asset rows per asset client, in the columns of the AVEURTable.</summary>
        public static Dictionary<string, List<object[]>> Anlagenbestand { get; } = new Dictionary<string, List<object[]>>();

        public void ANLUebernahme(string clientId, string guid, ref string info, string year)
        {
            var dataSet = (DataSet)ApplicationFactory.Application.GetNamedObject(new Guid(guid));
            var selected = dataSet.Tables["ZuordnungsTable"].Rows.Cast<DataRow>()
                .FirstOrDefault(r => Anlagenbestand.ContainsKey(r["AnlMandant"] as string ?? ""));
            if (selected == null)
                return;
            selected["Selected"] = true;
            foreach (var values in Anlagenbestand[(string)selected["AnlMandant"]])
                dataSet.Tables["AVEURTable"].Rows.Add(values);
            info = "1";
        }
    }
}
