/*
 * Renders a form for subscribing to new-post emails and handles subscribing and unsubscribing for
 * the blog module whose ID is held in Settings_ModuleID. On the first request Page_Load binds the
 * form, and on every request it adds the skin's stylesheet and, when enabled, the reCAPTCHA v3
 * script. The subscribe click verifies the token from the hidden field, clears any blacklist entry
 * for the email, then either reuses an existing row or inserts a new one before
 * SendMailAndRedirect mails a confirmation and redirects. Messages are loaded into the shared
 * mTips object, and Page_PreRender copies them into lblMessage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
namespace NorteNor.Modules.xBlog
{
    public class View_Subscription : basePortalModule, DotNetNuke.Entities.Modules.IActionable
    {

        #region 声明控件和变量

        protected Panel pNotsubscribed;
        /// <summary>
        /// Holds the reCAPTCHA token posted with the form; butSubscription_Click reads it from the
        /// request by the field's UniqueID.
        /// </summary>
        protected HiddenField hfGoogleRecaptchaResponse;
        protected TextBox txtUserName;
        protected TextBox txtUserEmail;

        /// <summary>
        /// ViewConfirm sets this panel's visibility, its text and the checkbox markup from skin
        /// settings.
        /// </summary>
        protected Panel pConfirmDIV;
        protected Literal liConfirmCheckBox;
        protected Literal liConfirmText;

        protected Button butNoLoginSubscription;

        protected Panel pSubscribed;
        protected Button butUnsubscribe;

        protected Literal liContent;
        protected Label lblMessage;

        //全局变量
        MessageTips mTips = new MessageTips("Subscription");

        #endregion

        #region 事件和方法

        /// <summary>
        /// Bind the Item Data.
        /// </summary>
        private void BindDataItem()
        {
            // Both panels start hidden, and every branch below then shows only the not-subscribed
            // panel.
            pNotsubscribed.Visible = pSubscribed.Visible = false;
            if (UserId > 0)
            {
                DotNetNuke.Entities.Users.UserInfo uInfo = this.UserInfo;

                QueryParam Param = new QueryParam();
                // All three conditions must match: the configured blog module, the signed-in
                // user's ID and that user's current email, so a row saved under a different email
                // is not found here.
                Param.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
                Param.Where.Add(new SearchParam("SubscriptionUserID", uInfo.UserID, SearchType.Equal));
                Param.Where.Add(new SearchParam("SubscriptionEmail", uInfo.Email, SearchType.Equal));
                Int32 totalRecords = 0;
                var item = NorteNor_xBlog_Subscription.FindItem(Param, out totalRecords);
                if (item != null && item.ID > 0)
                {
                    // Status 1 is what new rows get when no email confirmation is required. For
                    // such a user the subscribe button is disabled and given the "disable" class,
                    // while a pending row (status 2) leaves the button usable so the confirmation
                    // can be sent again.
                    if (item.Status == 1)
                    {
                        butNoLoginSubscription.Enabled = false;
                        butNoLoginSubscription.CssClass = "disable";
                    }

                }
                pNotsubscribed.Visible = true;
                ViewConfirm();
            }
            else
            {
                pNotsubscribed.Visible = true;
                ViewConfirm();
            }
        }

        /// <summary>
        /// Bind the Confirm
        /// </summary>
        public void ViewConfirm()
        {
            // Each skin setting falls back to the default given as its second argument: box
            // hidden, empty text, empty error message and checkbox ticked.
            var view = new TemplateFormat(this);
            pConfirmDIV.Visible = view.ViewSkinSettingT("ConfirmBox", false);
            liConfirmText.Text = view.ViewSkinSettingT("ConfirmBoxHTML", "");
            string required = view.ViewSkinSettingT("ConfirmBoxRequired", "");
            string isChecked = view.ViewSkinSettingT("ConfirmBoxValue", true) ? " checked=\"checked\"" : "";
            // The ModuleId suffix keeps the checkbox id and name distinct when several instances
            // of the module sit on one page; the class and data-errormessage attributes carry the
            // client-side required rule and its message.
            liConfirmCheckBox.Text = string.Format("<input id=\"cb_confirm_{0}\" name=\"cb_confirm_{0}\" type=\"checkbox\" class=\"validate[required]\" data-errormessage=\"{1}\" {2} />", ModuleId, required, isChecked);

        }

        /// <summary>
        /// Page PreRender.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // PreRender runs after the click handlers, so a message loaded during this request's
            // event handling is already available here; an empty result hides the label.
            lblMessage.Text = mTips.Post(this);
            if (!string.IsNullOrEmpty(lblMessage.Text)) lblMessage.Visible = true;
            else lblMessage.Visible = false;
        }

        /// <summary>
        /// Page load method.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //加载模块皮肤，绑定数据
                //判断皮肤是否存在，是否成功调用皮肤
                if (ModuleId != Settings_ModuleID && Settings_ModuleID != 0)
                {
                    if (!string.IsNullOrEmpty(Settings_SkinName))
                    {
                        // Binding only on the first request lets postbacks keep the control state
                        // the browser sent.
                        if (!IsPostBack)
                        {
                            BindDataItem();

                        }


                        //加载当前皮肤的样式
                        string cssKey = string.Format("{0}_Theme", Settings_SkinName);
                        // With ModulePath "/DesktopModules/xBlog/" and skin "Default", this gives
                        // "/DesktopModules/xBlog/Skins/Default/Theme/Style.css", registered under
                        // the key "Default_Theme".
                        string cssPath = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                        BindStyleFile(cssKey, cssPath);


						if (this.ViewSettingT("xBlog_Recaptcha_v3_Enable", false))
						{
							BindJavaScriptFile("google.recaptcha", this.ViewSettingT<string>("xBlog_Recaptcha_v3_BaseAddress", "https://www.google.com/recaptcha") + "/api.js?render=" + this.ViewSettingT<string>("xBlog_Recaptcha_v3_SiteKey", "") + "&hl=" + this.language);
						}

                    }
                    else
                    {
                        // No skin is named, so a missing-template notice replaces the form.
                        liContent.Text = ViewNoTemplate();
                    }
                }
                else
                {
                    liContent.Text = ViewNoSettingBind("Effect_Settings");
                }

                // This runs on every path, including both unconfigured ones.
                LoadViewScript();
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }


        /// <summary>
        /// Subscription.
        /// </summary>
        protected void butSubscription_Click(object sender, EventArgs e)
        {
            try
            {
                string Message = string.Empty;
                // On failure, VerifyGoogleRecaptcha fills Message with the reason that the else
                // branch shows to the visitor.
                string Response = WebHelper.GetStringParam(Request, hfGoogleRecaptchaResponse.UniqueID, "", false);
                if (VerifyGoogleRecaptcha(Response, ref Message))
                {
                    string Email = WebHelper.GetStringParam(Request, txtUserEmail.UniqueID, string.Empty, true);
                    string Name = WebHelper.GetStringParam(Request, txtUserName.UniqueID, string.Empty, true);
                    // Only an empty email is rejected here; the name may be empty.
                    if (!string.IsNullOrEmpty(Email))
                    {
                        //Check the blacklist of existing.
                        if (NorteNor_xBlog_Subscription.isBlackList(Email, Settings_ModuleID))
                        {
                            // Move the user from the blacklist to the whitelist.
                            NorteNor_xBlog_Subscription.DeleteBlackList(Email, Settings_ModuleID);
                        }

                        //Subscription confirm email
                        var SubscribeConfirm = this.ViewSettingT("xBlog_SubscribeConfirm", false);
                        //initalize
                        var newSub = new NorteNor_xBlog_Subscription();
                        newSub.SubscriptionEmail = Email;
                        newSub.SubscriptionName = Name;
                        newSub.SubscriptionUserID = UserId;

                        //before saving, we check again if not exist in database... but only for email.
                        var theSub = NorteNor_xBlog_Subscription.FindWhiteItem(newSub.SubscriptionEmail, Settings_ModuleID);
                        // Matching is by email alone within the blog module, so signing up again
                        // with the same address never inserts a second row.
                        if (theSub != null && theSub.ID > 0)
                        {
                            // If already confirmed, Resend the confirmation email to his.
                            if (theSub.Status == 2)
                            {
                                //Resend the confirmation email to his.
                                newSub = theSub;
                                // SubscribeConfirm decides whether mail goes out, not the row
                                // alone: with confirmation switched off, a pending row gets no
                                // email and the visitor sees SubscribeSuccess.
                                SendMailAndRedirect(newSub, SubscribeConfirm);
                            }
                            else
                            {
                                //Show success message.
                                mTips.IsPostBack = true;
                                // An existing row that is not pending is left unchanged, and the
                                // success message is shown on this same response, with no
                                // redirect.
                                mTips.LoadMessage("SubscribeSuccess", EnumTips.Success, this, "");
                            }
                        }
                        else
                        {
                            // Save to database.
                            newSub.SubscriptionType = UserId > 0 ? 1 : 0;
                            // With confirmation on, a new row gets status 2 (pending) and a
                            // confirmation mail; with it off, the row gets status 1 at once.
                            // SubscriptionType records whether the subscriber was signed in (1) or
                            // anonymous (0).
                            newSub.Status = SubscribeConfirm ? 2 : 1;
                            newSub.ModuleId = Settings_ModuleID;
                            newSub.PortalId = PortalId;
                            newSub.LastIP = WebHelper.UserHost;
                            newSub.LastTime = xUserTime.UtcTime();
                            newSub.LastUser = UserId;
                            // Insert returns the new key; a non-positive value means nothing is
                            // sent and no message or redirect follows.
                            newSub.ID = newSub.Insert();

                            if (newSub.ID > 0)
                            {
                                SendMailAndRedirect(newSub, SubscribeConfirm);
                            }
                        }

                    }
                    else
                    {
                        //Show error message. Email is error.
                        mTips.IsPostBack = true;
                        // Reached when the posted email is empty.
                        mTips.LoadMessage("SubscribeError", EnumTips.Error, this, "");
                    }
                }
                else
                {
                    //if error show error message
                    mTips.IsPostBack = true;
                    // The reCAPTCHA failure reason is shown as it was returned.
                    mTips.Content = Message;
                    mTips.Put();
                }

            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }

        }



        /// <summary>
        /// SendMail And Redirect.
        /// </summary>
        public void SendMailAndRedirect(NorteNor_xBlog_Subscription Subscription, bool SubscribeConfirm)
        {
            //send subscription confirmation email
            if (SubscribeConfirm && Subscription.Status == 2)
            {
                // Mail is sent only when confirmation is required and the row is still pending;
                // the template named SubscribeConfirm supplies the email.
                var subscribeMail = new SubscribeNotificationEamil();
                subscribeMail.Template = new EmailTemplate("SubscribeConfirm", this);
                subscribeMail.BaseModule = this;
                subscribeMail.Subscription = Subscription;
                subscribeMail.SendMail();
            }

            //Show success message.
            mTips.IsPostBack = false;
            // The message is loaded with IsPostBack false, unlike the messages shown on the same
            // response above, and the visitor sees SubscriptionPending when confirmation is on,
            // otherwise SubscribeSuccess.
            mTips.LoadMessage(SubscribeConfirm ? "SubscriptionPending" : "SubscribeSuccess", EnumTips.Success, this, "");
            // Redirecting to the current page's default URL after saving means that refreshing the
            // browser does not post the form again.
            Response.Redirect(DotNetNuke.Common.Globals.NavigateURL());
        }

        /// <summary>
        /// Unsubscribe.
        /// </summary>
        protected void butUnsubscribe_Click(object sender, EventArgs e)
        {
            try
            {
                //解除订阅
                var modelInfo = NorteNor_xBlog_Subscription.GetInfoByUser(UserId, Settings_ModuleID);
                if (modelInfo != null && modelInfo.ID > 0)
                {
                    if (modelInfo.Delete() > 0)
                    {
                        //解除订阅成功
                        mTips.IsPostBack = false;
                        mTips.LoadMessage("UnsubscribeSuccess", EnumTips.Success, this, "");
                    }
                }


                Response.Redirect(DotNetNuke.Common.Globals.NavigateURL());
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
        #region 可选方法
        /// <summary>
        /// Actions is uses the inherits actions from portalmodulebase.
        /// </summary>
        public DotNetNuke.Entities.Modules.Actions.ModuleActionCollection ModuleActions
        {
            get
            {
                // The empty collection adds no items to the module's action menu.
                DotNetNuke.Entities.Modules.Actions.ModuleActionCollection ActionCollection = new DotNetNuke.Entities.Modules.Actions.ModuleActionCollection();
                return ActionCollection;
            }
        }
        #endregion

    }
}
