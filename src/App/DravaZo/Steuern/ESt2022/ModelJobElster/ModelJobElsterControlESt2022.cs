/*
 * Hosts a property page whose state is a single ModelJobElsterData, which it trades as XML with a
 * native host through event-broker events. HandleCppEvent routes the host's job events by name. An
 * initialize or load event parses the event's XML into _data. A save event writes _data back as an
 * XML string in the event's ReturnValue. Save depends on an earlier initialize or load having set
 * _data, and the page-activation events do nothing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Framework.Base;
using DevExpress.XtraEditors;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Dorrinex.App.DravaZo.Steuern.ESt2022.ModelJobElster
{
    public class ModelJobElsterControlESt2022 : XtraUserControl, ISupportControlNotification
    {
        private Dorrinex.DravaZo.ModelJobIntegration.BasicJobInformation _jobInfo;

        private ModelJobElsterData _data;
        internal const string Uri = "dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/ModelJobElsterControlESt2022";

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Ties this constructor to the Uri constant, with the property-page view as its preferred
        /// view.
        /// </summary>
        [NavigationAttribute(Uri = ModelJobElsterControlESt2022.Uri,
            PreferredView = ViewNames.PropertyPage)]
        public ModelJobElsterControlESt2022()
        {
            InitializeComponent();
        }

        public void BuildUp()
        {
            ApplicationFactory.Application.GetCreationContext("");
        }

        public bool CanClose(SaveMode parentSaveMode)
        {
            return true;
        }

        public void TearDown()
        {
        }

        [EventPublication("event://Dorrinex.Framework.Base/RaiseCppEvent", PublicationScope.WorkItem)]
        public event EventHandler<CppEventArgs> RaiseCppEvent;

        private void OnRaiseCppEvent(object sender, CppEventArgs e)
        {
            EventHandler<CppEventArgs> handler = RaiseCppEvent;
            // Copying the delegate to a local first means a subscriber that detaches between the
            // null check and the call cannot cause a null invocation.
            if (handler != null) handler(sender, e);
        }

        [EventSubscription("event://Dorrinex.Framework.Base/HandleCppEvent", ThreadOption.UserInterface)]
        public void HandleCppEvent(object sender, CppEventArgs e)
        {
            // Any event name not listed here is ignored, and initialize and load share one
            // handler.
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

        private void OnSetActivePage(CppEventArgs cppEventArgs)
        {
        }

        private void OnKillActivePage(CppEventArgs cppEventArgs)
        {
        }

        private void OnSaveProperties(CppEventArgs cppEventArgs)
        {
            // Fallart is overwritten with this fixed value on every save, whatever value was
            // loaded.
            _data.Fallart = 14018;
            StringBuilder sb = new StringBuilder();
            // The writer is disposed before sb is read, so all buffered output has reached the
            // string by then.
            using (XmlWriter xsw = XmlWriter.Create(sb))
            {
                XmlSerializer xs = new XmlSerializer(typeof(ModelJobElsterData));
                xs.Serialize(xsw, _data);
                xsw.Flush();
            }

            // The host receives the whole serialized document through ReturnValue.
            cppEventArgs.ReturnValue = sb.ToString();
        }

        private void OnInitializeProperties(CppEventArgs cppEventArgs)
        {
            _jobInfo = Dorrinex.DravaZo.ModelJobIntegration.BasicJobInformation.CreateFromLink(cppEventArgs.URI);
            // With empty event data, _data keeps whatever an earlier load left. A malformed XML
            // string makes Deserialize throw out of the event handler.
            if (!string.IsNullOrEmpty(cppEventArgs.EventData))
            {
                // The XML string is read as text, so the UTF-16 that the saved declaration names
                // does not matter.
                using (StringReader reader = new StringReader(cppEventArgs.EventData))
                {
                    XmlSerializer xs = new XmlSerializer(typeof (ModelJobElsterData));
                    _data = (ModelJobElsterData) xs.Deserialize(reader);
                }
            }
            // A new empty instance is created only when nothing was ever loaded, so a save after
            // any initialize or load never sees a null _data.
            if(_data == null)
                _data = new ModelJobElsterData();
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ModelJobElsterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ModelJobElsterControl";
            this.Size = new System.Drawing.Size(330, 178);
            this.ResumeLayout(false);
        }
    }
}
