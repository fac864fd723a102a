using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Practices.CompositeUI.EventBroker;

using Dorrinex.Framework.Base;
using Dorrinex.DravaZo.ModelJobIntegration;
using Dorrinex.DravaZo.ModelJobIntegration.ModelJobElster;

namespace Dorrinex.App.DravaZo.Steuern.ESt2016.ModelJobElster
{
	/// <summary>
	/// The view control is the property page of the job and receives the job
	/// events of the host.
	/// </summary>
	public class ModelJobElsterControlESt2016 : DevExpress.XtraEditors.XtraUserControl, ISupportControlNotification
	{
		private BasicJobInformation _jobInfo;

		private ModelJobElsterData _data;

		/// <summary>
		/// Must match the Navigation attribute below, which the navigation engine uses to find this
		/// control.
		/// </summary>
		internal const string Uri = "dorrinex-net://Dorrinex/Model/Extensions/JobIntegration/ModelJobElsterControlESt2016";

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Initializes a new instance of the <see cref="ModelJobElsterControlESt2016"/> class.
		/// </summary>
		[Navigation(Uri = Uri, PreferredView = ViewNames.Property)]
		public ModelJobElsterControlESt2016()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This control is called when the navigation engine creates the control. It is started
		/// exactly one time and then all events are sent straight to the control's event system
		/// until it is shut down.
		/// </summary>
		public void BuildUp()
		{
			ApplicationFactory.Application.GetCreationContext("");
		}

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// This method is called before the control is shut down. If the control returns false
		/// the shutdown procesure is canceled and the navigation engine passes on the
		/// information that the close process was canceled.
		/// </summary>
		/// <param name="parentSaveMode"></param>
		/// <returns></returns>
		public bool CanClose(SaveMode parentSaveMode)
		{
			// Never cancels closing; nothing is kept that needs saving here.
			return true;
		}

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// This method is sent to the control by the navigation engine before the control
		/// is removed from all parents. When this method is called the control can do
		/// closing operations.
		/// </summary>
		public void TearDown()
		{
		}

		/// <summary>
		/// The visual xml host sends this event for all events it raises. You can allocate this
		/// event and do not have to filter the events. The navigation engine takes care of that.
		/// </summary>
		[EventPublicationAttribute("event://Dorrinex.Framework.Base/RaiseCppEvent", PublicationScope.WorkItem)]
		public event EventHandler<CppEventArgs> RaiseCppEvent;

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// Sends a notification event for all events the host raises.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">The <see cref="Dorrinex.Framework.Base.CppEventArgs"/> instance containing the event data.</param>
		private void OnRaiseCppEvent(object sender, CppEventArgs e)
		{
			// Copying to a local keeps a handler that unsubscribes between the null check and the
			// call from causing a null call.
			EventHandler<CppEventArgs> handler = RaiseCppEvent;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// This event is sent by the notification system. All events of the host control are
		/// filtered and sent to the this event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">The <see cref="Dorrinex.Framework.Base.CppEventArgs"/> instance containing the event data.</param>
		[EventSubscriptionAttribute("event://Dorrinex.Framework.Base/HandleCppEvent", ThreadOption.UserInterface)]
		public void HandleCppEvent(object sender, CppEventArgs e)
		{
			// Unknown event names are ignored. Initialize and reload share one path, so both
			// replace the job info and reread the XML.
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

		/// <summary>
		/// This message is sent when the cpp host is about to save its data. We fetch the current
		/// data and serialize it into the message as a return value. The message is then
		/// sent back to the host, which persists the data wherever the host wants to.
		/// </summary>
		/// <param name="cppEventArgs"></param>
		private void OnSaveProperties(CppEventArgs cppEventArgs)
		{
			// Stamped on every save, so the stored XML always carries this case type whatever was
			// loaded. This relies on an initialize or load event having set _data first; before
			// that, _data is null here.
			_data.Fallart = 14018;

			var sb = new StringBuilder();
			// Writing into a StringBuilder produces a string whose XML declaration names UTF-16,
			// not the bytes the host may later store.
			using (var w = XmlWriter.Create(sb))
			{
				var serializer = new XmlSerializer(typeof(ModelJobElsterData));
				serializer.Serialize(w, _data);
				w.Flush();
			}
			cppEventArgs.ReturnValue = sb.ToString();
		}

		/// <summary>
		/// This method is called when the property page is initialized. The event
		/// contains the serialized data as its event data.
		/// </summary>
		/// <param name="cppEventArgs"></param>
		private void OnInitializeProperties(CppEventArgs cppEventArgs)
		{
			// First we get the currently selected job
			_jobInfo = BasicJobInformation.CreateFromLink(cppEventArgs.URI);

			// Then we get the xml (if any for now) and deserialize it.
			// If there is no xml we create a new empty class
			if (!String.IsNullOrEmpty(cppEventArgs.EventData))
			{
				// The XML string is read as text, so the UTF-16 that the saved declaration names
				// does not matter. Malformed XML makes Deserialize throw, and the exception escapes
				// this event handler.
				using (var textReader = new StringReader(cppEventArgs.EventData))
				{
					var serializer = new XmlSerializer(typeof(ModelJobElsterData));
					_data = (ModelJobElsterData)serializer.Deserialize(textReader);
				}
			}

			// With no XML, data from an earlier load on this control is kept, so a reload with
			// empty event data does not reset it. Only the first load without XML creates a new
			// object.
			if (_data == null)
			{
				_data = new ModelJobElsterData();
			}
		}

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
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

		#endregion
	}
}
