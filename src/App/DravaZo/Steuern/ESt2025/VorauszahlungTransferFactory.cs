/*
 * Shows FormVorauszahlung modally for the DataSet registered under a given Guid in the
 * application's named objects.
 */
using Dorrinex.App.Steuern.ESt.Global.Module;
using Dorrinex.ModelSystem.Runtime.Core;
using Dorrinex.Framework.Base;
using System.Data;
using System.Windows.Forms;
using System;
using Dorrinex.App.Steuern.ESt2025.App;

namespace Dorrinex.App.DravaZo.Steuern.ESt2025
{
    /// <summary>
    /// Class VorauszahlungTransferFactory.
    /// </summary>
    public class VorauszahlungTransferFactory
    {
        /// <summary>
        /// Transfers the vorauszahlungen.
        /// </summary>
        /// <param name="versionSession">The version session.</param>
        /// <param name="dataObjectId">The data object id.</param>
        public static void TransferVorauszahlungen(VersionSession versionSession, Guid dataObjectId, string letzterAbruf)
        {
            // as yields null when nothing is registered under the id or it is not a DataSet, and
            // that null is passed to the form.
            var dsData = ApplicationFactory.Application.GetNamedObject(dataObjectId) as DataSet;
            using Form form = new FormVorauszahlung(versionSession, dsData, letzterAbruf);
            // ShowDialog blocks until the dialog closes; the using declaration then disposes the
            // form.
            form.ShowInTaskbar = false;
            form.ShowDialog();
        }
    }
}
