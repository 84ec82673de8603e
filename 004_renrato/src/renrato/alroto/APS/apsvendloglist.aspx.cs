/*
 * Code-behind for a list page with no state of its own. Every request runs the base Page_Load, and
 * only the initial request, not a postback, loads the "PS" language tags.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace renrato.alroto.APS
{
    public class apsvendloglist : renrato.Components.common.NoFlowPage
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load();
            if (!IsPostBack)
            {
                base.LoadLanguageTags("PS");
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
