using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorteNor.Modules.xBlog.Tests
{
    /// <summary>
    /// The host's tables (HostDatabase) and the module's, made afresh from the module's install script.
    /// </summary>
    public class ModuleDatabase : HostDatabase
    {
        public ModuleDatabase()
        {
            var dp = DotNetNuke.Data.DataProvider.Instance();
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Install", "01.00.00.SqlDataProvider"))
                .Replace("{databaseOwner}", dp.DatabaseOwner).Replace("{objectQualifier}", dp.ObjectQualifier);
            var drops = Regex.Matches(script, @"CREATE TABLE (\S+)").Cast<Match>().Select(m => "DROP TABLE IF EXISTS " + m.Groups[1].Value);
            Execute(drops.Concat(Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline)).ToArray());
        }
    }

    public class DataLayerTests : IClassFixture<ModuleDatabase>
    {
        static int module = 100;

        static NorteNor_xBlog_Articles NewArticle(int moduleId, string title, string tags = "")
        {
            var a = new NorteNor_xBlog_Articles { Title = title, Tags = tags, ModuleId = moduleId, PortalId = 0, Status = 1, CreateUser = 2 };
            a.ID = a.Insert();
            return a;
        }

        [Fact]
        public void ArticleIsInsertedFoundPagedUpdatedAndDeleted()
        {
            int m = ++module;
            var a = new NorteNor_xBlog_Articles { Title = "First", ModuleId = m, Status = 1 };
            int id = a.Insert();
            Assert.True(id > 0);
            Assert.Equal(id, a.ID);
            for (int i = 2; i <= 5; i++) NewArticle(m, "A" + i);

            var edit = NorteNor_xBlog_Articles.FindByKeyForEdit(id.ToString());
            Assert.Equal("First", edit.Title);
            Assert.Equal(1, edit.AttributionStatus);
            Assert.True(edit.EndTime > DateTime.Now.AddYears(9));
            edit.ViewCount += 1;
            Assert.Equal(1, edit.Update());
            Assert.Equal(1, NorteNor_xBlog_Articles.FindByKeyForEdit(id).ViewCount);

            var qp = new QueryParam { PageIndex = 2, PageSize = 2, Orderfld = "ID", OrderType = 0 };
            qp.Where.Add(new SearchParam("ModuleId", m, SearchType.Equal));
            int total;
            var page = NorteNor_xBlog_Articles.FindAll(qp, out total);
            Assert.Equal(new[] { "A3", "A4" }, page.Select(x => x.Title));
            Assert.Equal(5, total);
            Assert.Equal(3, qp.Pages);

            Assert.Equal(1, edit.Delete());
            Assert.Equal(0, NorteNor_xBlog_Articles.FindByKeyForEdit(id).ID);
            Assert.Null(NorteNor_xBlog_Articles.Find("ID", id));
        }

        [Fact]
        public void CategoryTreeSelectsTheArticlesOfTheCategoryAndItsChildren()
        {
            int m = ++module;
            var root = new NorteNor_xBlog_Categorys { Name = "Root", ModuleId = m };
            root.ID = root.Insert();
            var child = new NorteNor_xBlog_Categorys { Name = "O'Child", ModuleId = m, ParentID = root.ID };
            child.ID = child.Insert();
            var other = new NorteNor_xBlog_Categorys { Name = "Other", ModuleId = m };
            other.ID = other.Insert();
            var a1 = NewArticle(m, "In child");
            var a2 = NewArticle(m, "In other");
            NorteNor_xBlog_Category_Relationships.Update(a1.ID, child.ID.ToString());
            NorteNor_xBlog_Category_Relationships.Update(a2.ID, new List<string> { other.ID.ToString() });

            Assert.Equal(new[] { root.ID, child.ID }, NorteNor_xBlog_Categorys.FindIDs(root.ID).Split(',').Select(int.Parse).OrderBy(x => x));
            Func<string, List<string>> titles = ids =>
            {
                var qp = new QueryParam();
                qp.Where.Add(new SearchParam("ID", ids, SearchType.In));
                int t;
                return NorteNor_xBlog_Articles.FindAll(qp, out t).Select(x => x.Title).ToList();
            };
            Assert.Equal(new[] { "In child" }, titles(NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(root.ID)));
            Assert.Empty(titles(NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(987654)));
            Assert.Equal(new[] { "In child" }, titles(NorteNor_xBlog_Category_Relationships.BuilderArticleIDsByLetter("O'", m)));
            Assert.Equal(a2.ID.ToString(), NorteNor_xBlog_Category_Relationships.FindArticleIDsByCategoryIDs(other.ID + ",x"));
        }

        [Fact]
        public void TagsAreCountedFromArticlesAndPickedAtRandom()
        {
            int m = ++module;
            NewArticle(m, "1", "dnn,blog");
            NewArticle(m, "2", "blog");
            NewArticle(m, "3", "blogger");
            Assert.Equal(2, NorteNor_xBlog_Tags.Update("dnn,blog", m, 0));
            Assert.Equal(1, NorteNor_xBlog_Tags.Update("blog", m, 0));
            Assert.Equal(2, NorteNor_xBlog_Tags.Find("ContentText", "blog").QuoteCount);

            var dal = DAL.Create(NorteNor_xBlog_Tags.Meta.ConnName);
            string sql = string.Format("Select top {0} * From {1} Where ModuleId = {2} Order By newid() desc", 1, NorteNor_xBlog_Tags.Meta.TableName, m);
            var tags = NorteNor_xBlog_Tags.LoadData(dal.Select(sql, NorteNor_xBlog_Tags.Meta.TableName));
            Assert.Single(tags);
            Assert.Contains(tags[0].ContentText, new[] { "dnn", "blog" });
        }

        [Fact]
        public void CommentsAreCountedOnTheirArticle()
        {
            int m = ++module;
            var a = NewArticle(m, "Commented");
            foreach (int status in new[] { 1, 1, 0 })
                new NorteNor_xBlog_Comments { ArticleID = a.ID, ModuleId = m, Status = status, Title = "c", ContentText = "text" }.Insert();
            Assert.True(NorteNor_xBlog_Comments.UpdateEffectiveCount(a.ID) > 0);
            Assert.Equal(2, NorteNor_xBlog_Articles.FindByKeyForEdit(a.ID).CommentCount);
            Assert.Equal(3, NorteNor_xBlog_Comments.FindCountByStatus(m, -1, true, 2));
            Assert.Equal(0, NorteNor_xBlog_Comments.FindCountByStatus(m, -1, true, 3));
            Assert.Equal(3, NorteNor_xBlog_Comments.DeleteByArticleID(a.ID));
        }

        [Fact]
        public void NewSubscriptionIsMailedUntilUnsubscribed()
        {
            int m = ++module;
            var s = new NorteNor_xBlog_Subscription { SubscriptionEmail = "a@example.com", ModuleId = m, Status = 1 };
            Assert.True(s.Insert() > 0);
            Func<List<NorteNor_xBlog_Subscription>> mailed = () =>
            {
                var qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", m, SearchType.Equal));
                qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
                qp.Where.Add(new SearchParam("StartTime", xUserTime.UtcTime(), SearchType.LtEqual));
                qp.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
                int t;
                return Entity<NorteNor_xBlog_Subscription>.FindAll(qp, out t);
            };
            Assert.Equal(0, mailed().Single().SubscriptionType);
            Assert.True(NorteNor_xBlog_Subscription.isWhiteList("a@example.com", m));

            Assert.True(NorteNor_xBlog_Subscription.Unsubscribe("a@example.com", m, 0) > 0);
            Assert.True(NorteNor_xBlog_Subscription.isBlackList("a@example.com", m));
            Assert.Equal(2, mailed().Single().SubscriptionType);
        }

        [Fact]
        public void QueryRulesPagingOrderWhereSqlAndScalar()
        {
            int m = ++module;
            NewArticle(m, "O'Brien", "x");
            var top = NewArticle(m, "Top");
            top.TopStatus = 1;
            top.Update();
            NewArticle(m, "Last");
            int total;

            var qp = new QueryParam { Orderfld = "TopStatus desc,ID" };
            qp.Where.Add(new SearchParam("ModuleId", m, SearchType.Equal));
            qp.WhereSql.Append(" ( ").Append(new SearchParam("Title", "O'Brien", SearchType.Equal).ToSql()).Append("OR").Append(new SearchParam("Title", "To", SearchType.LikeStart).ToSql()).Append(" ) ");
            Assert.Equal(new[] { "Top", "O'Brien" }, NorteNor_xBlog_Articles.FindAll(qp, out total).Select(x => x.Title));
            Assert.Equal(2, NorteNor_xBlog_Articles.FindCount(qp));

            var all = new QueryParam { OrderType = 0 };
            all.Where.Add(new SearchParam("ModuleId", m, SearchType.Equal));
            Assert.Equal(3, NorteNor_xBlog_Articles.FindAll(all, out total).Count);
            Assert.Equal(1, all.Pages);
            all.PageSize = 1;
            all.PageIndex = 9;
            Assert.Empty(NorteNor_xBlog_Articles.FindAll(all, out total));
            Assert.Equal(3, total);
            all.PageSize = int.MaxValue;
            all.PageIndex = 2;
            Assert.Empty(NorteNor_xBlog_Articles.FindAll(all, out total));
            var more = new QueryParam { OrderType = 0, PageIndex = 2, PageSize = 1, FirstScreen = 2, Where = all.Where };
            Assert.Equal("Last", NorteNor_xBlog_Articles.FindAll(more, out total).Single().Title);
            Assert.Equal(2, more.Pages);

            var max = new QueryParam { ReturnFields = "ID", Orderfld = "ID", OrderType = 1, Where = all.Where };
            Assert.Equal(NorteNor_xBlog_Articles.FindAll("Title", "Last").Single(x => x.ModuleId == m).ID, Convert.ToInt32(NorteNor_xBlog_Articles.FindScalar(max)));
            Assert.Equal(" [Title] LIKE N'%O''B%' ", new SearchParam("Title", "O'B", SearchType.Like).ToSql());
        }

        [Fact]
        public void UsersAreFoundByDisplayNameWithTheTotal()
        {
            var dal = DAL.Create("SiteSqlServer");
            foreach (string name in new[] { "Ann Lee", "Bob", "Anna", "Joanne" })
            {
                dal.Select(string.Format("INSERT INTO {0}Users (Username, DisplayName, Email) VALUES ('{1}', '{1}', 'x@example.com')", DotNetNuke.Data.DataProvider.Instance().DatabaseOwner, name));
                dal.Select(string.Format("INSERT INTO {0}UserPortals (UserId, PortalId) SELECT MAX(UserID), 7 FROM {0}Users", DotNetNuke.Data.DataProvider.Instance().DatabaseOwner));
            }
            int total = 0;
            var users = DNNController.GetUsersByDisplayName(7, "%Ann%", 1, 2, ref total, "UserID", true);
            Assert.Equal(3, total);
            Assert.Equal("Joanne", ((DotNetNuke.Entities.Users.UserInfo)users.Cast<object>().Single()).DisplayName);
        }
    }
}
