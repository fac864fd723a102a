/*
 * Acts as a property-page control that keeps a ModelJobElsterData object in step with the host
 * through named events. HandleCppEvent receives event names on the UI thread and routes them by
 * name. Initialize and load events read the object from the event's XML text, and save events
 * write it back as XML into the event's ReturnValue. An initialize or load event must come before
 * any save, because saving reads _data, which only the initialize handler sets.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Dorrinex.DravaZo.ModelJobIntegration;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Framework.Base;
using DevExpress.XtraEditors;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Dorrinex.App.DravaZo.Steuern.EGF2020.ModelJobElster
{
    public class ModelJobElsterControlEGF2020 : XtraUserControl, ISupportControlNotification
    {
        private BasicJobInformation _jobInfo;
        private ModelJobElsterData _data;
        /// <summary>
        /// Navigation address that the constructor's Navigation attribute points to.
        /// </summary>
        internal const string Uri = "dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/ModelJobElsterControlEGF2020";

        #region Components Designer generated code

        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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

        #endregion

        #region Constructors

        [Navigation(Uri = ModelJobElsterControlEGF2020.Uri, PreferredView = ViewNames.PropertyPageView)]
        public ModelJobElsterControlEGF2020()
        {
            InitializeComponent();
        }

        #endregion

        #region public methods

        public void BuildUp()
        {
            ApplicationFactory.Application.GetCreationContext(string.Empty);
        }

        /// <summary>
        /// Always returns true, so this page never blocks its parent from closing, whatever the
        /// save mode.
        /// </summary>
        public bool CanClose(SaveMode parentSaveMode)
        {
            return true;
        }

        public void TearDown()
        {
        }

        #endregion

        /// <summary>
        /// Nos events à déclencher
        /// </summary>
        #region CppEvent

        [EventPublication("event://Dorrinex.Framework.Base/RaiseCppEvent", PublicationScope.WorkItem)]
        public event EventHandler<CppEventArgs> RaiseCppEvent;

        /// <summary>
        /// Copying the delegate to a local first means that a handler removed between the null
        /// check and the call cannot cause a call through null.
        /// </summary>
        private void OnRaiseCppEvent(object sender, CppEventArgs e)
        {
            EventHandler<CppEventArgs> raiseCppEvent = RaiseCppEvent;
            if (raiseCppEvent != null) raiseCppEvent(sender, e);
        }

        #endregion

        /// <summary>
        /// Nos events à gérer (notifications)
        /// </summary>
        #region HandleCppEvents

        [EventSubscription("event://Dorrinex.Framework.Base/HandleCppEvent", ThreadOption.UserInterface)]
        public void HandleCppEvent(object sender, CppEventArgs e)
        {
            // Event names not listed here are ignored. The initialize-page and load-current events
            // share one handler.
            switch (e.EventName)
            {
                case "job-event://Dorrinex.JobIntegration/OnInitializePropertyPage":
                    OnInitializeProperties(e); break;

                case "job-event://Dorrinex.JobIntegration/OnLoadCurrent":
                    OnInitializeProperties(e); break;

                case "job-event://Dorrinex.JobIntegration/OnSaveCurrent":
                    OnSaveProperties(e); break;

                case "job-event://Dorrinex.JobIntegration/OnKillActivePropertyPage":
                    OnKillActivePage(e); break;

                case "job-event://Dorrinex.JobIntegration/OnSetActivePropertyPage":
                    OnSetActivePage(e); break;
            }
        }

        private void OnSetActivePage(CppEventArgs cppEventArgs)
        {
        }

        private void OnKillActivePage(CppEventArgs cppEventArgs)
        {
        }

        /// <summary>
        /// _data must be non-null here, which needs an earlier initialize or load event; otherwise
        /// the first line throws.
        /// </summary>
        private void OnSaveProperties(CppEventArgs cppEventArgs)
        {
            // Fallart is overwritten on every save, whatever value was loaded.
            _data.Fallart = 1077;
            StringBuilder builder = new StringBuilder();
            // The writer sends its output into the StringBuilder. It is flushed and then disposed
            // before the builder is read, so the builder holds the complete document.
            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ModelJobElsterData));
                serializer.Serialize(writer, _data);
                writer.Flush();
            }
            cppEventArgs.ReturnValue = builder.ToString();
        }

        private void OnInitializeProperties(CppEventArgs cppEventArgs)
        {
            // Job information is rebuilt from the event URI on every initialize or load.
            _jobInfo = BasicJobInformation.CreateFromLink(cppEventArgs.URI);
            // When EventData is null or empty, _data keeps whatever an earlier call loaded.
            if (!string.IsNullOrEmpty(cppEventArgs.EventData))
            {
                using (StringReader reader = new StringReader(cppEventArgs.EventData))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ModelJobElsterData));
                    _data = (ModelJobElsterData)serializer.Deserialize(reader);
                }
            }
            // Ensures a save after an empty first load still has an object to serialize.
            if (_data == null)
            {
                _data = new ModelJobElsterData();
            }
        }

        #endregion
    }
}
