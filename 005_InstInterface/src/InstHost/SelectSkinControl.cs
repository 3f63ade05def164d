/*
 * Shows two skin pictures side by side in random order with one preselected at random, lets the
 * user keep exactly one checked, and reports that pick and the preselection to an update server.
 * SetRandomPics fills pictures, captions and checks and sets the shared flags, the check handler
 * records the pick, and SkinSelectedOperations reads both through DefaultSelect and UserSelect.
 * _isReverse maps screen position to skin name, so both setters must apply it the same way.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;

using InstHost.Properties;
using InstInterface;

namespace InstHost
{
    public partial class SelectSkinControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// True when the left box chkSkin1 shows Skin2 and the right box shows Skin1.
        /// </summary>
        private bool _isReverse;
        /// <summary>
        /// Preselected skin stored as a bool: false means Skin1, true means Skin2; _oldUserSelect
        /// uses the same encoding.
        /// </summary>
        private bool _oldDefaultSelect;

        public string DefaultSelect
        {
            get 
            {
                if (!_oldDefaultSelect)
                {
                    return "Skin1";
                }
                else
                {
                    return "Skin2";
                }
            }
        }

        public string UserSelect
        {
            get 
            {
                if (!_oldUserSelect)
                {
                    return "Skin1";
                }
                else
                {
                    return "Skin2";
                }
            }
        }

        private bool _oldUserSelect;
        /// <summary>
        /// Set while code changes Checked itself, so the handler ignores the CheckedChanged events
        /// that this raises.
        /// </summary>
        private bool _selectFlag;

        public SelectSkinControl()
        {
            InitializeComponent();
            chkSkin1.CheckedChanged += new EventHandler(Selected_CheckedChanged);
            chkSkin2.CheckedChanged += new EventHandler(Selected_CheckedChanged);
        }

        /// <summary>
        /// Checks the sender and unchecks the other box, so exactly one stays checked, and clicking
        /// an already checked box checks it again. Example: with _isReverse true, checking chkSkin1
        /// (captioned Skin2) stores true, so UserSelect returns "Skin2".
        /// </summary>
        private void Selected_CheckedChanged(object sender, EventArgs e)
        {
            if (_selectFlag)
            {
                return;
            }
            _selectFlag = true;

            chkSkin1.Checked = sender == chkSkin1;
            chkSkin2.Checked = sender == chkSkin2;

            _oldUserSelect = _isReverse ? chkSkin1.Checked : chkSkin2.Checked;

            _selectFlag = false;
        }

        public void SetRandomPics()
        {
            _selectFlag = true;

            var rand = new Random(new Random().Next());
            _isReverse = rand.NextDouble() >= 0.5;
            _oldDefaultSelect = rand.NextDouble() >= 0.5;

            if (!_isReverse)
            {
                picSkin1.Image = Resources.Skin1Pic;
                picSkin2.Image = Resources.Skin2Pic;
                chkSkin1.Text = "Skin1";
                chkSkin2.Text = "Skin2";
                chkSkin1.Checked = !_oldDefaultSelect;
                chkSkin2.Checked = _oldDefaultSelect;
            }
            else
            {
                picSkin1.Image = Resources.Skin2Pic;
                picSkin2.Image = Resources.Skin1Pic;
                chkSkin1.Text = "Skin2";
                chkSkin2.Text = "Skin1";
                chkSkin1.Checked = _oldDefaultSelect;
                chkSkin2.Checked = !_oldDefaultSelect;
            }

            // The user's pick equals the default until a box is clicked.
            _oldUserSelect = _oldDefaultSelect;
            _selectFlag = false;
        }

        /// <summary>
        /// Sends both choices as query parameters in one GET with a 10-second timeout; any failure
        /// is logged and swallowed, so callers never see an exception.
        /// </summary>
        public void SkinSelectedOperations()
        {
            WebResponse myResponse = null;
            try
            {
                InstInterface.Logger.Write("Elküld÷m a sz÷veget a szervernek!");

                WebRequest request = WebRequest.Create(
                    "http://updates.example/apps/updates.php?beta=" + UserSelect + "&prod=" + DefaultSelect);
                request.Timeout = 10000;
                // Get the response.
                myResponse = request.GetResponse();

                if (myResponse != null)
                {
                    InstInterface.Logger.Write("Response Status: " + ((HttpWebResponse)myResponse).StatusDescription);
                    myResponse.Close();
                }
            }
            catch (Exception e)
            {
                Logger.WriteE("Update server E: " + e);
            }

        }

    }
}
