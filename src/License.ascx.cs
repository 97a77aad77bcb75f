/*
 * Shows the module's license data: the machine key, the authorised, expiration and verification
 * times, the edition status and the authorization service's return message. The data is reloaded
 * on every Page_Load, postbacks included. The activate button re-runs RemoteAuthentication and
 * redirects back to the License view so the new data is shown. The return button redirects to the
 * module's default URL.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NorteNor.Modules.License3;
using DotNetNuke.Entities.Modules;

namespace NorteNor.Modules.xBlog
{
    public partial class License : basePortalModule
    {
        ModuleController mdcontr = new ModuleController();
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs before postback event handlers, so the labels are filled even when a button
                // then redirects. Errors go to ProcessModuleLoadException.
                LoadValidation();

                
            }
            catch (Exception exc)
            {
                //Module failed to load
                ProcessModuleLoadException(exc);
            }
        }

        protected void lkbReturn_Click(object sender, EventArgs e)
        {
            // Passing false to Redirect does not end the response, so the rest of the page
            // lifecycle still runs.
            Response.Redirect(xUrl(), false);
        }

        protected void lbActive_Click(object sender, EventArgs e)
        {
            // Authenticates again before redirecting, so the reloaded License view reads the
            // updated authorization.
            RemoteAuthentication();
            Response.Redirect(xUrl("License"), false);
        }

        /// <summary>
        /// 获取License信息
        /// </summary>
        /// <returns></returns>
        private string LoadValidation()
        {
            txtMachineKey.Text = ViewMachineKey();
            AuthorizationEntity entity = ViewManagerAuthentication();
            lblBuyTimeShow.Text = entity.AuthorizedTime.ToString();
            lblExpirationTimeShow.Text = entity.ExpirationTime.ToString();
            lblVerificationTimeShow.Text = entity.VerificationTime.ToString();
            // The stored edition number is cast to VersionType before it is formatted.
            lblVersionStatusShow.Text = ViewVersionStatus((VersionType)entity.ModuleEdition);
            lblReturnMessageShow.Text = entity.ReturnMessage;

            return entity.ReturnMessage;
        }

        /// <summary>
        /// Expiration takes precedence over the edition, and any value other than Standard,
        /// Professional or Enterprise is shown as Trial. When the license is not expired and
        /// ExpirationDays is 10 or less, a countdown is appended; for example, 3 days adds "Your …
        /// will expire in 3 days."
        /// </summary>
        private string ViewVersionStatus(VersionType version)
        {
            string VersionInfo = string.Empty;
            if (IsExpiration)
            {
                VersionInfo = "<span class=\"Normal\" style=\"color:red\"> It is overdue for this module!</span>";
            }
            else if (version == VersionType.Standard)
            {
                VersionInfo = "<span class=\"SubHead\" style=\"color:green\">Standard </span><img border='0' alt='Standard' src='" + ModulePath + "Resource/Images/cog.gif' ></img>";
            }
            else if (version == VersionType.Professional)
            {
                VersionInfo = "<span class=\"SubHead\" style=\"color:#EFAC3E\">Professional </span><img border='0' alt='Professional' src='" + ModulePath + "Resource/Images/lightning.gif' ></img>";
            }
            else if (version == VersionType.Enterprise)
            {
                VersionInfo = "<span class=\"SubHead\" style=\"color:blue\">Enterprise <img border='0' alt='Enterprise' src='" + ModulePath + "Resource/Images/building.gif' ></img></span>";
            }
            else
            {
                VersionInfo = string.Format("<span class=\"Normal\" style=\"color:red\">Trial</span>");
            }
            //添加过期时间
            if (!IsExpiration && ExpirationDays <= 10)
            {
                var ver = EnumHelper.GetEnumTextVal((int)version, typeof(VersionType));
                VersionInfo += string.Format(" <br />  <span class=\"Normal\" style=\"color:red\">Your {0} will expire in {1} days.</span>", ver, ExpirationDays);
            }
            return VersionInfo;
        }


    }
}
