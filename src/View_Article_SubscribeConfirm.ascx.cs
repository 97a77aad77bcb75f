/*
 * Confirms an email subscription from a link that carries an encrypted subscription ID.
 * SubscribeID decrypts the query value with a key made from a fixed prefix and the host GUID. On
 * the first request, LoadBind uses that ID to switch a pending subscription to active or to
 * explain why it cannot. The skin stylesheet is bound on every request, postbacks included.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Services.Localization;
using System.Web;
using DotNetNuke.Common;

namespace NorteNor.Modules.xBlog
{
    public partial class View_Article_SubscribeConfirm : basePortalModule
    {
        #region Property
        public int SubscribeID
        {
            get
            {
                // The decrypted ID is cached in _SubscribeID, and while that is still 0, every
                // read tries the decryption again.
                if (_SubscribeID <= 0)
                {
                    try
                    {
                        var hashInfo = CryptionHelper.DecryptString1(WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, "SubscribeID", "", true),"SUBSCRIBE_KEY_PLACEHOLDER" + DotNetNuke.Entities.Host.Host.GUID);
                        if (!string.IsNullOrEmpty(hashInfo))
                        {
                            // TryParse writes 0 on failure, so a decrypted value that is not a
                            // number leaves the ID at 0, as a caught decryption error does.
                            if (int.TryParse(hashInfo, out _SubscribeID)) { }
                        }
                    }catch{}
                }
                return _SubscribeID;
            }
        }
        #endregion

        #region Events
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    LoadBind();
                }
                //load skin css styles
                if (!string.IsNullOrEmpty(Settings_SkinName))
                {
                    var uiKey = string.Format("{0}_Theme", Settings_SkinName);
                    var uiFile = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                    BindStyleFile(uiKey, uiFile);
                }

            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region Bind
        public void LoadBind()
        {
            // Both return links go to the current page's plain URL, whatever the outcome.
            cmdCancel.NavigateUrl = cmdCancel2.NavigateUrl = Globals.NavigateURL();
            if (SubscribeID > 0)
            {
                var _Entity = NorteNor_xBlog_Subscription.FindByKeyForEdit(SubscribeID);
                if (_Entity != null && _Entity.ID > 0)
                {
                    // Only status 2 is confirmed: it becomes 1, and the audit fields record who
                    // made the change, when and from where. Any other status leaves the record
                    // unchanged and shows its email.
                    if (_Entity.Status == 2)
                    {
                        _Entity.Status = 1;
                        _Entity.LastIP = WebHelper.UserHost;
                        _Entity.LastTime = xUserTime.UtcTime();
                        _Entity.LastUser = UserId;

                        _Entity.Update();
                        liSubscribeConfirmOK.Text = ViewResourceText("liSubscribeConfirmOK", "You have subscribed to our newsletter now and will receive an email notification when a new post is made. ");
                        panShowSubscribeOK.Visible = true;
                    }
                    else
                    {
                        liSubscribeConfirm.Text = string.Format(ViewResourceText("liSubscribeConfirmNO", "Your email address {0} is not in pending status! "),_Entity.SubscriptionEmail);
                        panShowSubscribe.Visible = true;
                    }

                }
                else
                {
                    // Reached when no record matches the ID; it shows the same text as an
                    // unreadable link.
                    liSubscribeConfirm.Text = ViewResourceText("liSubscribeConfirmERROR", "Please confirm if the subscription link is already activated or  incorrect.");
                    panShowSubscribe.Visible = true;
                }
            }
            else
            {
                liSubscribeConfirm.Text = ViewResourceText("liSubscribeConfirmERROR", "Please confirm if the subscription link is already activated or  incorrect.");
                panShowSubscribe.Visible = true;
            }
        }
        #endregion

        /// <summary>
        /// 0 means the ID has not been resolved yet; SubscribeID fills it in.
        /// </summary>
        int _SubscribeID = 0;
    }
}
