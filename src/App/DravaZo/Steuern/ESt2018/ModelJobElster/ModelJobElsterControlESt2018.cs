/*
 * Acts as a job property page that the host drives through named events, keeping job settings as
 * XML. Initialize and load events read the event's link into job information and deserialize its
 * XML into the shared `_data` object. Save events stamp a fixed case type onto that object and
 * return it as XML. A save therefore relies on an earlier initialize or load event having set
 * `_data`.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Dorrinex.DravaZo.ModelJobIntegration;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Framework.Base;
using DevExpress.XtraEditors;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Dorrinex.App.DravaZo.Steuern.ESt2018.ModelJobElster
{
    public class ModelJobElsterControlESt2018 : XtraUserControl, ISupportControlNotification
    {
        private BasicJobInformation _jobInfo;
        /// <summary>
        /// Holds the job settings between an initialize or load event and the next save.
        /// </summary>
        private ModelJobElsterData _data;

        /// <summary>
        /// The navigation attribute on the constructor registers the control under this address.
        /// </summary>
        internal const string Uri = "dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/ModelJobElsterControlESt2018";

        private IContainer components;

        [Navigation(Uri = ModelJobElsterControlESt2018.Uri, PreferredView = ViewNames.QualifiersView)]
        public ModelJobElsterControlESt2018()
        {
            InitializeComponent();
        }

        #region ISupportControlNotification Members

        public void BuildUp()
        {
            ApplicationFactory.Application.GetCreationContext("");
        }

        public bool CanClose(SaveMode parentSaveMode)
        {
            // Closing is never blocked, whatever save mode the parent uses.
            return true;
        }

        public void TearDown()
        {
        }

        #endregion

        [EventPublication("event://Dorrinex.Framework.Base/RaiseCppEvent", PublicationScope.WorkItem)]
        public event EventHandler<CppEventArgs> RaiseCppEvent;

        private void OnRaiseCppEvent(object sender, CppEventArgs e)
        {
            var raiseCppEvent = RaiseCppEvent;
            if (raiseCppEvent != null) raiseCppEvent(sender, e);
        }

        /// <summary>
        /// Because of the thread option, the handler runs on the UI thread.
        /// </summary>
        [EventSubscription("event://Dorrinex.Framework.Base/HandleCppEvent", ThreadOption.UserInterface)]
        public void HandleCppEvent(object sender, CppEventArgs e)
        {
            // Event names not listed here are ignored, and the set-active and kill-active handlers
            // do nothing.
            switch (e.EventName)
            {
                case "job-event://Dorrinex.JobIntegration/OnInitializePropertyPage":
                    OnInitializeProperties(e);
                    break;
                case "job-event://Dorrinex.JobIntegration/OnLoadCurrent":
                    OnInitializeProperties(e);
                    break;
                case "job-event://Dorrinex.JobIntegration/OnSaveCurrent":
                    OnSaveProperties(e);
                    break;
                case "job-event://Dorrinex.JobIntegration/OnKillActivePropertyPage":
                    OnKillActivePage(e);
                    break;
                case "job-event://Dorrinex.JobIntegration/OnSetActivePropertyPage":
                    OnSetActivePage(e);
                    break;
            }
        }

        private void OnSetActivePage(CppEventArgs cppEventArgs)
        {
        }

        private void OnKillActivePage(CppEventArgs cppEventArgs)
        {
        }

        private void OnSaveProperties(CppEventArgs cppEventArgs)
        {
            // Overwrites any case type that came in with the loaded XML, so every save carries
            // 14018.
            _data.Fallart = 14018;

            var sb = new StringBuilder();
            // With a StringBuilder target, the XML declaration names utf-16 as the encoding,
            // matching the .NET string handed back.
            using (var xw = XmlWriter.Create(sb))
            {
                var xs = new XmlSerializer(typeof(ModelJobElsterData));
                xs.Serialize(xw, _data);
                xw.Flush();
            }
            // The host reads the serialized settings from ReturnValue.
            cppEventArgs.ReturnValue = sb.ToString();
        }

        private void OnInitializeProperties(CppEventArgs cppEventArgs)
        {
            //Retrieve basic job information
            _jobInfo = BasicJobInformation.CreateFromLink(cppEventArgs.URI);

            //Retrieve job control data
            if (!string.IsNullOrEmpty(cppEventArgs.EventData))
            {
                using (var input = new StringReader(cppEventArgs.EventData))
                {
                    var xs = new XmlSerializer(typeof(ModelJobElsterData));
                    _data = (ModelJobElsterData)xs.Deserialize(input);
                }
            }

            // When EventData is null or empty, `_data` keeps the object from an earlier event, or
            // gets a default one on the first call.
            if (ReferenceEquals(_data, null))
                _data = new ModelJobElsterData();
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only the layout (a 330 by 178 size with font scaling) and adds no child controls.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "ModelJobElsterControl";
            Size = new Size(330, 178);
            ResumeLayout(false);
        }
    }
}
