/*
 * Soft-key panel with a single immediate-action button whose labels, layout and visibility are
 * loaded from the panel's resource file in InitializeComponent; LocalButton exposes it so the
 * owning view container can handle its click and enable or disable it.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.SA.AppCommon;

namespace Agilent.SA.Glacier
{
    public class RemoteSfkPanel : SoftPanel
    {
        ImmediateActionButton _localGlacier;

        private System.ComponentModel.Container components;

        public RemoteSfkPanel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Set by InitializeComponent, which the constructor runs first, so the button exists once
        /// construction returns.
        /// </summary>
        public ImmediateActionButton LocalButton { get { return _localGlacier; } }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteSfkPanel));
            this._localGlacier = new Agilent.SA.AppCommon.ImmediateActionButton();
            this.SuspendLayout();
            // 
            // _localGlacier
            // 
            this._localGlacier.AccessibleDescription = resources.GetString("_localGlacier.AccessibleDescription");
            this._localGlacier.AccessibleName = resources.GetString("_localGlacier.AccessibleName");
            this._localGlacier.Anchor = ((AnchorStyles)(resources.GetObject("_localGlacier.Anchor")));
            this._localGlacier.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_localGlacier.BackgroundImage")));
            this._localGlacier.BoolEnabled = false;
            this._localGlacier.BoolValue = false;
            this._localGlacier.ButtonStyle = Agilent.SA.AppCommon.ImmediateActionStyle.ShowLabel;
            this._localGlacier.DataEnabled = false;
            this._localGlacier.DataText = "DataText";
            this._localGlacier.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_localGlacier.Dock")));
            this._localGlacier.Enabled = ((bool)(resources.GetObject("_localGlacier.Enabled")));
            this._localGlacier.EnumEnabled = false;
            this._localGlacier.EnumValue = null;
            this._localGlacier.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_localGlacier.FlatStyle")));
            this._localGlacier.Font = ((System.Drawing.Font)(resources.GetObject("_localGlacier.Font")));
            this._localGlacier.HelpContext = -1;
            this._localGlacier.Hint = "";
            this._localGlacier.Image = ((System.Drawing.Image)(resources.GetObject("_localGlacier.Image")));
            this._localGlacier.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_localGlacier.ImageAlign")));
            this._localGlacier.ImageIndex = ((int)(resources.GetObject("_localGlacier.ImageIndex")));
            this._localGlacier.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_localGlacier.ImeMode")));
            this._localGlacier.KeyState = Agilent.SA.AppCommon.SoftKeyStates.MEnabled;
            this._localGlacier.LabelText1 = resources.GetString("_localGlacier.LabelText1");
            this._localGlacier.LabelText2 = resources.GetString("_localGlacier.LabelText2");
            this._localGlacier.LabelText3 = resources.GetString("_localGlacier.LabelText3");
            this._localGlacier.Location = ((System.Drawing.Point)(resources.GetObject("_localGlacier.Location")));
            this._localGlacier.Name = "_localGlacier";
            this._localGlacier.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_localGlacier.RightToLeft")));
            this._localGlacier.SelectedBooleanParameter = null;
            this._localGlacier.SelectedDataParameter = null;
            this._localGlacier.SelectedEnumParameter = null;
            this._localGlacier.SelectedKeyState = false;
            this._localGlacier.Size = ((System.Drawing.Size)(resources.GetObject("_localGlacier.Size")));
            this._localGlacier.SupplementalText = resources.GetString("_localGlacier.SupplementalText");
            this._localGlacier.SupplementalText2 = resources.GetString("_localGlacier.SupplementalText2");
            this._localGlacier.TabIndex = ((int)(resources.GetObject("_localGlacier.TabIndex")));
            this._localGlacier.Text = resources.GetString("_localGlacier.Text");
            this._localGlacier.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_localGlacier.TextAlign")));
            this._localGlacier.TextAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this._localGlacier.UserEnabled = false;
            this._localGlacier.Visible = ((bool)(resources.GetObject("_localGlacier.Visible")));
            // 
            // RemoteSfkPanel
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this._localGlacier);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "RemoteSfkPanel";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Title = resources.GetString("$this.Title");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
