/*
 * Helpers that fetch or create form instances in a model's form manager for a qualified model
 * object list, plus one that sets a field's active origin and read-only flag. Both
 * GetOrCreateSingleForm overloads reject a form whose command belongs to a different main form
 * root. Both fall back to the command caption when the instance name is empty. Both build index
 * hints from an element of the list and let GetOrCreateFormInstance fill in a FormInstanceInfo by
 * reference.
 */
using Dorrinex.ModelSystem.Core;
using Dorrinex.ModelSystem.Common.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorrinex.Steuern.EStUIConfiguration;
using Dorrinex.Steuern.Types;

namespace Dorrinex.App.DravaZo.Steuern.ESt2025
{
    class Functions
    {
        /// <summary>
        /// Gets the or create form instance.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="mainFormRoot">The main form root.</param>
        /// <param name="instanceName">Name of the instance.</param>
        /// <returns>System.Object.</returns>
        /// <exception cref="System.Exception"></exception>
        public static FormInstanceInfo? GetOrCreateSingleForm(Enum form, IQualifiedModelObjectList mainFormRoot, string? instanceName)
        {
            // Stays null when the form info is unknown or QualifierType has no values.
            FormInstanceInfo? result = null;
            var manager = mainFormRoot.RootObject.Forms;

            var formInfo = manager.GetFormInfoOrDefault(form);

            if (formInfo is not null)
            {
                // A form can only be instanced under the main form root its command names; any
                // other root throws.
                if (formInfo.Command.MainFormRoot != mainFormRoot.Id)
                {
                    throw new Exception(string.Format("Main form root {0}  is illegal for form {1} ",
                        mainFormRoot.InstanceName, form));
                }

                if (string.IsNullOrEmpty(instanceName))
                {
                    instanceName = formInfo.Command.Caption;
                }

                // An instance is fetched or created for every value of QualifierType, each using
                // the list element at that value for its index hints. Only the last one is
                // returned: for an enum with values 0 and 1, both instances are ensured and the
                // info for 1 is returned.
                var enumValues = Enum.GetValues(mainFormRoot.QualifierType);

                for (var index = 0; index < enumValues.Length; index++)
                {
                    var indexHintValue = Convert.ToInt32(enumValues.GetValue(index));
                    var indexHints = new List<FormInstanceIndexHint>(ModelElementHelper.CreateIndexHints(mainFormRoot[indexHintValue]));

                    // Instances from this overload hang under the root form of the current
                    // application instance, "RootForm_" plus ApplicationInstance.Id.
                    result = new FormInstanceInfo(instanceName, formInfo, "RootForm_" + ApplicationInstance.Id, indexHints.ToArray());
                    manager.GetOrCreateFormInstance(ref result);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the or create layer form instance.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="mainFormRoot">The main form root.</param>
        /// <param name="instanceInfoParent">The instance information parent.</param>
        /// <param name="instanceName">Name of the instance.</param>
        /// <exception cref="System.Exception"></exception>
        public static void GetOrCreateSingleForm(Enum form, IQualifiedModelObjectList mainFormRoot, FormInstanceInfo instanceInfoParent, string? instanceName, Eingabetyp eingabetyp)
        {
            var manager = mainFormRoot.RootObject.Forms;
            var formInfo = manager.GetFormInfoOrDefault(form);

            if (formInfo is not null)
            {
                if (formInfo.Command.MainFormRoot != mainFormRoot.Id)
                {
                    throw new Exception(string.Format("Main form root {0} is illegal for form {1} ", mainFormRoot.InstanceName, form));
                }

                if (string.IsNullOrEmpty(instanceName))
                {
                    instanceName = formInfo.Command.Caption;
                }

                // Only the list element at this Eingabetyp's integer value supplies the index
                // hints. The new instance is nested under instanceInfoParent rather than the root
                // form, and nothing is returned.
                var iEingabetyp = Convert.ToInt32(eingabetyp);
                var indexHints = new List<FormInstanceIndexHint>(ModelElementHelper.CreateIndexHints(mainFormRoot[iEingabetyp]));
                var result = new FormInstanceInfo(instanceName, formInfo, instanceInfoParent.Id, indexHints.ToArray());
                manager.GetOrCreateFormInstance(ref result);
            }
        }

        /// <summary>
        /// Sets the active origin first, then the field's ReadOnly flag.
        /// </summary>
        public static void SetzeHerkunftDatenfeld(ModelField field, Datenherkunft herkunft, bool readOnly)
        {
            field.SetActiveOrigin(herkunft);
            field.ReadOnly = readOnly;
        }
    }
}
