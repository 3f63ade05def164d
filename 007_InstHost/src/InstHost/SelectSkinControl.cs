/*
 * Shows Winter and Gray skin previews side by side and reports which skin the user picked.
 * SetRandomPics randomly assigns skins to columns and presets one, SkinSelectionChanged keeps the
 * two boxes acting as a pair and records the pick, and SkinSelectedOperations sends the preset and
 * picked names in a web request.
 */
using System;
using System.Windows.Forms;
using InstHost.Properties;
using System.Net;

namespace InstHost
{
    public partial class SelectSkinControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// trackSelectPic guards against re-entry; defaultPic true puts Winter in the left column;
        /// defaultSelect and trackSelect are true when Winter is preset or picked.
        /// </summary>
        private bool defaultPic, trackSelectPic, defaultSelect, trackSelect = false;

        public string DefaultSelect
        {
            get { return defaultSelect ? "Winter" : "Gray"; }
        }
        public string UserSelect
        {
            get { return trackSelect ? "Winter" : "Gray"; }
        }

        public SelectSkinControl()
        {
            InitializeComponent();
            winterSkinCheck.CheckedChanged += new EventHandler(SkinSelectionChanged);
            graySkinCheck.CheckedChanged += new EventHandler(SkinSelectionChanged);
        }

        void SkinSelectionChanged(object sender, EventArgs e)
        {
            // Skips events raised by the Checked assignments below or in SetRandomPics.
            if (trackSelectPic)
              return;
            trackSelectPic = true;

            // Checks only the sender, so unchecking the checked box re-checks it and one box
            // always stays checked.
            winterSkinCheck.Checked = sender == winterSkinCheck;
            graySkinCheck.Checked = sender == graySkinCheck;

            // With defaultPic false the right box is captioned Winter, so checking it sets
            // trackSelect true and UserSelect returns Winter.
            trackSelect = defaultPic ? winterSkinCheck.Checked : graySkinCheck.Checked;
            trackSelectPic = false;
        }

        public void SetRandomPics()
        {
            trackSelectPic = true;
            // Seeds a second generator from a first; both flags are independent coin flips.
            Random rnd = new Random(new Random().Next());   // рандомим
            defaultPic = rnd.NextDouble() >= 0.5;
            defaultSelect = rnd.NextDouble() >= 0.5;
            if (defaultPic)
            {
                landingPic.Image = Resources.Winter;
                graySkinPic.Image = Resources.Gray;
                winterSkinCheck.Text = "Winter";
                graySkinCheck.Text = "Gray";
                winterSkinCheck.Checked = defaultSelect;
                graySkinCheck.Checked = !defaultSelect;
            }
            else
            {
                landingPic.Image = Resources.Gray;
                graySkinPic.Image = Resources.Winter;
                winterSkinCheck.Text = "Gray";
                graySkinCheck.Text = "Winter";
                winterSkinCheck.Checked = !defaultSelect;
                graySkinCheck.Checked = defaultSelect;
            }

            trackSelect = defaultSelect;
            trackSelectPic = false;
        }

        public void SkinSelectedOperations()
        {
            try
            {
                InstInterface.Logger.Write(LocalString.asdZx09QWEcxQ09587);
                WebResponse r = null;
                // The request has a 10 second timeout, and any failure, including a timeout, is
                // only logged.
                string url = LocalString.asdZx01AQVCcxgAE74zZx1 + UserSelect + LocalString.asdZx01AQVCcxgAE74zZx2 + DefaultSelect;
                WebRequest req = WebRequest.Create(url);
                req.Timeout = 10000;
                r = req.GetResponse();
                if (r != null)
                {
                    InstInterface.Logger.Write(LocalString.asdzxPP098998anm + ((HttpWebResponse)r).StatusDescription);
                    r.Close();
                }
            }
            catch (Exception ex)
            {
                InstInterface.Logger.WriteE(LocalString.asdzxPP098990xcv + ex); 
            }
        }
    }
}
