// Stand-in for the DotNetNuke host API: service locators and the page/control base classes.
using System;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.ComponentModel
{
    public abstract class ComponentBase<TContract, TType> where TType : class, TContract
    {
        private static readonly Lazy<TContract> instance = new Lazy<TContract>(() => (TContract)Activator.CreateInstance(typeof(TType), true));

        public static TContract Instance { get { return instance.Value; } }
    }
}

namespace DotNetNuke.Framework
{
    public abstract class ServiceLocator<TContract, TSelf> where TSelf : ServiceLocator<TContract, TSelf>, new()
    {
        private static readonly Lazy<TContract> instance = new Lazy<TContract>(() => ((TSelf)new TSelf()).GetFactory()());

        public static TContract Instance { get { return instance.Value; } }

        protected abstract Func<TContract> GetFactory();
    }

    public abstract class PageBase : System.Web.UI.Page
    {
        public PortalSettings PortalSettings { get { return PortalSettings.Current; } }
    }

    public class UserControlBase : System.Web.UI.UserControl
    {
        public PortalSettings PortalSettings { get { return PortalSettings.Current; } }
    }
}
