/*
 * Shows a results view made of a read-only rich-text message area, a boot log text box docked at
 * the bottom and a front-panel picture. Each internal method may be called from another thread:
 * when InvokeRequired is true it queues itself onto the UI thread with BeginInvoke and returns at
 * once, so the change takes effect later. ShowBootlog clears and shows the log, LogBootMsg appends
 * to it and HideBootlog hides it. ShowStartMsg picks one of three messages from the measurement's
 * state, and in its default case the picture appears only if the log is hidden at that moment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agilent.SA.Application.Controls;
using Syncfusion.Windows.Forms.Tools;
using Agilent.SA.Application;
using System.IO;
using System.Runtime.InteropServices;

namespace Agilent.SA.Glacier {
	public class LocalView : ResultsView
	{
		#region Delegates
		/// <summary>
		/// Each delegate matches the signature of one marshaling method below, so that method can
		/// pass itself to BeginInvoke.
		/// </summary>
		private delegate void _ShowStartMsg();
		private delegate void _LogBootMsg(string msg);
		private delegate void _ShowBootlog();
		private delegate void _HideBootlog();
		private delegate void _ShowSelectModeMsg();
		#endregion

		/// <summary>
		/// Docked at the bottom and read-only; hidden by the constructor until ShowBootlog is
		/// called.
		/// </summary>
		private System.Windows.Forms.TextBox txtBootlog;

		private Container components = null;
		private RichTextBox rtbMessage;
		/// <summary>
		/// Hidden at start; only the default branch of ShowStartMsg can make it visible.
		/// </summary>
		private PictureBox picFrontPanel;

		/// <summary>
		/// Read by ShowStartMsg without a null check, so it must be set before that method runs.
		/// </summary>
		private LocalMeasurement _meas = null;

		public LocalView(LocalMeasurement theMeas)
		{
			InitializeComponent();
			// InitializeComponent leaves the log visible, so it is hidden here before any boot log
			// starts.
			txtBootlog.Visible = false;
			_meas = theMeas;
		}

		// Bring our window to the front
		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		#region Public Interface

		#region Exposed Properties

		internal void LogBootMsg(string msg)
		{
			// if this is being called from the Glacier thread, we need to pass control back to the main thread 
			if (InvokeRequired)
			{
				_LogBootMsg action = new _LogBootMsg(this.LogBootMsg);
				BeginInvoke(action, new object[] {msg});
				return;
			}
			// Each entry starts on a new line; for example msg "abc" appends CR LF then " >> abc",
			// so the first entry after ShowBootlog leaves the first line blank.
			txtBootlog.AppendText(String.Format("\r\n >> {0}", msg));

		}	// End LogBootMsg

		internal void HideBootlog()
		{
			// if this is being called from the Glacier thread, we need to pass control back to the main thread 
			if (InvokeRequired)
			{
				_HideBootlog action = new _HideBootlog(this.HideBootlog);
				BeginInvoke(action);
				return;
			}
			txtBootlog.Visible = false;
		}

		internal void ShowBootlog()
		{
			// if this is being called from the Glacier thread, we need to pass control back to the main thread 
			if (InvokeRequired)
			{
				_ShowBootlog action = new _ShowBootlog(this.ShowBootlog);
				BeginInvoke(action);
				return;
			}
			// Clearing first gives each boot run a fresh log. The picture is hidden because at the
			// designed size it spans y 104 to 488 while the log spans y 344 to 492, so the two
			// would overlap.
			txtBootlog.Text = "";
			txtBootlog.Visible = true;
			picFrontPanel.Visible = false;
		}

		internal void ShowStartMsg()
		{
			// if this is being called from the Glacier thread, we need to pass control back to the main thread 
			if (InvokeRequired)
			{
				_ShowStartMsg action = new _ShowStartMsg(this.ShowStartMsg);
				BeginInvoke(action);
				return;
			}

			// show the start message
			if (_meas.InstallIncomplete) {
				// show the installation incomplete message
				rtbMessage.Rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1041{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}}
{\colortbl ;\red255\green0\blue0;}
{\stylesheet{ Normal;}{\s1 heading 1;}{\s2 heading 2;}{\s3 heading 3;}}
{\*\generator Msftedit 5.41.21.2510;}\viewkind4\uc1\pard\keepn\s3\sb240\sa60\cf1\b\f0\fs32 WARNING!\par
\pard\cf0\b0\fs28 The recent installation or update of the Keysight 89600 VSA Software is not yet complete. To complete the installation so you can use this software, you must perform the following steps:\par
\par
\pard\fi-360\li720\tx720 1.\tab If you have already rebooted since performing the installation, go to step 3.\par
\pard\fi-360\li720 2.\tab Reboot the instrument.\par
3.\tab Logout.\par
4.\tab Login as a user who has administrative privileges.\par
5.\tab Wait until you have received confirmation that the installation is complete. This will come in the form of a message box that appears on the screen.\par
6.\tab Logout.\par
7.\tab Login again as the current user. The Keysight 89600 VSA Software will now be available for use.\par
}";
			} else if (!_meas.AllowGlacier) {
				// show message about wideband FPGA being required
				rtbMessage.Rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1041{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}{\f1\froman\fprq2\fcharset0 Times New Roman;}}
{\colortbl ;\red0\green0\blue255;}
{\*\generator Msftedit 5.41.21.2510;}\viewkind4\uc1\pard\f0\fs28\par
\pard\li720 A newer version of Keysight 89600 VSA Software is required to work with the current firmware in this instrument.  Please see \par
\pard\par
                   \cf1\ul http://www.keysight.example/find/89600_connectivity\cf0\ulnone\f0\fs28  \par
\pard\li720\par
for more information.\f1\fs24\par
}";
			} else {
				// show default message
				rtbMessage.Rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033\deflangfe1033{\fonttbl{\f0\fswiss\fprq2\fcharset0 Arial;}{\f1\froman\fprq2\fcharset2 Symbol;}}
{\stylesheet{ Normal;}{\s1 heading 1;}{\s2 heading 2;}{\s3 heading 3;}}
{\*\generator Msftedit 5.41.21.2510;}\viewkind4\uc1\pard\keepn\s3\sb240\sa60\b\f0\fs32 Important Notes:\par
\pard\fi-360\li720\tx720\b0\f1\fs28\'b7\tab\f0 The Keysight 89600 VSA Software is a Windows\'ae application. Operation with a mouse and keyboard installed is recommended.\par
\pard\fi-360\li720\f1\'b7\tab\f0 When the Keysight 89600 VSA Software is selected, access to the hardkeys and softkeys will be limited. For Hardkey/Softkey information, see the \i Keysight 89600 \ldblquote Measurement Hardware, Keysight MXA- MXA Embedded\rdblquote\i0  help topic.\par
\f1\'b7\tab\f0 For Keysight 89600 VSA Software with MXA information, see the \i Keysight 89600 \ldblquote Measurement Hardware, Keysight MXA \endash  About MXA with 89600-Series Software\rdblquote\i0  help topic.\par
\pard\par
Press the \b Start\b0  softkey to begin Keysight 89600 VSA operation.\par
\par
Press the \b Mode\b0  hardkey to switch to another application.\par
}";
				// Shows the picture only while the log is hidden, for example after HideBootlog
				// has run; the other two branches leave its visibility as it was.
				picFrontPanel.Visible = !txtBootlog.Visible;

				// Bring our window to the front when we ask user to select mode in glacier
				SetForegroundWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
			}	// End else default message
		}	// End ShowStartMsg

		internal void ShowSelectModeMsg()
		{
			// if this is being called from the Glacier thread, we need to pass control back to the main thread 
			if (InvokeRequired)
			{
				_ShowSelectModeMsg action = new _ShowSelectModeMsg(this.ShowSelectModeMsg);
				BeginInvoke(action);
				return;
			}

			// show the select a mode under front panel measurement soft key meas
			rtbMessage.Text = String.Format("\n\n{0}", "Select the desired mode using the appropriate softkey."); 
			// Replaces the rich text with plain text and hides the picture, so this message stands
			// alone whatever was shown before.
			picFrontPanel.Visible = false;
		}	// End ShowSelectModeMsg

		#endregion

		#endregion

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Loads the docking manager's saved layout between BeginInit and EndInit. Controls are
		/// added picture, message, log; WinForms docks from the last added, so the log takes the
		/// bottom strip first and the message fills the rest, while the picture, first in the
		/// collection, draws on top of the message.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LocalView));
			this.txtBootlog = new System.Windows.Forms.TextBox();
			this.rtbMessage = new System.Windows.Forms.RichTextBox();
			this.picFrontPanel = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._dockingManager)).BeginInit();
			this.SuspendLayout();
			// 
			// _dockingManager
			// 
			this._dockingManager.DockLayoutStream = ((System.IO.MemoryStream)(resources.GetObject("_dockingManager.DockLayoutStream")));
			// 
			// txtBootlog
			// 
			this.txtBootlog.BackColor = System.Drawing.SystemColors.Control;
			this.txtBootlog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.txtBootlog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtBootlog.Location = new System.Drawing.Point(0, 344);
			this.txtBootlog.Multiline = true;
			this.txtBootlog.Name = "txtBootlog";
			this.txtBootlog.ReadOnly = true;
			this.txtBootlog.Size = new System.Drawing.Size(664, 148);
			this.txtBootlog.TabIndex = 1;
			this.txtBootlog.Text = "";
			// 
			// rtbMessage
			// 
			this.rtbMessage.BackColor = System.Drawing.SystemColors.Control;
			this.rtbMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rtbMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbMessage.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rtbMessage.Location = new System.Drawing.Point(0, 0);
			this.rtbMessage.Name = "rtbMessage";
			this.rtbMessage.ReadOnly = true;
			this.rtbMessage.Size = new System.Drawing.Size(664, 344);
			this.rtbMessage.TabIndex = 2;
			this.rtbMessage.Text = "";
			// 
			// picFrontPanel
			// 
			this.picFrontPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.picFrontPanel.Image = ((System.Drawing.Image)(resources.GetObject("picFrontPanel.Image")));
			this.picFrontPanel.Location = new System.Drawing.Point(204, 104);
			this.picFrontPanel.Name = "picFrontPanel";
			this.picFrontPanel.Size = new System.Drawing.Size(456, 384);
			this.picFrontPanel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picFrontPanel.TabIndex = 3;
			this.picFrontPanel.TabStop = false;
			this.picFrontPanel.Visible = false;
			// 
			// LocalView
			// 
			this.Controls.Add(this.picFrontPanel);
			this.Controls.Add(this.rtbMessage);
			this.Controls.Add(this.txtBootlog);
			this.Name = "LocalView";
			this.Size = new System.Drawing.Size(664, 492);
			((System.ComponentModel.ISupportInitialize)(this._dockingManager)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
