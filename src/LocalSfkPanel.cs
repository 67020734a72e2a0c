/*
 * Builds a softkey panel holding two immediate-action start buttons and four one-of-N selection
 * buttons, all created, configured and localized from resources by InitializeComponent, which the
 * constructor calls. The four selection buttons, at positions C to F, are also added to the
 * collection that ModeButtons exposes, and the two start buttons are exposed on their own.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.AppCommon;
using Keysight.SA.Data;

namespace Agilent.SA.Glacier
{
	public class LocalSfkPanel : AppCommon.SoftPanel
	{

		private   AppCommon.ImmediateActionButton _startGlacierA;
		/// <summary>
		/// Created at field init, so ModeButtons is never null. InitializeComponent adds the four
		/// selection buttons to it.
		/// </summary>
		private OneOfNButtonCollection _modes = new OneOfNButtonCollection();
		private   OneOfNSelectionButton _modeOnly;
		private   OneOfNSelectionButton _allMode;
		private   OneOfNSelectionButton _fewKeys;
		private   OneOfNSelectionButton _allKeys;
		private   AppCommon.ImmediateActionButton _startGlacierB;

		private Container components = null;

		public LocalSfkPanel()
		{
			InitializeComponent();
		}

		public ImmediateActionButton StartButtonA
		{
			get {
				return _startGlacierA;
			}
		}

		/// <summary>
		/// Sits at position B; StartButtonA sets no Position.
		/// </summary>
		public ImmediateActionButton StartButtonB
		{
			get {
				return _startGlacierB;
			}
		}

		public OneOfNButtonCollection ModeButtons
		{
			get {
				return _modes;
			}
		}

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

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocalSfkPanel));
            this._startGlacierA = new Agilent.SA.AppCommon.ImmediateActionButton();
            this._modeOnly = new Agilent.SA.AppCommon.OneOfNSelectionButton();
            this._allMode = new Agilent.SA.AppCommon.OneOfNSelectionButton();
            this._fewKeys = new Agilent.SA.AppCommon.OneOfNSelectionButton();
            this._allKeys = new Agilent.SA.AppCommon.OneOfNSelectionButton();
            this._startGlacierB = new Agilent.SA.AppCommon.ImmediateActionButton();
            this.SuspendLayout();
            // 
            // _startGlacierA
            // 
            this._startGlacierA.BoolEnabled = false;
            this._startGlacierA.BoolValue = false;
            this._startGlacierA.BranchContextInfo = null;
            this._startGlacierA.ButtonStyle = Agilent.SA.AppCommon.ImmediateActionStyle.PreviousBranch;
            this._startGlacierA.DataEnabled = false;
            this._startGlacierA.DataText = "DataText";
            this._startGlacierA.EnumEnabled = false;
            this._startGlacierA.EnumValue = null;
            this._startGlacierA.HelpContext = -1;
            this._startGlacierA.Hint = "";
            resources.ApplyResources(this._startGlacierA, "_startGlacierA");
            this._startGlacierA.KeyImage = null;
            this._startGlacierA.KeyState = Agilent.SA.AppCommon.SoftKeyStates.Unselected;
            this._startGlacierA.Name = "_startGlacierA";
            this._startGlacierA.RotarySelected = -1;
            this._startGlacierA.ScpiCommands = null;
            this._startGlacierA.ScpiQueries = null;
            this._startGlacierA.SelectedBooleanParameter = null;
            this._startGlacierA.SelectedDataParameter = null;
            this._startGlacierA.SelectedEnumParameter = null;
            this._startGlacierA.SelectedKeyState = false;
            this._startGlacierA.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._startGlacierA.UserEnabled = false;
            // 
            // _modeOnly
            // 
            this._modeOnly.BoolEnabled = false;
            this._modeOnly.BoolValue = false;
            this._modeOnly.BranchContextInfo = null;
            this._modeOnly.ButtonStyle = Agilent.SA.AppCommon.ImmediateActionStyle.PreviousMenu;
            this._modeOnly.DataEnabled = false;
            this._modeOnly.DataText = "DataText";
            this._modeOnly.EnumEnabled = false;
            this._modeOnly.EnumValue = null;
            this._modeOnly.HelpContext = -1;
            this._modeOnly.Hint = "";
            resources.ApplyResources(this._modeOnly, "_modeOnly");
            this._modeOnly.KeyImage = null;
            this._modeOnly.KeyState = Agilent.SA.AppCommon.SoftKeyStates.Unselected;
            this._modeOnly.Name = "_modeOnly";
            this._modeOnly.Position = Agilent.SA.AppCommon.SoftKeyPosition.C;
            this._modeOnly.RotarySelected = -1;
            this._modeOnly.ScpiCommands = null;
            this._modeOnly.ScpiQueries = null;
            this._modeOnly.SelectedBooleanParameter = null;
            this._modeOnly.SelectedDataParameter = null;
            this._modeOnly.SelectedEnumParameter = null;
            this._modeOnly.SelectedKeyState = false;
            this._modeOnly.SelectedStringParameter = null;
            this._modeOnly.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._modeOnly.UserEnabled = false;
            // 
            // _allMode
            // 
            this._allMode.BoolEnabled = false;
            this._allMode.BoolValue = false;
            this._allMode.BranchContextInfo = null;
            this._allMode.ButtonStyle = Agilent.SA.AppCommon.ImmediateActionStyle.PreviousMenu;
            this._allMode.DataEnabled = false;
            this._allMode.DataText = "DataText";
            this._allMode.EnumEnabled = false;
            this._allMode.EnumValue = null;
            this._allMode.HelpContext = -1;
            this._allMode.Hint = "";
            resources.ApplyResources(this._allMode, "_allMode");
            this._allMode.KeyImage = null;
            this._allMode.KeyState = Agilent.SA.AppCommon.SoftKeyStates.Unselected;
            this._allMode.Name = "_allMode";
            this._allMode.Position = Agilent.SA.AppCommon.SoftKeyPosition.D;
            this._allMode.RotarySelected = -1;
            this._allMode.ScpiCommands = null;
            this._allMode.ScpiQueries = null;
            this._allMode.SelectedBooleanParameter = null;
            this._allMode.SelectedDataParameter = null;
            this._allMode.SelectedEnumParameter = null;
            this._allMode.SelectedKeyState = false;
            this._allMode.SelectedStringParameter = null;
            this._allMode.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._allMode.UserEnabled = false;
            // 
            // _fewKeys
            // 
            this._fewKeys.BoolEnabled = false;
            this._fewKeys.BoolValue = false;
            this._fewKeys.BranchContextInfo = null;
            this._fewKeys.ButtonStyle = Agilent.SA.AppCommon.ImmediateActionStyle.PreviousMenu;
            this._fewKeys.DataEnabled = false;
            this._fewKeys.DataText = "DataText";
            this._fewKeys.EnumEnabled = false;
            this._fewKeys.EnumValue = null;
            this._fewKeys.HelpContext = -1;
            this._fewKeys.Hint = "";
            resources.ApplyResources(this._fewKeys, "_fewKeys");
            this._fewKeys.KeyImage = null;
            this._fewKeys.KeyState = Agilent.SA.AppCommon.SoftKeyStates.Unselected;
            this._fewKeys.Name = "_fewKeys";
            this._fewKeys.Position = Agilent.SA.AppCommon.SoftKeyPosition.E;
            this._fewKeys.RotarySelected = -1;
            this._fewKeys.ScpiCommands = null;
            this._fewKeys.ScpiQueries = null;
            this._fewKeys.SelectedBooleanParameter = null;
            this._fewKeys.SelectedDataParameter = null;
            this._fewKeys.SelectedEnumParameter = null;
            this._fewKeys.SelectedKeyState = false;
            this._fewKeys.SelectedStringParameter = null;
            this._fewKeys.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._fewKeys.UserEnabled = false;
            // 
            // _allKeys
            // 
            this._allKeys.BoolEnabled = false;
            this._allKeys.BoolValue = false;
            this._allKeys.BranchContextInfo = null;
            this._allKeys.DataEnabled = false;
            this._allKeys.DataText = "DataText";
            this._allKeys.EnumEnabled = false;
            this._allKeys.EnumValue = null;
            this._allKeys.HelpContext = -1;
            this._allKeys.Hint = "";
            resources.ApplyResources(this._allKeys, "_allKeys");
            this._allKeys.KeyImage = null;
            this._allKeys.KeyState = Agilent.SA.AppCommon.SoftKeyStates.Unselected;
            this._allKeys.Name = "_allKeys";
            this._allKeys.Position = Agilent.SA.AppCommon.SoftKeyPosition.F;
            this._allKeys.RotarySelected = -1;
            this._allKeys.ScpiCommands = null;
            this._allKeys.ScpiQueries = null;
            this._allKeys.SelectedBooleanParameter = null;
            this._allKeys.SelectedDataParameter = null;
            this._allKeys.SelectedEnumParameter = null;
            this._allKeys.SelectedKeyState = false;
            this._allKeys.SelectedStringParameter = null;
            this._allKeys.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._allKeys.UserEnabled = false;
            // 
            // _startGlacierB
            // 
            this._startGlacierB.BoolEnabled = false;
            this._startGlacierB.BoolValue = false;
            this._startGlacierB.BranchContextInfo = null;
            this._startGlacierB.ButtonStyle = Agilent.SA.AppCommon.ImmediateActionStyle.PreviousBranch;
            this._startGlacierB.DataEnabled = false;
            this._startGlacierB.DataText = "DataText";
            this._startGlacierB.EnumEnabled = false;
            this._startGlacierB.EnumValue = null;
            this._startGlacierB.HelpContext = -1;
            this._startGlacierB.Hint = "";
            resources.ApplyResources(this._startGlacierB, "_startGlacierB");
            this._startGlacierB.KeyImage = null;
            this._startGlacierB.KeyState = Agilent.SA.AppCommon.SoftKeyStates.Unselected;
            this._startGlacierB.Name = "_startGlacierB";
            this._startGlacierB.Position = Agilent.SA.AppCommon.SoftKeyPosition.B;
            this._startGlacierB.RotarySelected = -1;
            this._startGlacierB.ScpiCommands = null;
            this._startGlacierB.ScpiQueries = null;
            this._startGlacierB.SelectedBooleanParameter = null;
            this._startGlacierB.SelectedDataParameter = null;
            this._startGlacierB.SelectedEnumParameter = null;
            this._startGlacierB.SelectedKeyState = false;
            this._startGlacierB.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._startGlacierB.UserEnabled = false;
            // 
            // LocalSfkPanel
            // 
            this.Controls.Add(this._startGlacierB);
            this.Controls.Add(this._startGlacierA);
            this.Controls.Add(this._modeOnly);
            this.Controls.Add(this._allMode);
            this.Controls.Add(this._fewKeys);
            this.Controls.Add(this._allKeys);
            this._modes.Add(this._modeOnly);
            this._modes.Add(this._allMode);
            this._modes.Add(this._fewKeys);
            this._modes.Add(this._allKeys);
            this.Name = "LocalSfkPanel";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

		}
	}
}
