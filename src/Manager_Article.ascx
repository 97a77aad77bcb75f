<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.Manager_Article" %>
<script type="text/javascript">
    // The pickers open in a window and hand the chosen media or user back through these functions.
    function xBlogOpen(link) { window.open(link.getAttribute('data-href'), 'xblog_popup', 'width=900,height=600,scrollbars=yes'); return false; }
    function xBlogById(id) { return document.getElementById(id); }
    function ReturnUser(name, id, avatar) {
        xBlogById('<%= hfArticleAuthor.ClientID %>').value = id;
        xBlogById('<%= lbArticleAuthor.ClientID %>').innerHTML = name;
        if (avatar) xBlogById('<%= imgArticleAuthor.ClientID %>').src = avatar;
    }
    function xBlogSetPicture(media) {
        var img = xBlogById('<%= imgAdditionalPicture.ClientID %>');
        xBlogById('<%= hfAdditionalPicture.ClientID %>').value = media ? media.ID : 0;
        img.src = media ? media.FileUrl : '';
        img.style.display = media ? '' : 'none';
        xBlogById('<%= hlAdditionalPicture.ClientID %>').style.display = media ? 'none' : '';
        xBlogById('<%= hlRemovePicture.ClientID %>').style.display = media ? '' : 'none';
        return false;
    }
    function xBlogInsertImage(media) {
        xBlogById('<%= txtContentText.ClientID %>').value += '<img src="' + media.FileUrl + '" alt="' + media.Title + '" />';
    }
    function xBlogField(type, name, media, value) {
        return '<input type="text" name="' + type + '_' + name + '[' + media.ID + ']" value="' + String(value == null ? '' : value).replace(/"/g, '&quot;') + '" title="' + name + '" />';
    }
    // One row per file: the fields Manager_Article reads back as gallery_* / file_*.
    function xBlogAddFiles(type, list) {
        var ul = xBlogById('xblog-' + type);
        for (var i = 0; i < list.length; i++) {
            var m = list[i];
            if (ul.querySelector('input[name="' + type + '_file_id[]"][value="' + m.ID + '"]')) continue;
            var li = document.createElement('li');
            li.innerHTML = '<input type="hidden" name="' + type + '_file_id[]" value="' + m.ID + '" /><img src="' + m.ThumbnailUrl + '" style="max-width:80px;max-height:80px" /> '
                + xBlogField(type, 'title', m, m.Title) + xBlogField(type, 'description', m, m.Description) + xBlogField(type, 'sort', m, m.Sort)
                + xBlogField(type, 'width', m, m.ImageWidth) + xBlogField(type, 'height', m, m.ImageHeight)
                + ' <a href="#" onclick="this.parentNode.parentNode.removeChild(this.parentNode);return false;">Remove</a>';
            ul.appendChild(li);
        }
    }
    function xBlogLoadFiles(type, url) {
        var x = new XMLHttpRequest();
        x.onload = function () { xBlogAddFiles(type, JSON.parse(x.responseText)); };
        x.open('GET', url);
        x.send();
    }
    window.onload = function () {
        <% if (ArticleID > 0) { %>
        xBlogLoadFiles('gallery', '<%= GetServiceUrl("AjaxAFiles", "insert_type=true&ArticleID=" + ArticleID) %>');
        xBlogLoadFiles('file', '<%= GetServiceUrl("AjaxAFiles", "insert_type=false&ArticleID=" + ArticleID) %>');
        <% } %>
    };
</script>
<div class="dnnForm xblog-article">
    <div class="dnnFormItem"><label>Title</label> <asp:TextBox ID="txtTitle" runat="server" required="required" /></div>
    <div class="dnnFormItem"><label>Summary</label> <asp:TextBox ID="txtSummary" runat="server" TextMode="MultiLine" Rows="3" /></div>
    <div class="dnnFormItem">
        <label>Content</label> <asp:HyperLink ID="hlAddMedia" runat="server" NavigateUrl="#" onclick="return xBlogOpen(this);">Add media</asp:HyperLink>
        <asp:TextBox ID="txtContentText" runat="server" TextMode="MultiLine" Rows="15" />
    </div>
    <div class="dnnFormItem"><label>Tags (comma separated)</label> <asp:TextBox ID="txtTags" runat="server" /></div>
    <div class="dnnFormItem">
        <label>Categories</label> <asp:Literal ID="liCategory" runat="server" />
        <asp:CheckBoxList ID="cblCategory" runat="server" RepeatLayout="Flow" Visible="false" />
        <asp:HyperLink ID="hlAddCategory" runat="server">Manage categories</asp:HyperLink>
    </div>
    <div class="dnnFormItem">
        <label>Featured image</label>
        <asp:HiddenField ID="hfAdditionalPicture" runat="server" Value="0" />
        <asp:Image ID="imgAdditionalPicture" runat="server" />
        <asp:HyperLink ID="hlAdditionalPicture" runat="server" NavigateUrl="#" onclick="return xBlogOpen(this);">Choose a featured image</asp:HyperLink>
        <asp:HyperLink ID="hlRemovePicture" runat="server" NavigateUrl="#" onclick="return xBlogSetPicture(null);">Remove the featured image</asp:HyperLink>
    </div>
    <div class="dnnFormItem">
        <label>Gallery</label> <asp:HyperLink ID="hlAddAlbums" runat="server" NavigateUrl="#" onclick="return xBlogOpen(this);">Add pictures</asp:HyperLink>
        <asp:HiddenField ID="hfAddAlbums" runat="server" />
        <ul id="xblog-gallery"><asp:Literal ID="liAddAlbums" runat="server" /></ul>
    </div>
    <div class="dnnFormItem">
        <label>Attachments</label> <asp:HyperLink ID="hlAddAttachments" runat="server" NavigateUrl="#" onclick="return xBlogOpen(this);">Add files</asp:HyperLink>
        <asp:HiddenField ID="hfAddAttachments" runat="server" />
        <ul id="xblog-file"><asp:Literal ID="liAddAttachments" runat="server" /></ul>
    </div>
    <div class="dnnFormItem" id="divArticleAuthor" runat="server">
        <label>Author</label>
        <asp:HiddenField ID="hfArticleAuthor" runat="server" />
        <asp:Image ID="imgArticleAuthor" runat="server" Width="32" /> <asp:Label ID="lbArticleAuthor" runat="server" />
        <asp:HyperLink ID="hlArticleAuthor" runat="server" NavigateUrl="#" onclick="return xBlogOpen(this);">Choose the author</asp:HyperLink>
    </div>
    <div class="dnnFormItem">
        <label>Status</label> <asp:Label ID="liArticleStatus" runat="server" />
        <asp:DropDownList ID="ddlArticleStatus" runat="server" />
        <asp:DropDownList ID="ddlStatusByUser" runat="server" />
    </div>
    <div class="dnnFormItem" id="divFeature" runat="server"><label>Featured</label> <asp:Label ID="liFeature" runat="server" /> <asp:DropDownList ID="ddlFeature" runat="server" /></div>
    <div class="dnnFormItem" id="divTopStatus" runat="server"><label>Pinned on top</label> <asp:Label ID="liTopStatus" runat="server" /> <asp:DropDownList ID="ddlTopStatus" runat="server" /></div>
    <div class="dnnFormItem">
        <label>Publish on (MM/dd/yyyy hh:mm AM)</label> <asp:Label ID="liPublishDateTime" runat="server" />
        <asp:TextBox ID="txtPublishDate" runat="server" /> <asp:TextBox ID="txtPublishTime" runat="server" />
    </div>
    <div class="dnnFormItem">
        <label>Disable on (MM/dd/yyyy hh:mm AM)</label> <asp:Label ID="liDisableDateTime" runat="server" />
        <asp:TextBox ID="txtDisableDate" runat="server" /> <asp:TextBox ID="txtDisableTime" runat="server" />
    </div>
    <div class="dnnFormItem">
        <label>Permissions</label> <asp:CheckBox ID="cbPermissionsAllUsers" runat="server" Text="All users" />
        <asp:CheckBoxList ID="cblPermissionsRoles" runat="server" RepeatLayout="Flow" />
    </div>
    <div class="dnnFormItem" id="divSocaialGloups" runat="server" visible="false">
        <label>Journal</label> <asp:CheckBox ID="cbJournalPost" runat="server" Text="Post to the journal" />
        <asp:DropDownList ID="ddlJournalView" runat="server" /> <asp:DropDownList ID="ddlJournalGroups" runat="server" />
    </div>
    <div class="dnnFormItem"><label>Friendly URL</label> <asp:TextBox ID="txtFriendlyUrl" runat="server" /></div>
    <div class="dnnFormItem"><label>SEO title</label> <asp:TextBox ID="txtSearchTitle" runat="server" /></div>
    <div class="dnnFormItem"><label>SEO keywords</label> <asp:TextBox ID="txtSearchKeywords" runat="server" /></div>
    <div class="dnnFormItem"><label>SEO description</label> <asp:TextBox ID="txtSearchDescription" runat="server" TextMode="MultiLine" Rows="2" /></div>
    <div class="dnnFormItem" id="divPageHeaderTags" runat="server"><label>Page header tags</label> <asp:TextBox ID="txtPageHeaderTags" runat="server" TextMode="MultiLine" Rows="2" /></div>
    <div class="dnnFormItem">
        <asp:Repeater ID="RepeaterLanguageLinks" runat="server">
            <HeaderTemplate><label>Other languages</label><ul></HeaderTemplate>
            <ItemTemplate>
                <li><%# Eval("Code") %>
                    <input type="text" name="LanguageLink<%# Eval("LanguageId") %>" value="<%# HttpUtility.HtmlAttributeEncode(Eval("LanguageItem") != null ? Convert.ToString(Eval("LanguageItem.ArticleLink")) : "") %>" />
                    <input type="checkbox" name="LanguageEnable<%# Eval("LanguageId") %>" value="checked" <%# Eval("LanguageItem") != null && Convert.ToInt32(Eval("LanguageItem.Status")) == 1 ? "checked=\"checked\"" : "" %> /></li>
            </ItemTemplate>
            <FooterTemplate></ul></FooterTemplate>
        </asp:Repeater>
    </div>
    <div id="divOptions" runat="server" visible="false">
        <asp:Repeater ID="RepeaterGroup" runat="server" OnItemDataBound="RepeaterGroup_ItemDataBound">
            <ItemTemplate>
                <fieldset><legend><%# Eval("Name") %></legend>
                    <asp:Repeater ID="RepeaterOptions" runat="server" OnItemDataBound="RepeaterOptions_ItemDataBound">
                        <ItemTemplate>
                            <div class="dnnFormItem"><asp:Literal ID="liTitle" runat="server" /> <asp:PlaceHolder ID="ThemePH" runat="server" /> <asp:Literal ID="liHelp" runat="server" /></div>
                        </ItemTemplate>
                    </asp:Repeater>
                </fieldset>
            </ItemTemplate>
        </asp:Repeater>
    </div>
    <div class="dnnActions">
        <asp:Button ID="cmdPublish" runat="server" Text="Publish" CssClass="dnnPrimaryAction" OnClick="cmdPublish_Click" />
        <asp:Button ID="cmdSaveDraft" runat="server" Text="Save draft" OnClick="cmdSaveDraft_Click" />
        <asp:HyperLink ID="hlPreview" runat="server" Target="_blank" Visible="false">Preview</asp:HyperLink>
        <asp:Button ID="cmdDelete" runat="server" Text="Delete" Visible="false" OnClick="cmdDelete_Click" />
        <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" formnovalidate="formnovalidate" />
    </div>
</div>
