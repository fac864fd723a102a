using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Dorrinex.DravaZo.ModelJobIntegration;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;
using Dorrinex.Framework.Base;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Dorrinex.App.DravaZo.Steuern.EGF2021.ModelJobElster
{
    /// <summary>
    /// Steuerelement für den Modelljob für Elster (EGF 2021).
    /// </summary>
    public class ModelJobElsterControlEGF2021 : DevExpress.XtraEditors.XtraUserControl, ISupportControlNotification
    {
        private IContainer components = null;

        private BasicJobInformation _jobInfo = null;
        private ModelJobElsterData _data = null;

        /// <summary>
        /// URI as Connection String to automatically restore the control.
        /// Use inthe NavigationAttribute in the Class Constructor to specify the Control in Dorrinex's Control DB.
        /// E.g.: [Navigation(Uri = ModelJobElsterControl.Uri, PreferredView = ViewNames.InternalView)]
        /// </summary>
        internal const string Uri = "dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/ModelJobElsterControlEGF2021";

        #region Constructor
        /// <summary>
        /// The navigation attribute uses the Uri constant so the host can find and restore this
        /// control.
        /// </summary>
        [Navigation(Uri = ModelJobElsterControlEGF2021.Uri, PreferredView = ViewNames.InternalView)]
        public ModelJobElsterControlEGF2021()
        {
            InitializeComponent();
        }
        #endregion

        #region ISupportControlNotification Members

        public void BuildUp()
        {
            ApplicationFactory.Application.GetCreationContext("");
        }

        public bool CanClose(SaveMode parentSaveMode)
        {
            // Closing is never blocked, whatever the parent save mode.
            return true;
        }

        public void TearDown()
        {
        }
        #endregion Members

        #region CPP Event Logic

        /// <summary>
        /// Allows to raise a CPP event from within this Dorrinex control
        /// </summary>
        [EventPublication("event://Dorrinex.Framework.Base/RaiseCppEvent", PublicationScope.WorkItem)]
        public event EventHandler<CppEventArgs> RaiseCppEvent;
        private void OnRaiseCppEvent(object sender, CppEventArgs e)
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = RaiseCppEvent;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// This event handler method handles all incoming CPP events.
        /// </summary>
        [EventSubscription("event://Dorrinex.Framework.Base/HandleCppEvent", ThreadOption.UserInterface)]
        public void HandleCppEvent(object sender, CppEventArgs e)
        {
            // Events with any other name are ignored.
            switch (e.EventName)
            {
                // Initializing the page and loading the current job both rebuild the state from
                // the event data.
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

        /// <summary>
        /// Returns the current control data as a string
        /// </summary>
        private void OnSaveProperties(CppEventArgs cppEventArgs)
        {

            // Every save stamps 1077 as the case type, overwriting any value loaded from the host.
            // This relies on an initialize or load event having set _data first.
            _data.Fallart = 1077;

            var strwrt = new StringBuilder();

            using (var writer = XmlWriter.Create(strwrt))
            {
                var serializer = new XmlSerializer(typeof(ModelJobElsterData));
                serializer.Serialize(writer, _data);
                writer.Flush();
            }

            // The serialized XML goes back to the host as the event's return value. Changing
            // ModelJobElsterData changes this stored format.
            cppEventArgs.ReturnValue = strwrt.ToString();
        }

        /// <summary>
        /// Initializes the UI from the c# level with the underlying file data from CPP (EventData)
        /// </summary>
        /// <param name="cppEventArgs"></param>
        private void OnInitializeProperties(CppEventArgs cppEventArgs)
        {
            _jobInfo = BasicJobInformation.CreateFromLink(cppEventArgs.URI);

            // An empty or null payload skips deserialization rather than failing in the XML
            // reader.
            if (!string.IsNullOrEmpty(cppEventArgs.EventData))
            {
                using (var text = new StringReader(cppEventArgs.EventData))
                using (var reader = XmlReader.Create(text, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    var serializer = new XmlSerializer(typeof(ModelJobElsterData));
                    _data = (ModelJobElsterData)serializer.Deserialize(reader);
                }
            }

            // When the host sends no event data, any _data from an earlier load is kept. Defaults
            // are created only when nothing has been loaded yet.
            if (_data == null)
            {
                _data = new ModelJobElsterData();
            }
        }
        #endregion

        #region Dispose and InitializeComponents
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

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
        #endregion
    }
}
