/*
 * This control acts as a job property page that the host drives through named events on the event
 * broker. Initialize and load events read the job link and turn the event's XML payload into a
 * ModelJobElsterData. Save events stamp the case type on that object and send it back as XML.
 * OnSaveProperties depends on an earlier initialize or load event having set _data.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Dorrinex.DravaZo.ModelJobIntegration;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Framework.Base;
using DevExpress.XtraEditors;
using Microsoft.Practices.CompositeUI.EventBroker;
using ModelJobElsterData = Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster.ModelJobElsterData;

namespace Dorrinex.App.DravaZo.Steuern.EGF2016.ModelJobElster
{
    public class ModelJobElsterControlEGF2016 : XtraUserControl, ISupportControlNotification
    {
        BasicJobInformation _jobInfo;
        /// <summary>
        /// Keeps the job data from one initialize or load event to the next save, and is not null
        /// once a load has run.
        /// </summary>
        ModelJobElsterData _data;
        /// <summary>
        /// The Navigation attribute on the constructor uses this address to register the control.
        /// </summary>
        internal const string Uri = "dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/ModelJobElsterControlEGF2016";
        private System.ComponentModel.IContainer components;

        [Navigation(Uri= ModelJobElsterControlEGF2016.Uri, PreferredView = ViewNames.Any)]
        public ModelJobElsterControlEGF2016()
        {
            InitializeComponent();
        }

        #region MCBIntegration
        public void BuildUp()
        {
            ApplicationFactory.Application.GetCreationContext("");
        }

        public bool CanClose(SaveMode parentSaveMode)
        {
            // Closing is allowed whatever save mode the parent passes in.
            return true;

        }

        public void TearDown()
        {
        }

        #endregion

        #region Eventhandling
        [EventPublication("event://Dorrinex.Framework.Base/RaiseCppEvent", PublicationScope.WorkItem)]
        public event EventHandler<CppEventArgs> RaiseCppEvent;
        private void OnRaiseCppEvent(object sender, CppEventArgs e)
        {
            RaiseCppEvent?.Invoke(sender, e);
        }

        [EventSubscription("event://Dorrinex.Framework.Base/HandleCppEvent", ThreadOption.UserInterface)]
        public void HandleCppEvent(object sender, CppEventArgs e)
        {
            // Event names not listed here are ignored. Initialize and load share one handler, so
            // each of them reloads the data.
            switch (e.EventName)
            {
                case "job-event://Dorrinex.JobIntegration/OnInitializePropertyPage":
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
        #endregion

        private void OnSetActivePage(CppEventArgs cppEventArgs)
        {

        }

        private void OnKillActivePage(CppEventArgs cppEventArgs)
        {

        }

        private void OnSaveProperties(CppEventArgs cppEventArgs)
        {
            // This overwrites any case type that came in with the loaded XML, so the saved output
            // always carries this value.
            _data.Fallart = 1077; //EGF2016
            StringBuilder sb = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(sb))
            {
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ModelJobElsterData));
                ser.Serialize(xmlWriter, _data);
                xmlWriter.Flush();
            }

            // The host receives the serialized XML through ReturnValue rather than through a
            // return from this method.
            cppEventArgs.ReturnValue = sb.ToString();
        }

        private void OnInitializeProperties(CppEventArgs cppEventArgs)
        {
            _jobInfo = BasicJobInformation.CreateFromLink(cppEventArgs.URI);
            // When the payload is null or empty, deserialization is skipped and _data keeps its
            // value from an earlier load.
            if (!string.IsNullOrEmpty(cppEventArgs.EventData))
            {
                using (StringReader wrapperReader = new StringReader(cppEventArgs.EventData))
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ModelJobElsterData));
                    _data = (ModelJobElsterData)ser.Deserialize(wrapperReader);
                }
            }

            // Falls back to an empty object when nothing was loaded before, so a later save has
            // data to stamp and serialize.
            if (_data == null)
                _data = new ModelJobElsterData();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only sets the layout of the control itself and adds no child controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ModelJobElsterControl";
            this.Size = new System.Drawing.Size(330, 178);
            this.ResumeLayout(false);
        }
    }
}
