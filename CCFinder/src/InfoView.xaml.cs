using System;
using System.Windows;
using AbSettingsKeeper;

namespace CCFinder
{
    /// <summary>
    /// About the program, with the licence symbols explained; for one picture, also its web link.
    /// </summary>
    public partial class InfoView : Window
    {
        private ImageModel m_model;

        public InfoView()
        {
            InitializeComponent();
            Title = C.S.ApplicationTitle;
            m_title.Text = C.S.ApplicationTitle;
            cc.Text = "CC: Creative Commons";
            cc_0.Text = "0: " + C.L.NoRights;
            cc_pd.Text = "PD: " + C.L.AllRights;
            cc_by.Text = "BY: " + C.L.AttributionNeeded;
            cc_nc.Text = "NC: " + C.L.NonCommercial;
            cc_nd.Text = "ND: " + C.L.NonDerivative;
            cc_sa.Text = "SA: " + C.L.ShareAlike;
        }

        public InfoView(ImageModel model) : this()
        {
            m_model = model;
            html_link.Text = model.Photo.WebUrl;
        }

        private void html_link_Click(object sender, EventArgs e)
        {
            Uri webUri;
            if (Uri.TryCreate(m_model.Photo.WebUrl, UriKind.Absolute, out webUri)
                && (webUri.Scheme == Uri.UriSchemeHttp || webUri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(webUri.AbsoluteUri);
            }
            else
            {
                G.log("Website link not opened, unsupported address");
            }
        }
    }
}
